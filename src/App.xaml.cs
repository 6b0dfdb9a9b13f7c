/*
 * Starts the application. It hooks the unhandled-exception handler, builds the root frame, forces
 * a light theme with custom background and accent colours, and registers the suggested-apps list.
 * Umeng analytics is told about launch and reactivation using ApiKey. Stories is static state that
 * outlives pages; ArchiveViewModel.SaveState writes it before the page navigates away, so it holds
 * whichever list was saved last.
 */
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using UmengSDK;
using brimetor.Models;
using System.Collections.Generic;
using WPTools.Controls;
using System.Windows.Media;
namespace brimetor
{
    public partial class App : Application
    {
        /// <summary>
        /// Passed as the app key to every UmengAnalytics call below.
        /// </summary>
        public const string ApiKey = "YOUR_UMENG_APP_KEY";

        /// <summary>
        /// Null until some SaveState runs. Each save replaces the previous list outright.
        /// </summary>
        internal static IList<StoryModel> Stories;

        private static MainViewModel viewModel = null;

        /// <summary>
        /// The app's one MainViewModel, made on first use; MainPage shows it.
        /// </summary>
        public static MainViewModel ViewModel
        {
            get
            {
                if (viewModel == null)
                    viewModel = new MainViewModel();
                return viewModel;
            }
        }

        #region Image handle

        /// <summary>
        /// 图片加载失败事件
        /// </summary>        
        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            (sender as UIElement).Visibility = Visibility.Collapsed;
        }
        #endregion
        /// <summary>
        /// Assigned once, by InitializePhoneApplication.
        /// </summary>
        public PhoneApplicationFrame RootFrame { get; private set; }
        /// <summary>
        /// The exception handler is attached first so that failures in the initialization that
        /// follows reach it. InitializeComponent runs before InitializePhoneApplication because the
        /// frame background is read from Application.Current.Resources.
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions.
            UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
                // Stops the screen from locking while a debugger is attached.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
            // Runs on every start, so the phone's own dark or light setting is always overridden.
            OverrideColors();
            // Fills WPTools' static MyApps list with two suggested apps. Each MarketId identifies
            // that app's Marketplace page.
            MyApps.Apps = new WPTools.Controls.AppModel[]{
                new WPTools.Controls.AppModel() { Name = "华尔街日报", Icon = "/Resources/wsj_logo.png",  Description = "全天24小时更新商业新闻和深度分析", MarketId = "YOUR_MARKETPLACE_APP_ID_1" },
                new WPTools.Controls.AppModel() { Name= "路透中文网", Icon = "/Resources/ret_logo.png", Description = "即时财经金融资讯，最新全球市场行情", MarketId = "YOUR_MARKETPLACE_APP_ID_2" }
            };
        
        }

        private void OverrideColors()
        {
            // The light theme is applied first, and then only the background and accent colours
            // are replaced within it. Both colours are fully opaque, since alpha is 255.
            ThemeManager.ToLightTheme();
            ResourceDictionary customTheme = new ResourceDictionary();
            customTheme.Add("PhoneBackgroundColor", Color.FromArgb(255, 255, 241, 224));
            customTheme.Add("PhoneAccentColor", Color.FromArgb(255, 158, 47, 80));
            ThemeManager.SetCustomTheme(customTheme, Theme.Light);
        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            
            // Debug output is turned off before the launch is reported.
            UmengAnalytics.setDebug(false);
            UmengAnalytics.onLaunching(ApiKey);
            UmengAnalytics.update(ApiKey);
           
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // Launching does not fire when the app returns from the background, so reactivation is
            // reported separately here.
            UmengAnalytics.onActivated(ApiKey);
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {            
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {            
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Outside the debugger, a failed navigation is otherwise ignored.
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // e.Handled is never set, so outside the debugger the exception stays unhandled and
            // the runtime's default handling applies.
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            // Guards against building a second frame if this is called again.
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            // The "as" cast yields null, and so no frame background, if the resource is not a
            // SolidColorBrush.
            RootFrame.Background = Application.Current.Resources["PhoneBackgroundBrush"] as SolidColorBrush;

            // RootVisual is assigned only after the first navigation completes, which keeps the
            // splash screen visible until a page is ready.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
