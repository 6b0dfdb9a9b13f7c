/*
 * Shows one weekday's stories through ArchiveViewModel. The first arrival steps back one weekday
 * from today and loads it. The app bar buttons move forward or back a weekday, and choosing a
 * story opens DetailsPage with that story's list position. If a day has no data on the server, the
 * page keeps stepping further back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using brimetor.Models;
using WPTools.Helpers;

namespace brimetor
{
    public partial class ArchivePage : PhoneApplicationPage
    {
        private ArchiveViewModel _ViewModel;
        /// <summary>
        /// True only for a newly built page, so returning with Back does not reload or move the
        /// date.
        /// </summary>
        private bool _NewInstance;
        // 构造函数
        public ArchivePage()
        {
            InitializeComponent();            
            _ViewModel = new ArchiveViewModel();            
            this.DataContext = _ViewModel;
            this._NewInstance = true;
        }

        private void LoadStories()
        {
            // Local stories are used when present, and the server is asked only on a miss. A
            // NoData error steps back another weekday, which calls LoadStories again, so it keeps
            // going back until some day has data or a different error occurs.
            if (!_ViewModel.LoadStoriesFromLocal())
            {
                _ViewModel.LoadStoriesFromServer((err) =>
                {
                    if (err == WebHelper.WebRequestException.NoData)
                        AppBar_Yesterday_Click(null, null);
                });
            }
        }

        private void MoveToNextDay(bool isTomorrow)
        {
            // LoadStories runs even when NextDay rejected the date, in which case the same date is
            // loaded again.
            _ViewModel.NextDay(isTomorrow);
            LoadStories();
            (this.ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = _ViewModel.SelectedDate.AddDays(1) != DateTime.Today;
        }

        // 用于导航到此页的事件处理程序。
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            if (this._NewInstance)
            {
                UmengSDK.UmengAnalytics.onEvent("archive_stories");
                // Null sender and arguments are fine, because the handler ignores both.
                AppBar_Yesterday_Click(null, null);
                this._NewInstance = false;
            }
            // Clearing the selection lets the same story be chosen again after coming back.
            MainListBox.SelectedIndex = -1;
        }
        // 在导航出去时保存页面状态。
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Stops the loading indicator when leaving the page. The list is saved only on forward
            // navigation, such as to DetailsPage, and not when leaving with Back.
            _ViewModel.IsLoading = false;
            if (e.NavigationMode != System.Windows.Navigation.NavigationMode.Back)
            {
                _ViewModel.SaveState();
            }
        }

        private void Story_Selected(object sender, SelectionChangedEventArgs e)
        {
            ListBox listbox = sender as ListBox;
            if (listbox != null && listbox.SelectedIndex >= 0)
            {
                // idx is the position in the displayed list, so it matches the order of the saved
                // Stories.
                NavigationService.Navigate(new Uri("/DetailsPage.xaml?idx=" + listbox.SelectedIndex, UriKind.Relative));
            }
        }

        private void AppBar_Tomorrow_Click(object sender, EventArgs e)
        {
            MoveToNextDay(true);
        }

        private void AppBar_Yesterday_Click(object sender, EventArgs e)
        {
            MoveToNextDay(false);
        }

    }
}
