// Stand-in for the phone's XAML reader: builds a page's markup onto its object at run time. What the
// stand-in has no member for ({StaticResource}, attached properties, styles) is skipped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace WindowsPhone
{
    internal static class Xaml
    {
        internal const string X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static Dictionary<string, Type> presentation;

        /// <summary>"/miraTra;component/MainPage.xaml", "/pages/about.xaml", "data/bus.txt": a file in the app's output folder.</summary>
        internal static string File(string uri)
        {
            int component = uri.IndexOf(";component/", StringComparison.Ordinal);
            if (component >= 0) uri = uri.Substring(component + 11);
            return Path.Combine(AppContext.BaseDirectory, uri.TrimStart('/'));
        }

        internal static Type Type(string fullName)
        {
            Type found = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
            if (found == null) throw new TypeLoadException("XAML names an unknown type " + fullName);
            return found;
        }

        /// <summary>clr-namespace: that namespace; the presentation xmlns: System.Windows and its sub-namespaces.</summary>
        private static Type Type(XName name)
        {
            string ns = name.NamespaceName;
            if (ns.StartsWith("clr-namespace:", StringComparison.Ordinal)) return Type(ns.Substring(14).Split(';')[0] + "." + name.LocalName);
            if (presentation == null)
            {
                presentation = typeof(Xaml).Assembly.GetExportedTypes()
                    .Where(t => t.Namespace != null && t.Namespace.StartsWith("System.Windows", StringComparison.Ordinal)).ToDictionary(t => t.Name);
            }
            // An element name that is not one of this stub's own System.Windows types throws
            // KeyNotFoundException here, whereas the phone's reader reports a XamlParseException.
            return presentation[name.LocalName];
        }

        internal static void Load(object component, Uri uri)
        {
            FrameworkElement element = component as FrameworkElement;
            Fill(component, XDocument.Load(File(uri.OriginalString)).Root, component, element == null ? null : element.Names);
        }

        /// <summary>Builds an element; events go to the root object's methods, x:Name into names (none in templates).</summary>
        internal static object Create(XElement e, object root, Dictionary<string, object> names)
        {
            Type type = Type(e.Name);
            if (type == typeof(DataTemplate)) return new DataTemplate { Markup = e.Elements().First(), Root = root };
            object o = Activator.CreateInstance(type);
            Fill(o, e, root, names);
            return o;
        }

        private static void Fill(object o, XElement e, object root, Dictionary<string, object> names)
        {
            Type type = o.GetType();
            foreach (XAttribute a in e.Attributes())
            {
                string name = a.Name.LocalName;
                if (a.IsNamespaceDeclaration || name.Contains(".")) continue;
                if (a.Name.NamespaceName == X)
                {
                    if (name == "Name" && names != null) names[a.Value] = o;
                    continue;
                }
                EventInfo ev = type.GetEvent(name);
                if (ev != null)
                {
                    ev.AddEventHandler(o, Delegate.CreateDelegate(ev.EventHandlerType, root, a.Value));
                    continue;
                }
                PropertyInfo p = type.GetProperty(name);
                if (p == null || !p.CanWrite) continue;
                // Only the path is kept, and Mode, Converter and other binding settings are
                // dropped. Bind reads the value once instead of tracking the source as a
                // Silverlight Binding does when the source raises PropertyChanged.
                if (a.Value.StartsWith("{Binding", StringComparison.Ordinal)) ((DependencyObject)o).Bindings[name] = a.Value.Substring(8).Trim(' ', '}').Replace("Path=", "");
                else if (!a.Value.StartsWith("{", StringComparison.Ordinal)) p.SetValue(o, Value(a.Value, p.PropertyType));
            }
            foreach (XElement child in e.Elements())
            {
                string name = child.Name.LocalName;
                int dot = name.IndexOf('.');
                if (dot < 0)
                {
                    ContentPropertyAttribute content = type.GetCustomAttribute<ContentPropertyAttribute>(true);
                    if (content != null) Add(o, type.GetProperty(content.Name), Create(child, root, names));
                    continue;
                }
                PropertyInfo p = type.GetProperty(name.Substring(dot + 1));
                if (p == null) continue;
                foreach (XElement item in child.Elements()) Add(o, p, Create(item, root, names));
            }
        }

        /// <summary>A read-only collection property takes the child as an item; any other property takes it as its value.</summary>
        private static void Add(object o, PropertyInfo p, object child)
        {
            IList list = p.GetValue(o) as IList;
            if (list != null && !p.CanWrite) list.Add(child);
            else p.SetValue(o, child);
        }

        private static object Value(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) || type == typeof(object)) return text;
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type == typeof(Uri)) return new Uri(text, UriKind.RelativeOrAbsolute);
            if (type == typeof(ImageSource)) return new BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute));
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>Sets each bound property from the DataContext's property of that path.</summary>
        internal static void Bind(DependencyObject o, object dataContext)
        {
            if (o == null || dataContext == null) return;
            foreach (KeyValuePair<string, string> binding in o.Bindings)
            {
                PropertyInfo p = o.GetType().GetProperty(binding.Key);
                PropertyInfo source = dataContext.GetType().GetProperty(binding.Value);
                object value = source == null ? null : source.GetValue(dataContext);
                p.SetValue(o, value is string ? Value((string)value, p.PropertyType) : value);
            }
        }
    }
}
