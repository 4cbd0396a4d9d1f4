// Part of the stand-in for the phone platform: what the phone does with the XAML that the
// markup compiler embeds. It builds the elements, fills the page's named fields, hooks event
// attributes to the page's handlers, sets plain properties, keeps {Binding} ones, ignores theme
// {StaticResource} values and properties the stand-in lacks; Screen prints what is shown.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace System.Windows
{
    internal static class XamlLoader
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const string X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static XElement Read(Assembly assembly, string path)
        {
            var stream = assembly.GetManifestResourceStream(path.TrimStart('/'));
            if (stream == null) throw new InvalidOperationException("No XAML was found at the location '" + path + "'.");
            using (stream) return XElement.Load(stream);
        }

        /// <summary>The class that a XAML file of the assembly declares with x:Class.</summary>
        internal static Type ClassOf(Assembly assembly, string path)
        {
            return assembly.GetType((string)Read(assembly, path).Attribute(XName.Get("Class", X)), true);
        }

        internal static void Load(object component, Uri resourceLocator)
        {
            var path = resourceLocator.OriginalString;
            path = path.Substring(path.IndexOf(";component/", StringComparison.Ordinal) + ";component".Length);
            var names = new Dictionary<string, object>();
            Fill(component, Read(component.GetType().Assembly, path), component, names);
            var element = component as FrameworkElement;
            if (element != null) element.Names = names;
            foreach (var pair in names)
            {
                var field = component.GetType().GetField(pair.Key, Members);
                if (field != null) field.SetValue(component, pair.Value);
            }
        }

        internal static object Build(XElement e, object root, Dictionary<string, object> names)
        {
            var type = TypeOf(e.Name);
            if (type == typeof(DataTemplate)) return new DataTemplate { Content = e.Elements().First() };
            var obj = Activator.CreateInstance(type);
            Fill(obj, e, root, names);
            return obj;
        }

        private static Type TypeOf(XName name)
        {
            var ns = name.NamespaceName;
            var prefixes = ns == Presentation
                ? new[] { "System.Windows.Controls.", "System.Windows." }
                : new[] { ns.Substring("clr-namespace:".Length).Split(';')[0] + "." };
            foreach (var prefix in prefixes)
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    var type = assembly.GetType(prefix + name.LocalName);
                    if (type != null) return type;
                }
            throw new InvalidOperationException("The type " + name + " is not known.");
        }

        private static void Fill(object obj, XElement e, object root, Dictionary<string, object> names)
        {
            var type = obj.GetType();
            foreach (var a in e.Attributes())
            {
                var local = a.Name.LocalName;
                if (a.Name.NamespaceName == X && local == "Name" && names != null)
                {
                    names[a.Value] = obj;
                    if (obj is FrameworkElement) ((FrameworkElement)obj).Name = a.Value;
                }
                // Attached properties such as Grid.Row, and other namespaced attributes, are
                // skipped and so have no effect here, unlike Silverlight, which applies them.
                if (a.IsNamespaceDeclaration || a.Name.NamespaceName != "" || local.Contains(".")) continue;
                var ev = type.GetEvent(local);
                if (ev != null)
                {
                    if (root != null) ev.AddEventHandler(obj, Delegate.CreateDelegate(ev.EventHandlerType, root, root.GetType().GetMethod(a.Value, Members)));
                    continue;
                }
                var property = type.GetProperty(local);
                // An attribute that names no writable property is ignored here, whereas
                // Silverlight's parser rejects it with a XamlParseException.
                if (property == null || !property.CanWrite) continue;
                // Markup extensions other than Binding, such as StaticResource, leave the property
                // at its default, whereas Silverlight resolves them from the resources.
                if (a.Value.StartsWith("{Binding"))
                    ((FrameworkElement)obj).Bindings.Add(ParseBinding((FrameworkElement)obj, property, a.Value));
                else if (!a.Value.StartsWith("{"))
                    property.SetValue(obj, ConvertValue(a.Value, property.PropertyType), null);
            }
            foreach (var c in e.Elements())
            {
                var local = c.Name.LocalName;
                if (local.Contains("."))
                {
                    var property = type.GetProperty(local.Substring(local.IndexOf('.') + 1));
                    if (property == null) continue;
                    foreach (var v in c.Elements())
                    {
                        var value = Build(v, root, names);
                        if (typeof(IList).IsAssignableFrom(property.PropertyType)) ((IList)property.GetValue(obj, null)).Add(value);
                        else property.SetValue(obj, value, null);
                    }
                    continue;
                }
                var child = Build(c, root, names);
                if (obj is IApplicationBar) ((IApplicationBar)obj).Buttons.Add(child);
                else ((FrameworkElement)obj).AddChild(child);
            }
        }

        private static object ConvertValue(string text, Type type)
        {
            if (type == typeof(string) || type == typeof(object)) return text;
            if (type == typeof(Uri)) return new Uri(text, UriKind.RelativeOrAbsolute);
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
        }

        private static Binding ParseBinding(FrameworkElement target, PropertyInfo property, string text)
        {
            var body = text.Substring("{Binding".Length, text.Length - "{Binding}".Length).Trim();
            string path = body, format = null;
            var comma = body.IndexOf(',');
            if (comma >= 0)
            {
                path = body.Substring(0, comma).Trim();
                var rest = body.Substring(comma + 1).Trim();
                // Only a StringFormat straight after the path is kept, and Mode, Converter and
                // other settings are dropped, so no binding writes back to its source, unlike a
                // Silverlight TwoWay binding.
                if (rest.StartsWith("StringFormat=")) format = rest.Substring("StringFormat=".Length).Trim('\'');
            }
            if (path.StartsWith("Path=")) path = path.Substring("Path=".Length);
            return new Binding(target, property, path, format);
        }
    }

    /// <summary>Prints a page as text: each element's type, name and text, list rows through their templates.</summary>
    internal static class Screen
    {
        internal static void Print(TextWriter w, object obj, int depth)
        {
            var element = obj as FrameworkElement;
            if (element == null) return;
            var indent = new string(' ', depth * 2);
            var line = indent + element.GetType().Name + (string.IsNullOrEmpty(element.Name) ? "" : " " + element.Name);
            if (!string.IsNullOrEmpty(element.Shown)) line += ": " + element.Shown;
            if (element is Control && !((Control)element).IsEnabled) line += " (disabled)";
            w.WriteLine(line);
            var items = element as ItemsControl;
            if (items != null && items.ItemsSource != null)
            {
                var list = items.ShownItems;
                var picker = element as ListPicker;
                for (int i = 0; i < list.Count; i++)
                    w.WriteLine(indent + "  " + (picker != null && picker.SelectedIndex == i ? "* " : "- ") + RowText(items.Row(list[i])));
            }
            foreach (var child in element.LogicalChildren) Print(w, child, depth + 1);
            var page = element as PhoneApplicationPage;
            if (page == null || page.ApplicationBar == null) return;
            foreach (var button in page.ApplicationBar.Buttons.OfType<ApplicationBarIconButton>())
                w.WriteLine(indent + "  ApplicationBarIconButton " + page.Names.FirstOrDefault(n => n.Value == button).Key + ": " + button.Text);
        }

        private static string RowText(FrameworkElement row)
        {
            var texts = new List<string>();
            Collect(row, texts);
            return string.Join(" | ", texts);
        }

        private static void Collect(object obj, List<string> texts)
        {
            var element = obj as FrameworkElement;
            if (element == null) return;
            if (!string.IsNullOrEmpty(element.Shown)) texts.Add(element.Shown);
            foreach (var child in element.LogicalChildren) Collect(child, texts);
        }
    }
}
