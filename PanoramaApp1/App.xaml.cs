/*
 * Sets up the application shell and its shared data before any page appears. The constructor hooks
 * unhandled exceptions, loads the XAML and builds the phone frame. Under a debugger it also shows
 * the frame-rate counter and keeps the screen from idling. It then makes sure the local database
 * exists in isolated storage, and only after that creates the static view model and loads its
 * collections. The frame becomes the root visual on its first navigation.
 */
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Threading;
using PanoramaApp1.Model;
using PanoramaApp1.ViewModel;

namespace PanoramaApp1
{
    public partial class App : Application
    {
        public PhoneApplicationFrame RootFrame { get; private set; }
        private static ToDoViewModel viewModel;
        /// <summary>
        /// Assigned once in the constructor; pages can read it but not replace it.
        /// </summary>
        public static ToDoViewModel ViewModel
        {
            get { return viewModel; }
        }
        public App()
        {
            UnhandledException += Application_UnhandledException;
            InitializeComponent();
            InitializePhoneApplication();
            if (Debugger.IsAttached)
            {
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
            // The isostore: prefix places the database file in the app's isolated storage; the
            // same string goes to the view model, so both refer to one file.
            string DBConnectionString = "Data Source=isostore:/ToDo.sdf";
            using (ToDoDataContext db = new ToDoDataContext(DBConnectionString))
            {
                // On first launch the file is missing and is created here, before the view model
                // below is built.
                if (db.DatabaseExists() == false)
                {
                    db.CreateDatabase();
                }
            }
            viewModel = new ToDoViewModel(DBConnectionString);
            viewModel.LoadCollectionsFromDatabase();
        }
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
        }
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }
        private bool phoneApplicationInitialized = false;
        private void InitializePhoneApplication()
        {
            // Stops a second frame from being built if this is called again.
            if (phoneApplicationInitialized)
                return;
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;
            phoneApplicationInitialized = true;
        }
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Runs only on the first Navigated event, because the handler detaches itself
            // afterward.
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
    }
}
