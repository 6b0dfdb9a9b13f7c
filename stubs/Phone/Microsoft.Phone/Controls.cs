// Stand-in for Microsoft.Phone.Controls and the phone toolkit: pages and the frame that navigates
// between them, Panorama and LongListSelector, the gesture listener's flick, a slide transition that
// completes at once, and ThemeManager, which recolours the theme brushes in Application.Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls {
    public class PhoneApplicationPage : UserControl {
        public NavigationService NavigationService { get; internal set; }

        public NavigationContext NavigationContext { get; internal set; }

        public IDictionary<string, object> State { get; } = new Dictionary<string, object>();

        public ApplicationBar ApplicationBar { get; set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e) {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e) {
        }

        internal void NavigatedTo(NavigationEventArgs e) {
            this.OnNavigatedTo(e);
        }

        internal void NavigatedFrom(NavigationEventArgs e) {
            this.OnNavigatedFrom(e);
        }
    }

    /// <summary>
    /// Finds the page class by the XAML file's name (in the namespace before ";component/", else in
    /// the application's), and navigates in the phone's order, printing each navigation.
    /// </summary>
    public class PhoneApplicationFrame : ContentControl {
        private readonly Stack<PhoneApplicationPage> _BackStack = new Stack<PhoneApplicationPage>();

        public SolidColorBrush Background { get; set; }

        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        /// <summary>
        /// The whole navigation happens inside this call. The page is created, its events are
        /// raised and Loaded fires before Navigate returns, while the phone's frame navigates
        /// asynchronously.
        /// </summary>
        public bool Navigate(Uri source) {
            Console.WriteLine("navigate: " + source.OriginalString);
            var text = source.OriginalString;
            var query = text.IndexOf('?');
            var path = query < 0 ? text : text.Substring(0, query);
            var component = path.IndexOf(";component/", StringComparison.Ordinal);
            var ns = component < 0 ? Application.Current.GetType().Namespace : path.Substring(1, component - 1);
            var name = ns + "." + Path.GetFileNameWithoutExtension(path);
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(name))
                .FirstOrDefault(t => t != null && typeof(PhoneApplicationPage).IsAssignableFrom(t));
            if (type == null) {
                if (this.NavigationFailed != null) {
                    this.NavigationFailed(this, new NavigationFailedEventArgs(new InvalidOperationException("no page " + name)));
                }
                return false;
            }
            var old = this.Content as PhoneApplicationPage;
            if (old != null) {
                old.NavigatedFrom(new NavigationEventArgs(NavigationMode.New));
                this._BackStack.Push(old);
            }
            var page = (PhoneApplicationPage)Activator.CreateInstance(type);
            this.Content = page;
            page.NavigationContext = new NavigationContext(query < 0 ? new Dictionary<string, string>() : text.Substring(query + 1)
                .Split('&')
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .ToDictionary(pair => Uri.UnescapeDataString(pair[0]), pair => pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : string.Empty));
            page.NavigationService = new NavigationService(this);
            this.Arrive(page, NavigationMode.New);
            return true;
        }

        /// <summary>The back key: leaves the current page and shows the one before it again.</summary>
        public void GoBack() {
            var page = this._BackStack.Pop();
            Console.WriteLine("navigate back: " + page.GetType().Name);
            var old = (PhoneApplicationPage)this.Content;
            old.NavigatedFrom(new NavigationEventArgs(NavigationMode.Back));
            this.Content = page;
            this.Arrive(page, NavigationMode.Back);
        }

        private void Arrive(PhoneApplicationPage page, NavigationMode mode) {
            var args = new NavigationEventArgs(mode);
            if (this.Navigated != null) {
                this.Navigated(this, args);
            }
            page.NavigatedTo(args);
            // Loaded is raised right after OnNavigatedTo, with no layout pass in between as there
            // would be on the phone.
            page.RaiseLoaded();
        }
    }

    /// <summary>
    /// Panorama and LongListSelector are plain ListBox subclasses in this stub. The phone's
    /// controls do not derive from ListBox, and their own members are absent here.
    /// </summary>
    public class Panorama : ListBox {
    }

    public class PanoramaItem : ContentControl {
    }

    public class LongListSelector : ListBox {
    }

    public static class GestureService {
        private static readonly DependencyProperty GestureListenerProperty = DependencyProperty.Register(
            "GestureListener", typeof(GestureListener), typeof(GestureService), new PropertyMetadata(null));

        public static GestureListener GetGestureListener(DependencyObject obj) {
            return (GestureListener)obj.GetValue(GestureListenerProperty);
        }

        public static void SetGestureListener(DependencyObject obj, GestureListener value) {
            value.Element = obj;
            obj.SetValue(GestureListenerProperty, value);
        }
    }

    /// <summary>
    /// Flick is raised only through RaiseFlick, never from touch input. The toolkit's listener also
    /// raises tap, hold, drag and pinch events, which this one lacks.
    /// </summary>
    public class GestureListener {
        internal DependencyObject Element;

        public event EventHandler<FlickGestureEventArgs> Flick;

        /// <summary>Input from a host or test: a flick with these velocities (pixels a second).</summary>
        public void RaiseFlick(double horizontalVelocity, double verticalVelocity) {
            if (this.Flick != null) {
                this.Flick(this.Element, new FlickGestureEventArgs(horizontalVelocity, verticalVelocity));
            }
        }
    }

    public class FlickGestureEventArgs : EventArgs {
        public FlickGestureEventArgs(double horizontalVelocity, double verticalVelocity) {
            this.HorizontalVelocity = horizontalVelocity;
            this.VerticalVelocity = verticalVelocity;
        }

        public double HorizontalVelocity { get; private set; }

        public double VerticalVelocity { get; private set; }

        /// <summary>The axis of the larger velocity.</summary>
        public Orientation Direction {
            get { return Math.Abs(this.HorizontalVelocity) >= Math.Abs(this.VerticalVelocity) ? Orientation.Horizontal : Orientation.Vertical; }
        }
    }

    public enum SlideTransitionMode {
        SlideLeftFadeIn,
        SlideRightFadeIn
    }

    public interface ITransition {
        event EventHandler Completed;

        void Begin();

        void Stop();
    }

    public class SlideTransition {
        public SlideTransitionMode Mode { get; set; }

        public ITransition GetTransition(UIElement element) {
            // The element is ignored and no animation is built, unlike the toolkit, whose slide
            // transition animates the element it is given.
            return new ImmediateTransition();
        }

        /// <summary>Nothing is animated here: the transition completes as it begins.</summary>
        private class ImmediateTransition : ITransition {
            public event EventHandler Completed;

            public void Begin() {
                if (this.Completed != null) {
                    this.Completed(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Stop does nothing, because Begin has already completed the transition.
            /// </summary>
            public void Stop() {
            }
        }
    }

    public enum Theme {
        Light,
        Dark
    }

    /// <summary>Recolours the theme brushes in Application.Resources, keeping the same brush objects.</summary>
    public static class ThemeManager {
        public static void ToLightTheme() {
            SetBrush("PhoneBackgroundBrush", Color.FromArgb(255, 255, 255, 255));
            SetBrush("PhoneForegroundBrush", Color.FromArgb(255, 0, 0, 0));
        }

        public static void SetCustomTheme(ResourceDictionary themeResources, Theme theme) {
            if (theme == Theme.Light) {
                ToLightTheme();
            }
            foreach (var entry in themeResources) {
                var key = (string)entry.Key;
                if (key.EndsWith("Color", StringComparison.Ordinal)) {
                    SetBrush(key.Substring(0, key.Length - "Color".Length) + "Brush", (Color)entry.Value);
                }
            }
        }

        private static void SetBrush(string key, Color color) {
            ((SolidColorBrush)Application.Current.Resources[key]).Color = color;
        }
    }
}
