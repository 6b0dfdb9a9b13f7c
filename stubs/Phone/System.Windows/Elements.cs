// Stand-in for the Silverlight element base types the app uses: DependencyObject and its
// properties, UIElement (visibility and the Tap/DoubleTap input a host raises), FrameworkElement
// (Tag, DataContext, Loaded, names, resources), and the small value types and event arguments
// beside them. There is no layout or rendering: ActualHeight is whatever a host sets.
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Threading;

namespace System.Windows {
    public class DependencyObject {
        private readonly Dictionary<DependencyProperty, object> _Values = new Dictionary<DependencyProperty, object>();

        public Dispatcher Dispatcher {
            get { return Application.Current.Dispatcher; }
        }

        public object GetValue(DependencyProperty property) {
            object value;
            return this._Values.TryGetValue(property, out value) ? value : property.DefaultValue;
        }

        public void SetValue(DependencyProperty property, object value) {
            this._Values[property] = value;
        }
    }

    public class DependencyProperty {
        private DependencyProperty(object defaultValue) {
            this.DefaultValue = defaultValue;
        }

        internal object DefaultValue { get; private set; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata) {
            return new DependencyProperty(typeMetadata == null ? null : typeMetadata.DefaultValue);
        }
    }

    public class PropertyMetadata {
        public PropertyMetadata(object defaultValue) {
            this.DefaultValue = defaultValue;
        }

        internal object DefaultValue { get; private set; }
    }

    public enum Visibility {
        Visible,
        Collapsed
    }

    public enum TextWrapping {
        NoWrap,
        Wrap
    }

    public struct Point {
        public Point(double x, double y) {
            this.X = x;
            this.Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }

    public class UIElement : DependencyObject {
        public Visibility Visibility { get; set; }

        public event EventHandler<GestureEventArgs> Tap;

        public event EventHandler<GestureEventArgs> DoubleTap;

        /// <summary>Input from a host or test: a tap at this position on the element.</summary>
        public void RaiseTap(Point position) {
            if (this.Tap != null) {
                this.Tap(this, new GestureEventArgs(position));
            }
        }

        /// <summary>Input from a host or test: a double tap at this position on the element.</summary>
        public void RaiseDoubleTap(Point position) {
            if (this.DoubleTap != null) {
                this.DoubleTap(this, new GestureEventArgs(position));
            }
        }
    }

    public class FrameworkElement : UIElement {
        private object _DataContext;

        /// <summary>The names of the XAML this element is the root of, for FindName.</summary>
        internal Dictionary<string, object> Names;

        internal DependencyObject Parent;

        public object Tag { get; set; }

        /// <summary>Inherited from the parent element when not set, as on the phone.</summary>
        public object DataContext {
            get {
                var parent = this.Parent as FrameworkElement;
                return this._DataContext ?? (parent == null ? null : parent.DataContext);
            }
            set { this._DataContext = value; }
        }

        public double ActualHeight { get; set; }

        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        public event RoutedEventHandler Loaded;

        public object FindName(string name) {
            for (DependencyObject element = this; element != null; element = ((FrameworkElement)element).Parent as FrameworkElement) {
                var names = ((FrameworkElement)element).Names;
                object found;
                if (names != null && names.TryGetValue(name, out found)) {
                    return found;
                }
            }
            return null;
        }

        internal void RaiseLoaded() {
            if (this.Loaded != null) {
                this.Loaded(this, new RoutedEventArgs());
            }
        }
    }

    public class RoutedEventArgs : EventArgs {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class ExceptionRoutedEventArgs : RoutedEventArgs {
    }

    public class ResourceDictionary : Dictionary<object, object> {
    }

    /// <summary>Keeps its XAML; LoadContent builds it with events wired to the XAML's owner.</summary>
    public class DataTemplate {
        internal Xml.Linq.XElement Content;
        internal object Owner;

        public DependencyObject LoadContent() {
            return this.Content == null ? null : (DependencyObject)XamlLoader.LoadTemplate(this.Content, this.Owner);
        }
    }

    public enum MessageBoxButton {
        OK,
        OKCancel
    }

    public enum MessageBoxResult {
        None,
        OK,
        Cancel
    }

    /// <summary>Prints the message box; answers OK unless a host or test sets Answer.</summary>
    public static class MessageBox {
        public static MessageBoxResult Answer { get; set; } = MessageBoxResult.OK;

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button) {
            var result = button == MessageBoxButton.OK ? MessageBoxResult.OK : Answer;
            Console.WriteLine("message box: " + caption + ": " + messageBoxText + " -> " + result);
            return result;
        }
    }
}

namespace System.Windows.Input {
    public class GestureEventArgs : RoutedEventArgs {
        private readonly Point _Position;

        public GestureEventArgs(Point position) {
            this._Position = position;
        }

        /// <summary>No layout here: the position is the one the input was raised with.</summary>
        public Point GetPosition(UIElement relativeTo) {
            return this._Position;
        }
    }
}

namespace System.Windows.Data {
    public interface IValueConverter {
        object Convert(object value, Type targetType, object parameter, Globalization.CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, Globalization.CultureInfo culture);
    }
}

// Namespaces that the app names only in a using; a namespace exists only with a type in it.
namespace System.Windows.Ink {
    internal static class NamespacePlaceholder {
    }
}

namespace System.Windows.Media.Animation {
    internal static class NamespacePlaceholder {
    }
}

namespace System.Windows.Controls.Primitives {
    internal static class NamespacePlaceholder {
    }
}
