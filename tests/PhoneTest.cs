/*
 * Starts the weather server once for the whole run and gives each test a fresh working folder plus
 * a Phone host for the app's assembly. It captures everything the phone prints, so Start and Do
 * return only the text their own commands produced. Web requests reach the server only because the
 * default proxy points at it. Page, Call and Downloaded let tests reach private handlers on the
 * dispatcher. Parallel runs are disabled because the current directory, console output and default
 * proxy are all process-wide.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows;
using PhoneHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PanoramaApp1.Tests
{
    /// <summary>
    /// Each test is a phone with the app freshly installed in a folder of its own (isolated
    /// storage included), driven through the phone host's commands, with the weather stand-in
    /// reached through the proxy setting.
    /// </summary>
    public abstract class PhoneTest
    {
        protected const string Praha = "50.08,14.42";
        protected const string Oslo = "59.91,10.75";
        protected const int WeatherPort = 18089;
        protected readonly Phone Phone = new Phone(typeof(App).Assembly.Location);
        private readonly StringWriter output = new StringWriter();

        static PhoneTest()
        {
            // Runs once for all derived classes. The background thread does not keep the process
            // alive, and the half-second sleep gives the server time to start listening.
            new Thread(() => global::WeatherServer.Program.Main(new[] { WeatherPort.ToString() })) { IsBackground = true }.Start();
            Thread.Sleep(500);
        }

        protected PhoneTest()
        {
            // Every test gets a new GUID-named folder as its current directory, so files one test
            // writes are absent in the next.
            var folder = Path.Combine(Path.GetTempPath(), "phone-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
            // Console output is rebound to this test's own writer, wrapped so writes from other
            // threads are serialized.
            Console.SetOut(TextWriter.Synchronized(output));
            WeatherServer(true);
        }

        protected static void WeatherServer(bool up)
        {
            // Nothing listens on port 1, so with up set to false every proxied request fails.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + (up ? WeatherPort : 1));
        }

        protected string Start(string gps = Praha)
        {
            Phone.Run("gps " + gps);
            // Records the captured length before starting, so only the startup output is returned.
            var from = output.ToString().Length;
            Phone.Start();
            return output.ToString().Substring(from);
        }

        /// <summary>Runs the commands and returns what the phone printed meanwhile.</summary>
        protected string Do(params string[] commands)
        {
            var from = output.ToString().Length;
            foreach (var command in commands) Phone.Run(command);
            return output.ToString().Substring(from);
        }

        protected static object Page
        {
            get { return ((App)Application.Current).RootFrame.Content; }
        }

        protected static object Call(object target, string method, params object[] args)
        {
            object result = null;
            // Looks up private instance methods only, and runs the call on the dispatcher so page
            // code runs on its UI thread.
            Deployment.Current.Dispatcher.Invoke(() => result = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args));
            return result;
        }

        /// <summary>A finished download as WebClient reports it.</summary>
        protected static DownloadStringCompletedEventArgs Downloaded(string result)
        {
            // The event-args constructor is non-public, hence the reflection. The arguments are
            // the result, no error, not cancelled, and no user state.
            return (DownloadStringCompletedEventArgs)Activator.CreateInstance(typeof(DownloadStringCompletedEventArgs),
                BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { result, null, false, null }, null);
        }
    }
}
