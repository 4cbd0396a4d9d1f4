// Stand-in for Silverlight's System.Windows.Controls and System.Windows.Navigation on the
// phone, and for the phone's own controls (Microsoft.Phone.Controls, the toolkit's pickers):
// element trees that hold their state, raise their events and navigate. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        private bool isEnabled = true;
        public bool IsEnabled { get { return isEnabled; } set { isEnabled = value; } }
    }

    public class ContentControl : Control
    {
        private object content;
        public object Content { get { return content; } set { content = value; Adopt(value); } }
        internal override IEnumerable<object> LogicalChildren { get { return new[] { content }; } }
        internal override string Shown { get { return content is FrameworkElement ? null : content as string; } }
        internal override void AddChild(object child) { Content = child; }
    }

    public class UserControl : Control
    {
        private UIElement content;
        public UIElement Content { get { return content; } set { content = value; Adopt(value); } }
        internal override IEnumerable<object> LogicalChildren { get { return new object[] { content }; } }
        internal override void AddChild(object child) { Content = (UIElement)child; }
    }

    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;
        internal void RaiseClick() { if (Click != null) Click(this, new RoutedEventArgs()); }
    }

    public class Button : ButtonBase { }

    public class HyperlinkButton : ButtonBase { }

    public class TextBlock : FrameworkElement
    {
        private string text = "";
        public string Text { get { return text; } set { text = value ?? ""; } }
        internal override string Shown { get { return text; } }
    }

    public class TextBox : Control
    {
        private string text = "";
        /// <summary>
        /// Setting Text raises no TextChanged, unlike Silverlight's TextBox.
        /// </summary>
        public string Text { get { return text; } set { text = value ?? ""; } }
        internal override string Shown { get { return text; } }
    }

    public class Image : FrameworkElement
    {
        public object Source { get; set; }
        internal override string Shown { get { return Source == null ? null : Source.ToString(); } }
    }

    public class Panel : FrameworkElement
    {
        private readonly List<UIElement> children = new List<UIElement>();
        internal override IEnumerable<object> LogicalChildren { get { return children; } }
        internal override void AddChild(object child) { children.Add((UIElement)child); Adopt(child); }
    }

    public class Grid : Panel { }

    public class StackPanel : Panel { }

    public class ItemsControl : Control
    {
        private readonly List<object> items = new List<object>();
        private IEnumerable itemsSource;
        /// <summary>
        /// ItemsSource may be set after items were added directly, and then replaces them in
        /// ShownItems. Silverlight throws in that case.
        /// </summary>
        public IEnumerable ItemsSource { get { return itemsSource; } set { itemsSource = value; } }
        public DataTemplate ItemTemplate { get; set; }
        internal override IEnumerable<object> LogicalChildren { get { return items; } }
        internal override void AddChild(object child) { items.Add(child); Adopt(child); }
        internal List<object> ShownItems { get { return (itemsSource ?? items).Cast<object>().ToList(); } }

        /// <summary>One row as the phone would draw it: the template built over the item, or the item's text.</summary>
        internal FrameworkElement Row(object item)
        {
            if (ItemTemplate == null) return new TextBlock { Text = Convert.ToString(item) };
            var row = (FrameworkElement)XamlLoader.Build(ItemTemplate.Content, null, null);
            row.DataContext = item;
            return row;
        }
    }

    public class ListBox : ItemsControl { }

    public class Page : UserControl
    {
        internal Frame Frame;
        internal NavigationContext Context;
        public NavigationService NavigationService { get { return Frame == null ? null : Frame.Service; } }
        public NavigationContext NavigationContext { get { return Context; } }
        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }
        internal void NavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }
        internal void NavigatedFrom(NavigationEventArgs e) { OnNavigatedFrom(e); }
    }

    /// <summary>
    /// Opens pages by the URI of their XAML in the app's assembly, on the UI thread after the
    /// caller returns, and keeps the back stack. The last frame created is the one the phone drives.
    /// </summary>
    public class Frame : ContentControl
    {
        internal static Frame Root;
        internal readonly NavigationService Service;
        private readonly Stack<KeyValuePair<Uri, Page>> backStack = new Stack<KeyValuePair<Uri, Page>>();
        private Uri source;

        public Frame()
        {
            Service = new NavigationService(this);
            Root = this;
        }

        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;
        public bool CanGoBack { get { return backStack.Count > 0; } }

        public bool Navigate(Uri source)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() => Open(source));
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack) throw new InvalidOperationException("There is no page to go back to.");
            var entry = backStack.Pop();
            Deployment.Current.Dispatcher.BeginInvoke(() => Show(entry.Value, entry.Key));
        }

        private void Open(Uri uri)
        {
            Page page;
            try
            {
                var type = XamlLoader.ClassOf(Application.Current.GetType().Assembly, uri.OriginalString.Split('?')[0]);
                page = (Page)Activator.CreateInstance(type);
            }
            catch (Exception ex)
            {
                if (ex is TargetInvocationException) ex = ex.InnerException;
                var failed = new NavigationFailedEventArgs(uri, ex);
                if (NavigationFailed != null) NavigationFailed(this, failed);
                if (failed.Handled) return;
                throw new InvalidOperationException("Navigation to " + uri + " failed: " + ex.Message, ex);
            }
            if (Content is Page) backStack.Push(new KeyValuePair<Uri, Page>(source, (Page)Content));
            Show(page, uri);
        }

        private void Show(Page page, Uri uri)
        {
            var args = new NavigationEventArgs(uri, page);
            var old = Content as Page;
            if (old != null) old.NavigatedFrom(args);
            page.Frame = this;
            page.Context = new NavigationContext(uri);
            source = uri;
            Content = page;
            if (Navigated != null) Navigated(this, args);
            page.NavigatedTo(args);
        }
    }
}

namespace System.Windows.Navigation
{
    public class NavigationService
    {
        private readonly Frame frame;
        internal NavigationService(Frame frame) { this.frame = frame; }
        public bool CanGoBack { get { return frame.CanGoBack; } }
        public bool Navigate(Uri source) { return frame.Navigate(source); }
        public void GoBack() { frame.GoBack(); }
    }

    public sealed class NavigationContext
    {
        private readonly IDictionary<string, string> queryString = new Dictionary<string, string>();

        internal NavigationContext(Uri uri)
        {
            var parts = uri.OriginalString.Split(new[] { '?' }, 2);
            if (parts.Length < 2) return;
            foreach (var pair in parts[1].Split('&'))
            {
                var kv = pair.Split(new[] { '=' }, 2);
                queryString[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
            }
        }

        public IDictionary<string, string> QueryString { get { return queryString; } }
    }

    public class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(Uri uri, object content) { Uri = uri; Content = content; }
        public Uri Uri { get; private set; }
        public object Content { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        internal NavigationFailedEventArgs(Uri uri, Exception ex) { Uri = uri; Exception = ex; }
        public Uri Uri { get; private set; }
        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : Frame { }

    public class PhoneApplicationPage : Page
    {
        public IApplicationBar ApplicationBar { get; set; }
    }

    public class Panorama : ItemsControl
    {
        public object Title { get; set; }
        internal override string Shown { get { return Convert.ToString(Title); } }
    }

    public class PanoramaItem : ContentControl
    {
        public object Header { get; set; }
        internal override string Shown { get { return Convert.ToString(Header); } }
    }

    /// <summary>The toolkit's picker: a selection always stands on the first item until another is picked.</summary>
    public class ListPicker : ItemsControl
    {
        private int selectedIndex;
        /// <summary>
        /// Any index is kept and no SelectionChanged is raised. The toolkit's picker raises
        /// SelectionChanged and throws for an index or item outside its items, while here
        /// SelectedItem simply reads null for one.
        /// </summary>
        public int SelectedIndex { get { return selectedIndex; } set { selectedIndex = value; } }

        public object SelectedItem
        {
            get { var items = ShownItems; return selectedIndex >= 0 && selectedIndex < items.Count ? items[selectedIndex] : null; }
            set { selectedIndex = ShownItems.IndexOf(value); }
        }
    }

    public class DatePicker : Control
    {
        private DateTime? value = DateTime.Now;
        /// <summary>
        /// Setting Value raises no ValueChanged, unlike the toolkit's DatePicker.
        /// </summary>
        public DateTime? Value { get { return value; } set { this.value = value; } }
        internal override string Shown { get { return value.HasValue ? value.Value.ToString("yyyy-MM-dd") : ""; } }
    }
}
