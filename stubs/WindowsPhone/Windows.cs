// Stand-in for the Silverlight for Windows Phone 7.1 platform (System.Windows and its
// Controls, Navigation, Input and Threading namespaces): only the members this project calls,
// plus what the phone host needs to drive it. Nothing is rendered.
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace System.Windows
{
    public class DependencyObject
    {
    }

    public class UIElement : DependencyObject
    {
        public event EventHandler<GestureEventArgs> Tap;
        internal void RaiseTap() { if (Tap != null) Tap(this, new GestureEventArgs()); }
    }

    public class FrameworkElement : UIElement
    {
        private object dataContext;
        private bool hasDataContext;
        internal readonly List<Binding> Bindings = new List<Binding>();
        internal Dictionary<string, object> Names;

        public string Name { get; set; }
        internal FrameworkElement Parent { get; private set; }

        /// <summary>Inherited from the parent unless set here; setting it updates the bindings below.</summary>
        public object DataContext
        {
            get { return hasDataContext ? dataContext : Parent == null ? null : Parent.DataContext; }
            set { dataContext = value; hasDataContext = true; UpdateBindings(); }
        }

        internal virtual IEnumerable<object> LogicalChildren { get { return Enumerable.Empty<object>(); } }
        internal virtual string Shown { get { return null; } }
        internal virtual void AddChild(object child) { throw new InvalidOperationException(GetType().Name + " takes no content"); }

        protected void Adopt(object child)
        {
            var element = child as FrameworkElement;
            if (element == null) return;
            element.Parent = this;
            element.UpdateBindings();
        }

        internal void UpdateBindings()
        {
            foreach (var binding in Bindings) binding.Update();
            foreach (var child in LogicalChildren.OfType<FrameworkElement>()) child.UpdateBindings();
        }
    }

    /// <summary>A {Binding Path[, StringFormat=...]} on one property, kept in step with PropertyChanged.</summary>
    internal class Binding
    {
        private readonly FrameworkElement target;
        private readonly Reflection.PropertyInfo property;
        private readonly string path, format;
        private INotifyPropertyChanged source;

        internal Binding(FrameworkElement target, Reflection.PropertyInfo property, string path, string format)
        {
            this.target = target; this.property = property; this.path = path; this.format = format;
        }

        internal void Update()
        {
            var context = target.DataContext;
            if (source != context)
            {
                if (source != null) source.PropertyChanged -= Changed;
                source = context as INotifyPropertyChanged;
                if (source != null) source.PropertyChanged += Changed;
            }
            if (context == null) return;
            object value = context;
            if (path != "")
            {
                // Only a single property name works as the path: a dotted path such as A.B finds
                // no property and leaves the target unchanged, whereas Silverlight follows each
                // step of the path.
                var p = context.GetType().GetProperty(path);
                if (p == null) return;
                value = p.GetValue(context, null);
            }
            if (format != null) value = string.Format(format, value);
            property.SetValue(target, property.PropertyType == typeof(string) && value != null ? value.ToString() : value, null);
        }

        private void Changed(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == path || string.IsNullOrEmpty(e.PropertyName)) Update();
        }
    }

    public class DataTemplate
    {
        internal Xml.Linq.XElement Content;
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled) { ExceptionObject = ex; Handled = handled; }
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public class SilverlightHost
    {
        private readonly Settings settings = new Settings();
        public Settings Settings { get { return settings; } }
    }

    public class Application
    {
        private readonly SilverlightHost host = new SilverlightHost();
        private readonly IList lifetimeObjects = new List<object>();

        public Application()
        {
            Current = this;
            IO.IsolatedStorage.IsolatedStorageSettings.Reload();
        }

        public static Application Current { get; private set; }
        public UIElement RootVisual { get; set; }
        public SilverlightHost Host { get { return host; } }
        public IList ApplicationLifetimeObjects { get { return lifetimeObjects; } }
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        /// <summary>An exception on the UI thread: the app's handler sees it first, the phone reports what stays unhandled.</summary>
        internal static void RaiseUnhandled(Exception ex)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(ex, false);
            var app = Current;
            if (app != null && app.UnhandledException != null) app.UnhandledException(app, args);
            // An exception that no handler marks as handled is only printed, and the dispatcher
            // loop goes on with the next queued work, whereas on the phone an unhandled exception
            // ends the app.
            if (!args.Handled) Console.WriteLine("Unhandled exception: " + ex.GetType().FullName + ": " + ex.Message);
        }
    }

    public class Deployment
    {
        private static readonly Deployment current = new Deployment();
        private readonly Dispatcher dispatcher = new Dispatcher();
        public static Deployment Current { get { return current; } }
        public Dispatcher Dispatcher { get { return dispatcher; } }
    }

    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { None, OK, Cancel }

    public static class MessageBox
    {
        /// <summary>
        /// Both overloads print the text and return OK at once without waiting, whereas the phone
        /// shows a dialog, blocks until it is dismissed and can return Cancel for an OKCancel box.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText)
        {
            Console.WriteLine("MessageBox: " + messageBoxText);
            return MessageBoxResult.OK;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine("MessageBox [" + caption + "]: " + messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}

namespace System.Windows.Ink
{
    public class Stroke { }
}

namespace System.Windows.Media.Animation
{
    public class Storyboard { }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs { }
}

namespace System.Windows.Threading
{
    /// <summary>The single UI thread: runs queued work in order, with its own SynchronizationContext.</summary>
    public class Dispatcher
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread thread;
        private int busy;
        internal int Operations;

        internal Dispatcher()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        private void Run()
        {
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception ex) { Application.RaiseUnhandled(ex is Reflection.TargetInvocationException ? ex.InnerException : ex); }
                finally { Interlocked.Decrement(ref busy); }
            }
        }

        public bool CheckAccess() { return Thread.CurrentThread == thread; }

        /// <summary>
        /// Returns nothing here, unlike Silverlight's Dispatcher.BeginInvoke, which returns a
        /// DispatcherOperation for the queued call.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            Interlocked.Increment(ref busy);
            queue.Add(a);
        }

        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        internal void Invoke(Action a)
        {
            if (CheckAccess()) { a(); return; }
            using (var done = new ManualResetEventSlim())
            {
                BeginInvoke(() => { try { a(); } finally { done.Set(); } });
                done.Wait();
            }
        }

        /// <summary>Waits until no work is queued and no async operation (web request, worker) is pending for a quiet spell.</summary>
        internal void WaitIdle(TimeSpan quiet, TimeSpan limit)
        {
            var watch = Diagnostics.Stopwatch.StartNew();
            var idleSince = TimeSpan.Zero;
            while (watch.Elapsed < limit)
            {
                if (Volatile.Read(ref busy) > 0 || Volatile.Read(ref Operations) > 0) idleSince = watch.Elapsed;
                else if (watch.Elapsed - idleSince >= quiet) return;
                Thread.Sleep(20);
            }
        }
    }

    public class DispatcherSynchronizationContext : SynchronizationContext
    {
        private readonly Dispatcher dispatcher;
        public DispatcherSynchronizationContext(Dispatcher dispatcher) { this.dispatcher = dispatcher; }
        public override void Post(SendOrPostCallback d, object state) { dispatcher.BeginInvoke(() => d(state)); }
        public override void Send(SendOrPostCallback d, object state) { dispatcher.Invoke(() => d(state)); }
        public override void OperationStarted() { Interlocked.Increment(ref dispatcher.Operations); }
        public override void OperationCompleted() { Interlocked.Decrement(ref dispatcher.Operations); }
        public override SynchronizationContext CreateCopy() { return this; }
    }
}
