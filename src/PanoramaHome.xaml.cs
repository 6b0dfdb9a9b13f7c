/*
 * The home panorama, bound to HomeViewModel, with stories, market data and a menu. Stories are
 * loaded once when a new page instance first appears. Panorama item 1 refreshes market data each
 * time it is selected, and the refresh button reloads both stories and market data. Menu taps are
 * dispatched on the tapped element's Tag code, matching the Type values in FeedbackItem, to the
 * archive, the apps page, rating, feedback mail, cache clearing or the about page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using brimetor.Models;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Shell;
using Coding4Fun.Phone.Controls;

namespace brimetor
{
    public partial class PanoramaHome : PhoneApplicationPage
    {
        HomeViewModel _ViewModel;

        /// <summary>
        /// True only until the first OnNavigatedTo, so coming back with Back does not reload the
        /// stories.
        /// </summary>
        bool _NewInstance;
        // 构造函数
        public PanoramaHome()
        {
            InitializeComponent();
            _ViewModel = new HomeViewModel();            
            DataContext = _ViewModel;
            _NewInstance = true;
        }

        // 用于导航到此页的事件处理程序。
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            if (_NewInstance)
            {
                _ViewModel.LoadStoryAsync();
                _NewInstance = false;
            }
            // Reset so the same story can be chosen again after returning from DetailsPage.
            MainListBox.SelectedIndex = -1;
        }

        // 在导航出去时保存页面状态。
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Both loading indicators are cleared on leaving, and the state is saved only on
            // forward navigation.
            _ViewModel.IsLoadingStories = false;
            _ViewModel.IsLoadingStocks = false;
            if (e.NavigationMode != System.Windows.Navigation.NavigationMode.Back)
            {
                _ViewModel.SaveState();
            }
        }

        private void AppBarButtonRefresh_Click(object sender, EventArgs e)
        {
            // The network is checked here for both refreshes. With no network, only a toast
            // message is shown.
            if (DeviceNetworkInformation.IsNetworkAvailable)
            {
                _ViewModel.RefreshStoryAsync();
                _ViewModel.RefreshStockData();
            }
            else
            {
                PageMessageHelper.ToastMessage(this, "没有找到可用的网络, 无法刷新内容");
            }
        }

        private void Story_Selected(object sender, SelectionChangedEventArgs e)
        {
            ListBox listbox = sender as ListBox;
            if (listbox != null && listbox.SelectedIndex >= 0)
            {
                NavigationService.Navigate(new Uri("/DetailsPage.xaml?idx=" + listbox.SelectedIndex, UriKind.Relative));
            }
        }

        private void panorama1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = this.panorama1.SelectedIndex;
            // Only panorama item 1 has an action here. Its data is refreshed and its analytics
            // event logged on every visit, and the event is logged even without a network.
            switch(index){
                case 1:
                    if(DeviceNetworkInformation.IsNetworkAvailable)
                        _ViewModel.RefreshStockData();
                    else                    
                        PageMessageHelper.ToastMessage(this, "没有找到可用的网络, 无法刷新内容");
                    UmengSDK.UmengAnalytics.onEvent("market_data");
                    break;
            }
        }

        private void MoreStories_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/ArchivePage.xaml", UriKind.Relative));
        }

        private void Feedback_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Tag must be set on the tapped element; a null Tag throws here. The codes match
            // FeedbackItem.Type.
            var type = (sender as FrameworkElement).Tag.ToString();

            switch (type)
            {
                case "6":
                    NavigationService.Navigate(new Uri("/ArchivePage.xaml", UriKind.Relative));
                    break;
                case "5":
                    UmengSDK.UmengAnalytics.onEvent("goto_apps");
                    // The query string asks the about page to open at pivot item 3.
                    var uri = string.Format("/YourLastAboutDialog;component/AboutPage.xaml?{0}={1}", "SelectedPivotItemIndex", 3);
                    NavigationService.Navigate(new Uri(uri, UriKind.Relative));
                    break;
                case "2":
                    // Opens the phone's Marketplace review screen for this app.
                    var marketplaceReviewTask = new MarketplaceReviewTask();
                    marketplaceReviewTask.Show();
                    break;
                case "3":
                    var emailComposeTask = new EmailComposeTask
                    {
                        To = "feedback@mail.example",
                        Subject = "新闻阅读 Windows Phone客户端反馈"
                    };
                    emailComposeTask.Show();
                    break;
                case "4":
                    // Clearing happens only after the user confirms with OK, and the analytics
                    // event is logged only in that case.
                    if (MessageBox.Show("确定要清除所有离线缓存吗?", "清除离线缓存", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        UmengSDK.UmengAnalytics.onEvent("clear_cache");
                        _ViewModel.ClearCache();
                    }
                    break;
                // Type "0", and any code not listed above, opens the about page at its default
                // item.
                default: NavigationService.Navigate(new Uri("/YourLastAboutDialog;component/AboutPage.xaml", UriKind.Relative)); break;
            }
        }

    }
}
