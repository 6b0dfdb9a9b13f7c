// Stand-in for the WPTools library, written from the app's calls: ViewModelBase, WebHelper (UTF-8
// downloads through GZipWebClient with the library's error codes and Chinese messages),
// StateManager, NavigationContextHelper, DataTemplateSelector, the popup container and manager
// (the open popup is reachable by a host), and the suggested-apps list.
using System;
using System.ComponentModel;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using SharpGIS;

namespace WPTools {
    public class ViewModelBase : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The page the root frame shows.</summary>
        public PhoneApplicationPage CurrentPage {
            get {
                var frame = Application.Current.RootVisual as PhoneApplicationFrame;
                return frame == null ? null : frame.Content as PhoneApplicationPage;
            }
        }

        protected void NotifyPropertyChanged(string propertyName) {
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

namespace WPTools.Helpers {
    public static class WebHelper {
        public enum WebRequestException {
            NetworkNotConnected,
            ServerIsNotAvailable,
            NoData,
            DataIsNotAvailable
        }

        /// <summary>
        /// Downloads the text as UTF-8. No network gives NetworkNotConnected, a failed request
        /// ServerIsNotAvailable and an empty body NoData; onFinal runs last in every case.
        /// </summary>
        public static void DownloadUTFStringAsync(string url, Action<string> onCompleted, Action<WebRequestException> onError, Action onFinal) {
            if (!DeviceNetworkInformation.IsNetworkAvailable) {
                onError(WebRequestException.NetworkNotConnected);
                onFinal();
                return;
            }
            var client = new GZipWebClient { Encoding = Encoding.UTF8 };
            client.DownloadStringCompleted += (sender, e) => {
                try {
                    if (e.Error != null) {
                        onError(WebRequestException.ServerIsNotAvailable);
                    }
                    else if (string.IsNullOrEmpty(e.Result)) {
                        onError(WebRequestException.NoData);
                    }
                    else {
                        onCompleted(e.Result);
                    }
                }
                finally {
                    onFinal();
                }
            };
            client.DownloadStringAsync(new Uri(url));
        }

        public static string GetDefaultErrorMessage(WebRequestException error) {
            switch (error) {
                case WebRequestException.NetworkNotConnected:
                    return "没有找到可用的网络, 请检查网络连接";
                case WebRequestException.ServerIsNotAvailable:
                    return "服务器无法访问, 请稍后再试";
                case WebRequestException.NoData:
                    return "服务器没有返回数据";
                default:
                    return "数据无法解析, 请稍后再试";
            }
        }
    }

    public static class StateManager {
        public static void SaveState(PhoneApplicationPage page, string key, object value) {
            page.State[key] = value;
        }

        public static T LoadState<T>(PhoneApplicationPage page, string key) {
            object value;
            return page.State.TryGetValue(key, out value) ? (T)value : default(T);
        }
    }

    public static class NavigationContextHelper {
        /// <summary>The query value converted to T, or T's default when absent.</summary>
        public static T GetQueryValue<T>(NavigationContext context, string key) {
            string value;
            return context.QueryString.TryGetValue(key, out value) ? (T)Convert.ChangeType(value, typeof(T)) : default(T);
        }
    }

    public class DataTemplateSelector : ContentControl {
        public virtual DataTemplate SelectTemplate(object item, DependencyObject container) {
            return null;
        }
    }
}

namespace WPTools.Controls {
    public class PopupCotainer {
        public PopupCotainer(PhoneApplicationPage page) {
        }

        public void Show(UIElement content) {
            PopupManager.OpenPopup = content;
            Console.WriteLine("popup opened: " + content.GetType().Name);
        }
    }

    public static class PopupManager {
        /// <summary>The popup on screen, for a host or test to reach; null when none is open.</summary>
        public static UIElement OpenPopup { get; internal set; }

        public static void CloseMeAsPopup(UIElement content) {
            if (OpenPopup == content) {
                OpenPopup = null;
                Console.WriteLine("popup closed: " + content.GetType().Name);
            }
        }
    }

    public static class MyApps {
        public static AppModel[] Apps { get; set; }
    }

    public class AppModel {
        public string Name { get; set; }

        public string Icon { get; set; }

        public string Description { get; set; }

        public string MarketId { get; set; }
    }
}

namespace WPTools.Services {
    internal static class NamespacePlaceholder {
    }
}
