// Stand-in for Silverlight's System.Windows.Application on the phone: the current application, its
// resources (starting with the phone's theme brushes), root visual, lifetime objects, unhandled
// exceptions, and LoadComponent, which builds a page's embedded XAML on it (see XamlLoader).
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Media;
using System.Windows.Threading;

namespace System.Windows {
    /// <summary>
    /// Only three theme brushes are set here, in dark-theme colours. The phone's own application
    /// resources hold many more theme brushes, colours and font sizes, so a lookup of any other
    /// theme key fails in this stub.
    /// </summary>
    public class Application {
        internal readonly Dispatcher Dispatcher = new Dispatcher();

        public Application() {
            Current = this;
            SynchronizationContext.SetSynchronizationContext(this.Dispatcher);
            this.Resources = new ResourceDictionary {
                { "PhoneBackgroundBrush", new SolidColorBrush(Color.FromArgb(255, 0, 0, 0)) },
                { "PhoneForegroundBrush", new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)) },
                { "PhoneAccentBrush", new SolidColorBrush(Color.FromArgb(255, 27, 161, 226)) }
            };
            this.Host = new SilverlightHost();
            this.ApplicationLifetimeObjects = new List<object>();
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; set; }

        public UIElement RootVisual { get; set; }

        public SilverlightHost Host { get; private set; }

        public IList ApplicationLifetimeObjects { get; private set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator) {
            XamlLoader.LoadComponent(component, resourceLocator);
        }

        /// <summary>Tells the handlers; true when one of them handled the exception.</summary>
        internal bool ReportUnhandled(Exception exception) {
            var args = new ApplicationUnhandledExceptionEventArgs(exception);
            if (this.UnhandledException != null) {
                this.UnhandledException(this, args);
            }
            return args.Handled;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs {
        public ApplicationUnhandledExceptionEventArgs(Exception exception) {
            this.ExceptionObject = exception;
        }

        public Exception ExceptionObject { get; private set; }

        public bool Handled { get; set; }
    }

    public class SilverlightHost {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings {
        public bool EnableFrameRateCounter { get; set; }
    }
}
