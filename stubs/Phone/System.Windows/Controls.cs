// Stand-in for the Silverlight controls the app's pages use. They hold content, children, items
// and selection, and raise the input a host or test gives them (button clicks, selection changes);
// nothing is drawn. A ListBox without ItemsSource selects among its Items.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Controls {
    public enum Orientation {
        Vertical,
        Horizontal
    }

    public class ContentControl : FrameworkElement {
        private object _Content;

        public object Content {
            get { return this._Content; }
            set {
                this._Content = value;
                var element = value as FrameworkElement;
                if (element != null) {
                    element.Parent = this;
                }
            }
        }
    }

    public class UserControl : ContentControl {
    }

    public class Button : ContentControl {
        public event RoutedEventHandler Click;

        /// <summary>Input from a host or test: the button is pressed.</summary>
        public void RaiseClick() {
            if (this.Click != null) {
                this.Click(this, new RoutedEventArgs());
            }
        }
    }

    public class Panel : FrameworkElement {
        public List<UIElement> Children { get; } = new List<UIElement>();
    }

    public class StackPanel : Panel {
    }

    public class Grid : Panel {
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
    }

    public class RowDefinition : DependencyObject {
    }

    public class TextBlock : FrameworkElement {
        public string Text { get; set; }
    }

    public class Image : FrameworkElement {
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;
    }

    public class ProgressBar : FrameworkElement {
    }

    public class ScrollViewer : ContentControl {
        public double VerticalOffset { get; private set; }

        /// <summary>No layout here: a host or test sets the height of the visible part.</summary>
        public double ViewportHeight { get; set; }

        public void ScrollToVerticalOffset(double offset) {
            // Only negative offsets are clamped here. Silverlight's ScrollViewer also stops at the
            // scrollable height, so an offset past the end stays as given in this stub.
            this.VerticalOffset = Math.Max(0, offset);
        }
    }

    public class ItemsControl : FrameworkElement {
        /// <summary>
        /// Items here is a plain list that stays editable and unrelated to ItemsSource. In
        /// Silverlight, Items mirrors ItemsSource once that is set and refuses changes.
        /// </summary>
        public List<object> Items { get; } = new List<object>();

        public IEnumerable ItemsSource { get; set; }

        public DataTemplate ItemTemplate { get; set; }
    }

    public class ListBox : ItemsControl {
        private int _SelectedIndex = -1;
        private object _SelectedItem;

        public int SelectedIndex {
            get { return this._SelectedIndex; }
            set {
                var items = this.Source();
                this.Select(value, value >= 0 && value < items.Count ? items[value] : null);
            }
        }

        public object SelectedItem {
            get { return this._SelectedItem; }
            set { this.Select(this.Source().IndexOf(value), value); }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        private IList Source() {
            return this.ItemsSource == null ? (IList)this.Items : this.ItemsSource.Cast<object>().ToList();
        }

        private void Select(int index, object item) {
            if (index == this._SelectedIndex && Equals(item, this._SelectedItem)) {
                return;
            }
            this._SelectedIndex = index;
            this._SelectedItem = item;
            if (this.SelectionChanged != null) {
                this.SelectionChanged(this, new SelectionChangedEventArgs());
            }
        }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs {
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}
