// Stand-in for the phone's own services (Microsoft.Phone.Shell, .Scheduler, .Tasks, .Info):
// the app's lifetime events, the Start screen tiles, scheduled actions and background agents,
// and the launchers, which print what the phone would open. Behaviour follows the phone's
// documentation: ActiveTiles starts with the app's own tile; adding an action under a name
// already scheduled, or removing a missing one, throws.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Microsoft.Phone.Shell
{
    public class LaunchingEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }

    public enum IdleDetectionMode { Enabled, Disabled }

    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }
        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ClosingEventArgs> Closing;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        internal void RaiseLaunching() { if (Launching != null) Launching(this, new LaunchingEventArgs()); }
        internal void RaiseClosing() { if (Closing != null) Closing(this, new ClosingEventArgs()); }
    }

    public interface IApplicationBar
    {
        IList Buttons { get; }
    }

    public class ApplicationBar : IApplicationBar
    {
        private readonly IList buttons = new List<object>();
        public IList Buttons { get { return buttons; } }
        public bool IsVisible { get; set; }
        public bool IsMenuEnabled { get; set; }
    }

    public class ApplicationBarIconButton
    {
        public Uri IconUri { get; set; }
        public string Text { get; set; }
        public event EventHandler Click;
        internal void RaiseClick() { if (Click != null) Click(this, EventArgs.Empty); }
    }

    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public Uri BackgroundImage { get; set; }
        public int? Count { get; set; }
        public string BackTitle { get; set; }
        public string BackContent { get; set; }
    }

    /// <summary>A tile on the Start screen. Update changes only the fields that are set.</summary>
    public sealed class ShellTile
    {
        private static readonly List<ShellTile> tiles = new List<ShellTile>();
        internal readonly StandardTileData Data = new StandardTileData();

        static ShellTile() { Reset(); }

        private ShellTile(Uri navigationUri) { NavigationUri = navigationUri; }

        public Uri NavigationUri { get; private set; }

        public static IEnumerable<ShellTile> ActiveTiles
        {
            get { lock (tiles) return tiles.ToArray(); }
        }

        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            lock (tiles)
            {
                if (tiles.Any(t => t.NavigationUri.ToString() == navigationUri.ToString()))
                    throw new InvalidOperationException("Tiles can only be created once for a given navigation URI.");
                var tile = new ShellTile(navigationUri);
                tile.Update(initialData);
                tiles.Add(tile);
            }
        }

        public void Update(ShellTileData data)
        {
            lock (tiles)
            {
                Data.Title = data.Title ?? Data.Title;
                var standard = data as StandardTileData;
                if (standard == null) return;
                Data.BackgroundImage = standard.BackgroundImage ?? Data.BackgroundImage;
                Data.Count = standard.Count;
                Data.BackTitle = standard.BackTitle ?? Data.BackTitle;
                Data.BackContent = standard.BackContent ?? Data.BackContent;
            }
        }

        public void Delete()
        {
            lock (tiles)
            {
                if (tiles.IndexOf(this) == 0) throw new InvalidOperationException("The application tile cannot be deleted.");
                tiles.Remove(this);
            }
        }

        /// <summary>A phone fresh from installing the app: only the app's own tile.</summary>
        internal static void Reset()
        {
            lock (tiles)
            {
                tiles.Clear();
                tiles.Add(new ShellTile(new Uri("/", UriKind.Relative)));
            }
        }
    }
}

namespace Microsoft.Phone.Scheduler
{
    public abstract class ScheduledAction
    {
        protected ScheduledAction(string name) { Name = name; ExpirationTime = DateTime.Now.AddDays(14); }
        public string Name { get; private set; }
        public DateTime ExpirationTime { get; set; }
    }

    public abstract class ScheduledTask : ScheduledAction
    {
        protected ScheduledTask(string name) : base(name) { }
        public string Description { get; set; }
    }

    public sealed class PeriodicTask : ScheduledTask
    {
        public PeriodicTask(string name) : base(name) { }
    }

    public static class ScheduledActionService
    {
        private static readonly List<ScheduledAction> actions = new List<ScheduledAction>();

        public static void Add(ScheduledAction action)
        {
            lock (actions)
            {
                if (Find(action.Name) != null) throw new InvalidOperationException("BNS Error: The action is already added.");
                actions.Add(action);
            }
        }

        public static ScheduledAction Find(string name)
        {
            lock (actions) return actions.FirstOrDefault(a => a.Name == name);
        }

        public static void Remove(string name)
        {
            lock (actions)
            {
                var action = Find(name);
                if (action == null) throw new InvalidOperationException("BNS Error: The action does not exist.");
                actions.Remove(action);
            }
        }

        internal static List<ScheduledAction> All
        {
            get { lock (actions) return actions.ToList(); }
        }

        internal static void Reset()
        {
            lock (actions) actions.Clear();
        }
    }

    public abstract class BackgroundAgent
    {
        internal readonly ManualResetEventSlim Completed = new ManualResetEventSlim();
        protected void NotifyComplete() { Completed.Set(); }
    }

    public abstract class ScheduledTaskAgent : BackgroundAgent
    {
        protected abstract void OnInvoke(ScheduledTask task);
        internal void Invoke(ScheduledTask task) { OnInvoke(task); }
    }
}

namespace Microsoft.Phone.Tasks
{
    public sealed class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        /// <summary>
        /// Show only prints the recipient and subject and leaves Body out, whereas the phone opens
        /// its email editor with all three fields filled in.
        /// </summary>
        public void Show() { Console.WriteLine("EmailComposeTask: to " + To + ", subject " + Subject); }
    }

    public sealed class WebBrowserTask
    {
        public string URL { get; set; }
        /// <summary>
        /// Show prints the address instead of opening it in the phone's web browser.
        /// </summary>
        public void Show() { Console.WriteLine("WebBrowserTask: opens " + URL); }
    }

    public sealed class MarketplaceSearchTask
    {
        public string SearchTerms { get; set; }
        /// <summary>
        /// Show prints the search terms instead of opening the phone's Marketplace search.
        /// </summary>
        public void Show() { Console.WriteLine("MarketplaceSearchTask: searches for " + SearchTerms); }
    }
}

namespace Microsoft.Phone.Info
{
    /// <summary>
    /// Has no members here, unlike the phone's DeviceStatus, which reports the device's memory use,
    /// manufacturer and similar details.
    /// </summary>
    public static class DeviceStatus { }
}
