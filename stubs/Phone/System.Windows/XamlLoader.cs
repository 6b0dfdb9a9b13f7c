// Stand-in for the phone's XAML reader behind Application.LoadComponent and DataTemplate.LoadContent.
// It builds the embedded XAML on its component: element types by XAML namespace, x:Name into the
// component's names, event attributes wired to the component's handlers (a missing handler is an
// error), plain values converted to the property's type, property elements set or added to, and
// content children added. Markup extensions ({Binding}, {StaticResource}) are skipped, and so are
// attributes for layout or looks, which have no property here since nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace System.Windows {
    internal static class XamlLoader {
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        public static void LoadComponent(object component, Uri resourceLocator) {
            var text = resourceLocator.OriginalString;
            var path = text.Substring(text.IndexOf(";component/", StringComparison.Ordinal) + ";component/".Length);
            using (var stream = component.GetType().Assembly.GetManifestResourceStream(path)) {
                if (stream == null) {
                    throw new InvalidOperationException("no XAML resource " + path + " in " + component.GetType().Assembly.GetName().Name);
                }
                var names = new Dictionary<string, object>();
                var element = component as FrameworkElement;
                if (element != null) {
                    element.Names = names;
                }
                Apply(component, XElement.Load(stream), component, names);
            }
        }

        public static object LoadTemplate(XElement xaml, object owner) {
            var names = new Dictionary<string, object>();
            var root = Build(xaml, owner, names);
            var element = root as FrameworkElement;
            if (element != null) {
                element.Names = names;
            }
            return root;
        }

        private static object Build(XElement xaml, object owner, Dictionary<string, object> names) {
            var built = Activator.CreateInstance(ResolveType(xaml.Name));
            Apply(built, xaml, owner, names);
            return built;
        }

        private static void Apply(object target, XElement xaml, object owner, Dictionary<string, object> names) {
            var template = target as DataTemplate;
            if (template != null) {
                template.Content = xaml.Elements().FirstOrDefault();
                template.Owner = owner;
                return;
            }
            foreach (var attribute in xaml.Attributes()) {
                if (attribute.IsNamespaceDeclaration) {
                    continue;
                }
                if (attribute.Name.Namespace == Xaml) {
                    if (attribute.Name.LocalName == "Name") {
                        names[attribute.Value] = target;
                    }
                    continue;
                }
                // Markup extensions and attached layout properties (Grid.Row) are skipped.
                if (attribute.Value.StartsWith("{", StringComparison.Ordinal) || attribute.Name.LocalName.Contains(".")) {
                    continue;
                }
                SetMember(target, attribute.Name.LocalName, attribute.Value, owner);
            }
            foreach (var child in xaml.Elements()) {
                if (child.Name.LocalName.Contains(".")) {
                    SetPropertyElement(target, child, owner, names);
                }
                else {
                    AddContent(target, Build(child, owner, names), (string)child.Attribute(Xaml + "Key"));
                }
            }
        }

        private static void SetMember(object target, string name, string value, object owner) {
            var type = target.GetType();
            var eventInfo = type.GetEvent(name);
            if (eventInfo != null) {
                var handler = owner.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (handler == null) {
                    // A missing handler throws InvalidOperationException here, where Silverlight's
                    // loader fails with a XamlParseException.
                    throw new InvalidOperationException(owner.GetType().FullName + " has no handler " + value + " for " + type.Name + "." + name);
                }
                eventInfo.AddEventHandler(target, Delegate.CreateDelegate(eventInfo.EventHandlerType, owner, handler));
                return;
            }
            var property = type.GetProperty(name);
            if (property == null || !property.CanWrite) {
                // An attribute that names no writable property is dropped silently here.
                // Silverlight's parser rejects an unknown attribute with a XamlParseException.
                return;
            }
            var propertyType = property.PropertyType;
            // Only enum, string, object and IConvertible property types get a value from text. Any
            // other type, such as a brush or a thickness, stays unset, whereas Silverlight
            // converts such text with its type converters.
            if (propertyType.IsEnum) {
                property.SetValue(target, Enum.Parse(propertyType, value));
            }
            else if (propertyType == typeof(string) || propertyType == typeof(object)) {
                property.SetValue(target, value);
            }
            else if (typeof(IConvertible).IsAssignableFrom(propertyType)) {
                property.SetValue(target, Convert.ChangeType(value, propertyType, CultureInfo.InvariantCulture));
            }
        }

        private static void SetPropertyElement(object target, XElement xaml, object owner, Dictionary<string, object> names) {
            var dot = xaml.Name.LocalName.IndexOf('.');
            var ownerType = ResolveType(xaml.Name.Namespace + xaml.Name.LocalName.Substring(0, dot));
            var name = xaml.Name.LocalName.Substring(dot + 1);
            var values = xaml.Elements().Select(e => new KeyValuePair<string, object>((string)e.Attribute(Xaml + "Key"), Build(e, owner, names))).ToList();
            if (!ownerType.IsInstanceOfType(target)) {
                // An attached property such as GestureService.GestureListener.
                ownerType.GetMethod("Set" + name).Invoke(null, new[] { target, values[0].Value });
                return;
            }
            var property = target.GetType().GetProperty(name);
            var current = property.GetValue(target);
            if (current is IDictionary || current is IList) {
                foreach (var value in values) {
                    AddTo(current, value.Value, value.Key, target);
                }
            }
            else {
                property.SetValue(target, values[0].Value);
            }
        }

        private static void AddContent(object target, object child, string key) {
            if (target is ResourceDictionary) {
                AddTo(target, child, key, target);
            }
            else if (target is Panel) {
                AddTo(((Panel)target).Children, child, key, target);
            }
            else if (target is ItemsControl) {
                AddTo(((ItemsControl)target).Items, child, key, target);
            }
            else if (target is ContentControl) {
                ((ContentControl)target).Content = child;
            }
            else if (target is ApplicationBar) {
                ((ApplicationBar)target).Buttons.Add(child);
            }
            else {
                throw new InvalidOperationException(target.GetType().Name + " takes no content");
            }
        }

        private static void AddTo(object collection, object child, string key, object parent) {
            var element = child as FrameworkElement;
            if (element != null && parent is DependencyObject) {
                element.Parent = (DependencyObject)parent;
            }
            if (collection is IDictionary) {
                ((IDictionary)collection)[key] = child;
            }
            else {
                ((IList)collection).Add(child);
            }
        }

        private static Type ResolveType(XName name) {
            // The presentation namespace is searched only in System.Windows.Controls and
            // System.Windows. Silverlight maps it to further namespaces, such as
            // System.Windows.Shapes and System.Windows.Media, so elements from those fail here.
            var namespaces = name.NamespaceName == Presentation
                ? new[] { "System.Windows.Controls", "System.Windows" }
                : new[] { name.NamespaceName.Substring("clr-namespace:".Length).Split(';')[0] };
            var type = namespaces
                .SelectMany(ns => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(ns + "." + name.LocalName)))
                .FirstOrDefault(t => t != null);
            if (type == null) {
                throw new InvalidOperationException("no type for XAML element " + name);
            }
            return type;
        }
    }
}
