/*
 * Drives the app's pages end to end through the phone stubs. A TestPhone opens each page from its
 * XAML path; the tests find elements by x:Name, raise clicks, taps, flicks and selections on them,
 * and read results from the page's view model in DataContext. phone.Run comes before assertions on
 * anything the app finishes asynchronously. Toasts, message boxes, mail, SMS and store requests
 * are checked as text lines in phone.Shown, while phone.Write and StopServer change what the app
 * gets back. The network flag and MessageBox.Answer are static and outlive each phone.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using brimetor.Controls;
using brimetor.Models;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using WPTools.Controls;
using Xunit;
using YourLastAboutDialog;

namespace brimetor.Tests {
    /// <summary>What a user does on each page, through the pages and their XAML as the app joins them.</summary>
    public class PageTests {
        /// <summary>
        /// Reads the page's view model from DataContext. The cast throws InvalidCastException when
        /// the page holds another model, failing the test at that point.
        /// </summary>
        private static HomeViewModel Home(PhoneApplicationPage page) {
            return (HomeViewModel)page.DataContext;
        }

        /// <summary>
        /// Valid only while the frame shows a DetailsPage, or the cast throws. Each call reads
        /// DataContext anew, so after a page turn it returns the model the page holds now.
        /// </summary>
        private static StoryDetailViewModel Details(TestPhone phone) {
            return (StoryDetailViewModel)((DetailsPage)phone.Frame.Content).DataContext;
        }

        /// <summary>
        /// No Run follows the selection, so the cast of Frame.Content checks that setting
        /// SelectedIndex navigated to DetailsPage synchronously.
        /// </summary>
        private static DetailsPage OpenDetails(TestPhone phone, int index) {
            var home = phone.Open<PanoramaHome>("/PanoramaHome.xaml");
            ((ListBox)home.FindName("MainListBox")).SelectedIndex = index;
            return (DetailsPage)phone.Frame.Content;
        }

        [Fact]
        public void StartSetsTheLightThemeFillsTheSuggestedAppsAndOpensTheHomePage() {
            using (var phone = new TestPhone()) {
                // Each expected colour differs from the one Application's constructor puts in
                // Resources, so these asserts show that the app's startup replaced all three theme
                // brushes.
                var background = (SolidColorBrush)phone.App.Resources["PhoneBackgroundBrush"];
                Assert.Equal(Color.FromArgb(255, 255, 241, 224), background.Color);
                Assert.Equal(Color.FromArgb(255, 158, 47, 80), ((SolidColorBrush)phone.App.Resources["PhoneAccentBrush"]).Color);
                Assert.Equal(Color.FromArgb(255, 0, 0, 0), ((SolidColorBrush)phone.App.Resources["PhoneForegroundBrush"]).Color);
                // Same instance, not just an equal colour: the frame must take the brush object
                // from Resources.
                Assert.Same(background, phone.Frame.Background);
                Assert.Equal(new[] { "华尔街日报", "路透中文网" }, MyApps.Apps.Select(a => a.Name));

                var home = phone.Open<PanoramaHome>("/PanoramaHome.xaml");
                Assert.Same(phone.Frame, phone.App.RootVisual);
                // Six is the size of the default feed, whose stories the next test lists as a, b,
                // c, f, e, d.
                Assert.Equal(6, Home(home).Stories.Count);
            }
        }

        [Fact]
        public void HomeLoadsTheLatestFromTheServerOnceAndFromTheCacheOnTheNextStart() {
            // Every story with show_english 0 gets a null eheadline. The assertion on Stories[1]
            // then expects the model to turn that null into an empty string.
            using (var phone = new TestPhone(TestPhone.DefaultStories.Replace("\"show_english\":\"0\"", "\"show_english\":\"0\",\"eheadline\":null"))) {
                var model = Home(phone.Open<PanoramaHome>("/PanoramaHome.xaml"));
                Assert.Equal(new[] { "a", "b", "c", "f", "e", "d" }, model.Stories.Select(s => s.Id));
                Assert.Equal(string.Empty, model.Stories[1].EnglishTitle);
                Assert.False(model.IsLoading);

                // Stories is cleared and two loads are started in one dispatcher callback, so the
                // second starts before the first can finish. A count of six after Run, rather than
                // twelve, shows that the overlapping calls leave a single copy.
                model.Stories = null;
                phone.Frame.Dispatcher.BeginInvoke(() => {
                    model.LoadStoryAsync();
                    model.LoadStoryAsync();
                });
                phone.Run();
                Assert.Equal(6, model.Stories.Count);
            }
            // This phone's feed holds only story z, yet story a comes first. So the list comes
            // from what the earlier phone stored, not from this feed.
            using (var phone = new TestPhone(TestPhone.Feed(TestPhone.Story("z", 0, 9)), false)) {
                Assert.Equal("a", Home(phone.Open<PanoramaHome>("/PanoramaHome.xaml")).Stories[0].Id);
            }
            using (var phone = new TestPhone()) {
                // With the network flag off before the page opens, nothing loads: Stories stays
                // null and the offline toast is shown.
                DeviceNetworkInformation.IsNetworkAvailable = false;
                Assert.Null(Home(phone.Open<PanoramaHome>("/PanoramaHome.xaml")).Stories);
                Assert.Contains("toast: " + UIContants.Offline_Message, phone.Shown);
            }
        }

        [Fact]
        public void RefreshReloadsStoriesAndMarketDataOrToastsWithNoNetwork() {
            using (var phone = new TestPhone()) {
                var home = phone.Open<PanoramaHome>("/PanoramaHome.xaml");
                // Replacing stories.json changes what the next load fetches, so after the refresh
                // click only story n remains.
                phone.Write("stories.json", TestPhone.Feed(TestPhone.Story("n", 0, 10)));
                TestPhone.Button(home, 0).RaiseClick();
                phone.Run();
                Assert.Equal(new[] { "n" }, Home(home).Stories.Select(s => s.Id));
                // The same click also reloads market data, giving three index rows.
                Assert.Equal(3, Home(home).Stocks.Count);

                // No Run follows this click, so the no-network toast must be shown synchronously
                // during the click itself.
                DeviceNetworkInformation.IsNetworkAvailable = false;
                TestPhone.Button(home, 0).RaiseClick();
                Assert.Contains("toast: 没有找到可用的网络, 无法刷新内容", phone.Shown);
            }
        }

        [Fact]
        public void MarketDataShowsKnownIndexesInChineseAndFetchesOnceInThreeMinutes() {
            using (var phone = new TestPhone()) {
                var home = phone.Open<PanoramaHome>("/PanoramaHome.xaml");
                var panorama = (Panorama)home.FindName("panorama1");
                // Selecting panorama item 1 starts the market-data load, which completes in Run.
                panorama.SelectedIndex = 1;
                phone.Run();
                var stocks = Home(home).Stocks;
                // Rows map to fixed Chinese titles, and percentages get two decimals. The colour
                // is #C00 for zero or a rise and #080 for a fall, as the 0.00% row getting #C00
                // shows.
                Assert.Equal(new[] { "道琼斯指数", "上证综指", "恒生指数" }, stocks.Select(s => s.Title));
                Assert.Equal(new[] { "0.35%", "-0.50%", "0.00%" }, stocks.Select(s => s.Percent));
                Assert.Equal(new[] { "#C00", "#080", "#C00" }, stocks.Select(s => s.Color));
                Assert.NotNull(Home(home).StocksUpdateTime);

                // The page is rewritten and item 1 reselected right after the first fetch, yet the
                // very same Stocks list stays. So no second fetch replaced it.
                phone.Write("MDC_HomeStockIndexes.html", TestPhone.IndexRow("NASDAQ Composite Index", "1.00"));
                panorama.SelectedIndex = 0;
                panorama.SelectedIndex = 1;
                phone.Run();
                Assert.Same(stocks, Home(home).Stocks);
            }
        }

        [Fact]
        public void MarketDataToastsWhenThePageHasNoKnownRowOrTheServerIsDown() {
            using (var phone = new TestPhone()) {
                // The page holds only an FTSE row, none of the three titled indexes above, so
                // parsing ends in the parse-error toast.
                phone.Write("MDC_HomeStockIndexes.html", TestPhone.IndexRow("FTSE 100 Index", "1.00"));
                var home = phone.Open<PanoramaHome>("/PanoramaHome.xaml");
                var panorama = (Panorama)home.FindName("panorama1");
                panorama.SelectedIndex = 1;
                phone.Run();
                Assert.Contains("toast: 解析市场行情时出错了, 请稍后再试试", phone.Shown);

                // With the server stopped, reselecting item 1 makes the request fail. This gives a
                // different toast, leaves Stocks null and clears IsLoading.
                phone.StopServer();
                panorama.SelectedIndex = 0;
                panorama.SelectedIndex = 1;
                phone.Run();
                Assert.Contains("toast: 服务器无法访问, 暂时无法刷新行情", phone.Shown);
                Assert.Null(Home(home).Stocks);
                Assert.False(Home(home).IsLoading);
            }
        }

        [Fact]
        public void OpeningAStoryFromTheHomeOrArchiveListShowsTheStoryAtThatPosition() {
            using (var phone = new TestPhone()) {
                OpenDetails(phone, 2);
                Assert.Equal("新闻c", Details(phone).Title);

                // The test returns to the home page before opening the archive, then selects
                // within the archive's own list.
                phone.Frame.GoBack();
                var archive = phone.Open<ArchivePage>("/ArchivePage.xaml");
                ((ListBox)archive.FindName("MainListBox")).SelectedIndex = 1;
                Assert.Equal("新闻d", Details(phone).Title);
            }
        }

        [Fact]
        public void DetailsTurnsPagesByAppBarAndFlickWrappingAtBothEnds() {
            using (var phone = new TestPhone()) {
                var page = OpenDetails(phone, 0);
                var flick = GestureService.GetGestureListener((Grid)page.FindName("LayoutRoot"));
                // Button 0 goes to the previous story. From a, the first in the order a, b, c, f,
                // e, d, it wraps to d, the last.
                TestPhone.Button(page, 0).RaiseClick();
                Assert.Equal("新闻d", Details(phone).Title);
                // Button 2 goes to the next story and wraps from d back to a.
                TestPhone.Button(page, 2).RaiseClick();
                Assert.Equal("新闻a", Details(phone).Title);
                // A flick with a negative first component moves to the next story, even with a
                // small second component.
                flick.RaiseFlick(-600, 100);
                Assert.Equal("新闻b", Details(phone).Title);
                // Positive flicks go back: from b to a, then wrap round to d.
                flick.RaiseFlick(600, 0);
                flick.RaiseFlick(600, 0);
                Assert.Equal("新闻d", Details(phone).Title);
                // When the second component dominates (-800 against 100), no page turns, unlike
                // the (-600, 100) flick above.
                flick.RaiseFlick(100, -800);
                Assert.Equal("新闻d", Details(phone).Title);
            }
        }

        [Fact]
        public void DetailsScrollsByTapShowsFourParagraphsThenAllAndSwitchesLanguage() {
            using (var phone = new TestPhone()) {
                var page = OpenDetails(phone, 0);
                var model = Details(phone);
                // Only the first four paragraphs are there at once; Run lets the rest arrive,
                // giving six.
                Assert.Equal(new[] { "第1段", "第2段", "第3段", "第4段" }, model.Paragraphs);
                phone.Run();
                Assert.Equal(6, model.Paragraphs.Count);

                var root = (Grid)page.FindName("LayoutRoot");
                var scroller = (ScrollViewer)page.FindName("ScrollViewer");
                root.ActualHeight = 800;
                scroller.ViewportHeight = 600;
                // With an 800-high root and a 600 viewport, a tap at 700 scrolls down one step of
                // 528. Two taps reach 1056.
                root.RaiseTap(new Point(0, 700));
                root.RaiseTap(new Point(0, 700));
                Assert.Equal(1056, scroller.VerticalOffset);
                // A tap at 100 steps back up by 528. A tap at 400, the middle of the 800 height,
                // does not move.
                root.RaiseTap(new Point(0, 100));
                root.RaiseTap(new Point(0, 400));
                Assert.Equal(528, scroller.VerticalOffset);
                // A double tap anywhere returns to the top.
                root.RaiseDoubleTap(new Point(0, 400));
                Assert.Equal(0, scroller.VerticalOffset);

                // Children[3] of TitlePanel is the language label. Its first tap switches the
                // title, author and paragraphs to English and changes the label's text; the second
                // switches back to Chinese.
                var label = (TextBlock)((StackPanel)page.FindName("TitlePanel")).Children[3];
                Assert.Equal(Visibility.Visible, model.ShowLanguageLabel);
                label.RaiseTap(new Point());
                Assert.Equal(new[] { "Story a", "Ming Wang", "中文版" }, new[] { model.Title, model.Author.Trim(), model.LanguageLabel });
                Assert.Equal(new[] { "One", "Two" }, model.Paragraphs);
                label.RaiseTap(new Point());
                Assert.Equal("新闻a", model.Title);

                // The next story, b, has the label Collapsed, so the label follows each story's
                // own English flag.
                TestPhone.Button(page, 2).RaiseClick();
                Assert.Equal(Visibility.Collapsed, model.ShowLanguageLabel);
            }
        }

        [Fact]
        public void ShareOpensThePopupComposesMailAndSmsAndCancelClosesIt() {
            using (var phone = new TestPhone()) {
                TestPhone.Button(OpenDetails(phone, 0), 1).RaiseClick();
                var share = Assert.IsType<SocialShareControl>(PopupManager.OpenPopup);
                // The popup's buttons are taken in StackPanel order: mail, SMS, then cancel.
                var buttons = ((StackPanel)share.Content).Children.OfType<Button>().ToList();
                buttons[0].RaiseClick();
                // The mail has an empty recipient. The subject and body carry the story's title
                // and link, and the SMS gets the same.
                Assert.Contains("email: to=; subject=转:新闻a(财经新闻); body=http://m.brimetor.com/story/a", phone.Shown);
                buttons[1].RaiseClick();
                Assert.Contains("sms: 新闻a http://m.brimetor.com/story/a", phone.Shown);
                // Cancel closes the popup, so no popup remains open.
                buttons[2].RaiseClick();
                Assert.Null(PopupManager.OpenPopup);
            }
        }

        [Fact]
        public void ArchiveOpensOnTheLastWeekdayWithStoriesAndStepsByWeekday() {
            using (var phone = new TestPhone()) {
                var archive = phone.Open<ArchivePage>("/ArchivePage.xaml");
                var model = (ArchiveViewModel)archive.DataContext;
                // The archive opens on Weekday(2), whose stories are f and d.
                Assert.Equal(TestPhone.Weekday(2), model.SelectedDate);
                Assert.Equal(new[] { "f", "d" }, model.Stories.Select(s => s.Id));

                // Button 1 steps from Weekday(2) to Weekday(3), and button 0 steps back.
                TestPhone.Button(archive, 1).RaiseClick();
                phone.Run();
                Assert.Equal(TestPhone.Weekday(3), model.SelectedDate);
                Assert.Equal(new[] { "e" }, model.Stories.Select(s => s.Id));

                // With the server stopped, the step back still shows Weekday(2)'s two stories, so
                // that list comes without the server.
                phone.StopServer();
                TestPhone.Button(archive, 0).RaiseClick();
                phone.Run();
                Assert.Equal(TestPhone.Weekday(2), model.SelectedDate);
                Assert.Equal(2, model.Stories.Count);
            }
            using (var phone = new TestPhone(TestPhone.Feed(TestPhone.Story("y", 1, 9)))) {
                var archive = phone.Open<ArchivePage>("/ArchivePage.xaml");
                var model = (ArchiveViewModel)archive.DataContext;
                Assert.Equal(TestPhone.Weekday(1), model.SelectedDate);
                // The button's enabled state depends only on whether the next day is today. The
                // test computes the expectation the same way, so it holds on any date.
                Assert.Equal(model.SelectedDate.AddDays(1) != DateTime.Today, TestPhone.Button(archive, 0).IsEnabled);
                // Enabled or not, the click leaves the date at Weekday(1).
                TestPhone.Button(archive, 0).RaiseClick();
                phone.Run();
                Assert.Equal(TestPhone.Weekday(1), model.SelectedDate);
            }
        }

        [Fact]
        public void MenuOpensArchiveAboutAndAppsRatesMailsAndClearsTheCacheOnlyAfterOk() {
            using (var phone = new TestPhone()) {
                var home = phone.Open<PanoramaHome>("/PanoramaHome.xaml");
                // The menu is the ListBox that is the content of panorama item 2.
                var menu = (ListBox)((PanoramaItem)((Panorama)home.FindName("panorama1")).Items[2]).Content;
                Func<string, object> tap = name => {
                    var item = FeedbackItem.Items.Single(i => i.Name == name);
                    // The loader skips bindings, so DataContext and Tag are set by hand to the
                    // item and its Type. LoadContent wires the template's events to the page that
                    // owns the XAML, so the tap reaches the page's handler.
                    var element = (FrameworkElement)menu.ItemTemplate.LoadContent();
                    element.DataContext = item;
                    element.Tag = item.Type;
                    element.RaiseTap(new Point());
                    phone.Run();
                    return phone.Frame.Content;
                };
                // The cache counts as present while any isolated-storage setting has a key
                // starting with "stories".
                Func<bool> cached = () => IsolatedStorageSettings.ApplicationSettings.Any(e => e.Key.StartsWith("stories"));

                Assert.IsType<ArchivePage>(tap("往期内容"));
                // With Cancel as the answer, the clear-cache item leaves the cache. Only after OK
                // is it removed.
                MessageBox.Answer = MessageBoxResult.Cancel;
                tap("清除缓存");
                Assert.True(cached());
                // Answer is static, so it is put back to the stub's default OK for the taps after
                // this and for later tests.
                MessageBox.Answer = MessageBoxResult.OK;
                tap("清除缓存");
                Assert.False(cached());
                // About and suggested apps open the same AboutPage, on pivot items 0 and 3.
                Assert.Equal(0, Assert.IsType<AboutPage>(tap("关于我们")).SelectedPivotItemIndex);
                Assert.Equal(3, Assert.IsType<AboutPage>(tap("应用推荐")).SelectedPivotItemIndex);
                // Rating and feedback leave no page to check, only their lines in Shown.
                tap("为我评分");
                tap("意见反馈");
                Assert.Contains("store review", phone.Shown);
                Assert.Contains("email: to=feedback@mail.example; subject=新闻阅读 Windows Phone客户端反馈", phone.Shown);
            }
        }

        [Fact]
        public void MainPageGroupsTheDaysStoriesAndStepsDaysByAppBarAndFlick() {
            // Appends story p inside the JSON array: the closing bracket is dropped, then added
            // back after p.
            var stories = TestPhone.DefaultStories.TrimEnd(']') + "," + TestPhone.Story("p", 1, 9, "1") + "]";
            using (var phone = new TestPhone(stories)) {
                phone.Open<PanoramaHome>("/PanoramaHome.xaml");
                var page = phone.Open<MainPage>("/MainPage.xaml");
                var model = (MainViewModel)page.DataContext;
                var flick = GestureService.GetGestureListener((Grid)page.FindName("LayoutRoot"));
                // Four groups are built from seven stories, and the first group holds a and p.
                Assert.Equal(new[] { "头条新闻", "全球新闻", "分析评论", "专栏特写" }, model.GroupedStories.Select(g => g.Title));
                Assert.Equal(new[] { "a", "p" }, model.GroupedStories.First().Select(s => s.Id));
                Assert.False(model.IsLoading);

                var list = (ListBox)page.FindName("MainListBox");
                Action<int, string> tap = (index, id) => {
                    // The loader skips {Binding}, so the list gets its items here. Flattening the
                    // groups in order makes index 5 the sixth story across all groups, which is b.
                    list.ItemsSource = model.GroupedStories.SelectMany(g => g).ToList();
                    list.SelectedIndex = index;
                    Assert.IsType<DetailsPage>(phone.Frame.Content);
                    Assert.Equal(id, model.SelectedStory.Id);
                    phone.Frame.GoBack();
                };
                tap(5, "b");

                TestPhone.Button(page, 0).RaiseClick();
                // IsLoading is true right after the click, before Run lets the load finish.
                Assert.True(model.IsLoading);
                phone.Run();
                Assert.Equal(TestPhone.Weekday(1), model.SelectedDate);
                Assert.Equal(new[] { "p" }, model.GroupedStories.Single().Select(s => s.Id));
                tap(0, "p");
                // Button 2 returns to the dateless view with all seven stories: the six defaults
                // plus p.
                TestPhone.Button(page, 2).RaiseClick();
                Assert.Null(model.SelectedDate);
                Assert.Equal(7, model.GroupedStories.Sum(g => g.Count));
                // A negative flick steps to Weekday(1) as button 0 does, and a positive flick
                // returns to the dateless view.
                flick.RaiseFlick(-600, 0);
                Assert.Equal(TestPhone.Weekday(1), model.SelectedDate);
                flick.RaiseFlick(600, 0);
                Assert.Null(model.SelectedDate);
                // Four negative flicks from the dateless view reach Weekday(4), which has no
                // stories, so GroupedStories is empty rather than null.
                for (var i = 0; i < 4; i++) {
                    flick.RaiseFlick(-600, 0);
                    phone.Run();
                }
                Assert.Equal(TestPhone.Weekday(4), model.SelectedDate);
                Assert.Empty(model.GroupedStories);

                phone.StopServer();
                // With the server stopped, button 1's load fails and shows an error message box
                // instead of a toast.
                TestPhone.Button(page, 1).RaiseClick();
                phone.Run();
                Assert.Contains("message box: 出错啦: 你似乎没有连接到网络", phone.Shown);
                ((ApplicationBarMenuItem)page.ApplicationBar.MenuItems[0]).RaiseClick();
                Assert.IsType<AboutPage>(phone.Frame.Content);
            }
        }
    }
}
