// Stand-in for System.Windows.Navigation: the arguments of navigation events, the page's query
// string, and the NavigationService a page uses to reach its frame.
using System.Collections.Generic;
using Microsoft.Phone.Controls;

namespace System.Windows.Navigation {
    /// <summary>
    /// Only New and Back exist here; Silverlight's NavigationMode also has Forward and Refresh.
    /// </summary>
    public enum NavigationMode {
        New,
        Back
    }

    public class NavigationEventArgs : EventArgs {
        public NavigationEventArgs(NavigationMode navigationMode) {
            this.NavigationMode = navigationMode;
        }

        public NavigationMode NavigationMode { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs {
        public NavigationFailedEventArgs(Exception exception) {
            this.Exception = exception;
        }

        public Exception Exception { get; private set; }
    }

    public sealed class NavigationContext {
        internal NavigationContext(IDictionary<string, string> queryString) {
            this.QueryString = queryString;
        }

        public IDictionary<string, string> QueryString { get; private set; }
    }

    public sealed class NavigationService {
        private readonly PhoneApplicationFrame _Frame;

        internal NavigationService(PhoneApplicationFrame frame) {
            this._Frame = frame;
        }

        public bool Navigate(Uri source) {
            return this._Frame.Navigate(source);
        }
    }
}
