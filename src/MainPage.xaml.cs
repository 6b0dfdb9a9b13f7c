/*
 * Drives the story list page. On load it shows cached stories or falls back to a network refresh.
 * App bar buttons and horizontal flicks step the day back or forward, using the same
 * cache-then-network order. Tapping a story opens the details page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using brimetor.Models;
using Talnodor.Helpers;
using System.Windows.Media;

namespace brimetor
{
    public partial class MainPage : PhoneApplicationPage
    {
        readonly App app = (App)Application.Current;
        // 构造函数
        public MainPage()
        {
            InitializeComponent();
            Loaded += MainPage_Loaded;
        }

        void Refresh()
        {
            // Every error RefreshStory reports is shown as the same no-network message, whatever
            // its cause.
            App.ViewModel.RefreshStory(null, error => {
                PromptConnectionError();
            });
        }

        void MoveToNextDay(bool IsBack)
        {
            // Backward moves always proceed; forward moves are ignored while SelectedDate is null.
            var AboutToChange = IsBack || (App.ViewModel.SelectedDate != null);
            if (AboutToChange)
            {
                App.ViewModel.NextDay(IsBack);
                // Cached stories for the new day are tried first, and the network is used only
                // when LoadStory returns false.
                if (!App.ViewModel.LoadStory())
                {
                    Refresh();
                }
            }
        }

        private childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            // Searches depth-first, checking each child before its subtree. Returns the first
            // descendant of type childItem, or null when there is none.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child != null && child is childItem)
                    return (childItem)child;

                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }

            return null;
        }

        

        void PromptConnectionError()
        {
            MessageBox.Show("你似乎没有连接到网络", "出错啦", MessageBoxButton.OK);
        }

        void PromptAbout()
        {
            NavigationService.Navigate(new Uri("/YourLastAboutDialog;component/AboutPage.xaml", UriKind.Relative));
        }

        void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (!App.ViewModel.LoadStory())
            {
                Refresh();
            }
            this.DataContext = App.ViewModel;
        }

        private void MainListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // If selected index is -1 (no selection) do nothing
            if (MainListBox.SelectedItem == null)
                return;

            // Navigate to the new page
            App.ViewModel.SelectedStory = MainListBox.SelectedItem as StoryViewModel;
            // SelectedStory is assigned before navigating, so it already holds the tapped story
            // when the details page loads.
            NavigationService.Navigate(new Uri("/DetailsPage.xaml", UriKind.Relative));
            // Clearing the selection lets the same story be chosen again after coming back.
            MainListBox.SelectedItem = null;
        }
       

        private void AppBarButtonRefresh_Click(object sender, EventArgs e)
        {
            Refresh();
        }

        private void AppBarButtonForward_Click(object sender, EventArgs e)
        {
            MoveToNextDay(false);
        }

        private void AppBarButtonBack_Click(object sender, EventArgs e)
        {
            MoveToNextDay(true);
        }

        private void GestureListener_Flick(object sender, FlickGestureEventArgs e)
        {
            if (Helpers.IsHorizontalFlick(e))
            {
                // A negative horizontal velocity is a leftward flick, which goes back a day; a
                // rightward flick goes forward.
                var isBack = e.HorizontalVelocity < 0;
                MoveToNextDay(isBack);
            }
        }

        void ApplicationBarAbout_Click(object sender, EventArgs e)
        {
            PromptAbout();
        }
    }
}
