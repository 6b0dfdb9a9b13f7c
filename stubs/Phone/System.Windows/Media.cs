// Stand-in for System.Windows.Media: colours, the solid brush the theme is made of, and
// VisualTreeHelper over the children and content the XAML loader gave each element.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace System.Windows.Media {
    public struct Color {
        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b) {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public static class Colors {
        public static Color White {
            get { return Color.FromArgb(255, 255, 255, 255); }
        }
    }

    public class SolidColorBrush {
        public SolidColorBrush() {
        }

        public SolidColorBrush(Color color) {
            this.Color = color;
        }

        public Color Color { get; set; }
    }

    public static class VisualTreeHelper {
        public static int GetChildrenCount(DependencyObject reference) {
            return Children(reference).Count;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex) {
            return Children(reference)[childIndex];
        }

        /// <summary>
        /// Children here are logical ones: a panel's children, an items control's element items, or
        /// a content control's content. Silverlight walks the templated visual tree, where a
        /// ListBox's child is its template root.
        /// </summary>
        private static IList<DependencyObject> Children(DependencyObject reference) {
            var panel = reference as Panel;
            if (panel != null) {
                return panel.Children.Cast<DependencyObject>().ToList();
            }
            var items = reference as ItemsControl;
            if (items != null) {
                return items.Items.OfType<DependencyObject>().ToList();
            }
            var content = reference as ContentControl;
            if (content != null && content.Content is DependencyObject) {
                return new[] { (DependencyObject)content.Content };
            }
            return new DependencyObject[0];
        }
    }
}
