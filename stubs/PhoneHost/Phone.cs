// The phone host: a short example that does the phone's part for the app. It reads the app's
// manifest, creates App on the UI thread, raises Launching, opens the default page, then runs
// typed commands one a line (see README), each on the UI thread, and waits until the app is idle.
using System;
using System.Device.Location;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;

namespace PhoneHost
{
    public class Phone
    {
        private static readonly TimeSpan AgentLimit = TimeSpan.FromSeconds(25);
        private readonly Assembly app;
        private readonly XElement manifest;
        private readonly Dispatcher ui = Deployment.Current.Dispatcher;

        /// <summary>A phone with the app freshly installed: only the app's tile, nothing scheduled.</summary>
        public Phone(string appPath)
        {
            app = Assembly.LoadFrom(appPath);
            using (var stream = app.GetManifestResourceStream("WMAppManifest.xml")) manifest = XElement.Load(stream);
            ShellTile.Reset();
            ScheduledActionService.Reset();
        }

        public static void Main(string[] args)
        {
            var phone = new Phone(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PanoramaApp1.dll"));
            phone.Start();
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length > 0) phone.Run(line.Trim());
            }
        }

        public void Start()
        {
            ui.Invoke(() =>
            {
                Activator.CreateInstance(app.GetTypes().First(t => t.IsSubclassOf(typeof(Application))));
                PhoneApplicationService.Current.RaiseLaunching();
                var page = (string)manifest.Descendants("DefaultTask").First().Attribute("NavigationPage");
                Frame.Root.Navigate(new Uri("/" + page, UriKind.Relative));
            });
            WaitIdle();
        }

        public void Run(string line)
        {
            var words = line.Split(new[] { ' ' }, 3);
            var arg = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "restart":
                    // Closing and Launching run again and a new App is built in this same process,
                    // so static fields keep their values, whereas the phone starts the app afresh
                    // after closing it.
                    ui.Invoke(() => PhoneApplicationService.Current.RaiseClosing());
                    Start();
                    return;
                case "agent":
                    RunAgents();
                    break;
                case "gps":
                    GeoCoordinateWatcher.Fix = GeoCoordinateWatcher.Parse(arg);
                    return;
                default:
                    ui.Invoke(() => OnUiThread(words[0], arg, words.Length > 2 ? words[2] : ""));
                    break;
            }
            WaitIdle();
        }

        private void WaitIdle()
        {
            ui.WaitIdle(TimeSpan.FromMilliseconds(300), TimeSpan.FromSeconds(60));
        }

        private void OnUiThread(string command, string arg, string rest)
        {
            var page = Frame.Root.Content as FrameworkElement;
            switch (command)
            {
                case "show": Screen.Print(Console.Out, page, 0); return;
                case "go": Frame.Root.Navigate(new Uri(arg, UriKind.Relative)); return;
                case "back":
                    if (Frame.Root.CanGoBack) Frame.Root.GoBack();
                    else Console.WriteLine("back: no earlier page, the phone would close the app");
                    return;
                case "tiles":
                    foreach (var tile in ShellTile.ActiveTiles)
                        Console.WriteLine("Tile " + tile.NavigationUri + ": " + tile.Data.Title + " | " + tile.Data.BackgroundImage + " | " + tile.Data.BackTitle + " | " + tile.Data.BackContent);
                    return;
                case "tasks":
                    foreach (var action in ScheduledActionService.All)
                        Console.WriteLine(action.GetType().Name + " " + action.Name + ": " + ((ScheduledTask)action).Description + " | expires " + action.ExpirationTime.ToString("yyyy-MM-dd HH:mm"));
                    return;
            }
            object element;
            if (page == null || page.Names == null || !page.Names.TryGetValue(arg, out element))
            {
                Console.WriteLine(command + ": no element named '" + arg + "' on this page");
                return;
            }
            switch (command)
            {
                case "tap":
                    if (element is Control && !((Control)element).IsEnabled) Console.WriteLine("tap: " + arg + " is disabled");
                    else if (element is ButtonBase) ((ButtonBase)element).RaiseClick();
                    else if (element is ApplicationBarIconButton) ((ApplicationBarIconButton)element).RaiseClick();
                    else ((UIElement)element).RaiseTap();
                    break;
                case "type": ((TextBox)element).Text = rest; break;
                case "pick": ((ListPicker)element).SelectedIndex = int.Parse(rest); break;
                case "date": ((DatePicker)element).Value = DateTime.ParseExact(rest, "yyyy-MM-dd", null); break;
                default: Console.WriteLine("unknown command: " + command); break;
            }
        }

        /// <summary>Runs the manifest's background agent for each due task on a thread of its own, as the phone does.</summary>
        private void RunAgents()
        {
            var declared = manifest.Descendants("BackgroundServiceAgent").First();
            var type = Assembly.Load((string)declared.Attribute("Source")).GetType((string)declared.Attribute("Type"), true);
            foreach (var task in ScheduledActionService.All.OfType<ScheduledTask>().Where(t => t.ExpirationTime > DateTime.Now))
            {
                ScheduledTaskAgent agent = null;
                // The agent runs on a thread of this process and shares the app's static state,
                // while the phone runs background agents in a process of their own. It also runs
                // only when the agent command is typed, not on the phone's schedule.
                var thread = new Thread(() =>
                {
                    agent = (ScheduledTaskAgent)Activator.CreateInstance(type);
                    agent.Invoke(task);
                });
                thread.Start();
                thread.Join();
                var completed = agent.Completed.Wait(AgentLimit);
                Console.WriteLine("agent " + type.FullName + " for " + task.Name + (completed ? ": completed" : ": stopped, no NotifyComplete within " + AgentLimit.TotalSeconds + " s"));
            }
        }
    }
}
