// Does the phone's part: creates the app, raises Launching, opens the start page (or the page URI
// given as the first argument, as the phone's deep links do), runs the UI thread until idle and
// prints what the page shows: its DataContext's public properties, a line per item for lists.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Windows;
using Microsoft.Phone.Shell;

namespace brimetor.Example {
    public static class Program {
        public static void Main(string[] args) {
            var app = new App();
            PhoneApplicationService.Current.RaiseLaunching();
            app.RootFrame.Navigate(new Uri(args.Length > 0 ? args[0] : "/PanoramaHome.xaml", UriKind.Relative));
            app.RootFrame.Dispatcher.RunUntilIdle();

            var page = app.RootFrame.Content as FrameworkElement;
            if (page != null && page.DataContext != null) {
                Console.WriteLine("page " + page.GetType().Name + " shows:");
                foreach (var property in page.DataContext.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0)) {
                    Print(property.Name, Value(property, page.DataContext), "  ");
                }
            }
        }

        private static void Print(string name, object value, string indent) {
            var list = value as IEnumerable;
            if (list == null || value is string) {
                Console.WriteLine(indent + name + ": " + value);
                return;
            }
            Console.WriteLine(indent + name + ":");
            foreach (var item in list) {
                Console.WriteLine(indent + "  - " + Line(item));
                if (item is IEnumerable && !(item is string)) {
                    foreach (var inner in (IEnumerable)item) {
                        Console.WriteLine(indent + "      - " + Line(inner));
                    }
                }
            }
        }

        /// <summary>The item's plain values (text, numbers, dates), each cut to 30 characters.</summary>
        private static string Line(object item) {
            if (item == null || item is string) {
                return (string)item;
            }
            var values = item.GetType().GetProperties()
                .Where(p => p.GetIndexParameters().Length == 0 && (p.PropertyType.IsPrimitive || p.PropertyType.IsEnum || p.PropertyType == typeof(string) || p.PropertyType == typeof(DateTime)))
                .Select(p => p.Name + "=" + Cut(Convert.ToString(Value(p, item))));
            return string.Join(", ", values);
        }

        private static string Cut(string text) {
            text = (text ?? string.Empty).Replace("\r", string.Empty).Replace("\n", " ");
            return text.Length > 30 ? text.Substring(0, 30) + "…" : text;
        }

        private static object Value(PropertyInfo property, object target) {
            try {
                return property.GetValue(target);
            }
            catch (TargetInvocationException e) {
                return "(" + e.InnerException.Message + ")";
            }
        }
    }
}
