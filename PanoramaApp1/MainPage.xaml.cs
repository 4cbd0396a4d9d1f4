/*
 * Shows current weather and a multi-day forecast for the phone's location, and maintains a live
 * tile built from them. On each navigation the page reads the unit setting, starts a location
 * watcher and renews the background task if one is registered. When the watcher first reports
 * Ready, the coordinates go to a weather feed and a reverse-geocoding service. Their replies fill
 * ListOfData, the panorama header and the currentWeather fields. createSecondaryTile reads those
 * fields, so the tile carries weather data only after the feed reply has been parsed. Buttons
 * toggle the task and tile, the temperature unit and the watcher.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Xml.Linq;
using System.Linq;
using System.ComponentModel;
using Microsoft.Phone.Shell;
using System.Collections.Generic;
using System.Windows.Navigation;
using System.IO;
using System.IO.IsolatedStorage;
using System.Device.Location;
using Microsoft.Phone.Info;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Scheduler;
using System.Windows.Threading;

namespace PanoramaApp1
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Set as the list box source in the constructor; cleared and refilled on each weather
        /// reply.
        /// </summary>
        DataList ListOfData = new DataList();
        /// <summary>
        /// Holds the celsiusNeboFahrenheit key, whose value "C" or "F" is appended to feed element
        /// names and to temperature labels.
        /// </summary>
        IsolatedStorageSettings appSettings = IsolatedStorageSettings.ApplicationSettings;
        private GeoCoordinateWatcher watcher;
        private string currentLatitude;
        private string currentLongitude;
        /// <summary>
        /// Becomes true once the two requests have been sent and is never reset, so later Ready
        /// events on this page instance send nothing.
        /// </summary>
        private bool gpsReady = false;
        /// <summary>
        /// These four fields keep the last parsed current conditions and the city, and
        /// createSecondaryTile reads them to build the tile.
        /// </summary>
        private string currentWeatherCity = "";
        private string currentWeatherStupne = "";
        private string currentWeatherDesc = "";
        private string currentWeatherPic = "";
        /// <summary>
        /// One task instance shared by CreatePeriodicTask and button1_Click; its name is also the
        /// key passed to ScheduledActionService.Find and Remove.
        /// </summary>
        PeriodicTask periodicTask = new PeriodicTask("RVweather");

        public MainPage()
        {
            InitializeComponent();
            // Fixes number formatting to en-GB so Latitude.ToString uses a dot as the decimal
            // separator, which the request URLs need; the Replace calls there apply the same rule.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
            ListBoxPredpoved.ItemsSource = ListOfData;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // The indexer throws when the key is absent; the empty catch leaves "", and the key is
            // then added as "C", so the parser always finds a unit.
            var celNeboFah = "";
            try
            {
                celNeboFah = (string)appSettings["celsiusNeboFahrenheit"];
            }
            catch (Exception e1) { }
            if (celNeboFah == "")
            {
                appSettings.Add("celsiusNeboFahrenheit", "C");
            }
            // Otherwise the button keeps its initial text; button4_Click reads that text to decide
            // which unit to switch to.
            if (celNeboFah == "F")
            {
                button4.Content = "Switch to Celsius";
            }

            // A watcher from an earlier visit is stopped before it is replaced.
            if (this.watcher != null) this.watcher.Stop();
            this.watcher = new GeoCoordinateWatcher(GeoPositionAccuracy.Default);
            // A threshold of zero raises PositionChanged for every reading, so the stored
            // coordinates follow the latest fix.
            this.watcher.MovementThreshold = 0;
            this.watcher.StatusChanged += new EventHandler<GeoPositionStatusChangedEventArgs>(this.watcher_StatusChanged);
            this.watcher.PositionChanged += new EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>>(this.watcher_PositionChanged);
            // TryStart can block until its timeout, so it is started away from the UI thread to
            // keep the page responsive.
            System.Threading.Thread t_BackgroundLocEngine = new System.Threading.Thread(new System.Threading.ThreadStart(startLocServInBackground));
            t_BackgroundLocEngine.Start();
            NavigationContext.QueryString.ContainsKey("RVweather");
            // Find returns null when no task was added; a registered task is removed and added
            // again, which resets its two-week expiration.
            PeriodicTask oldPeriodicTask = (PeriodicTask)ScheduledActionService.Find("RVweather");
            if (oldPeriodicTask != null)
            {
                // Obnoveni live tile kazdou hodinu
                try
                {
                    ScheduledActionService.Remove("RVweather");
                }
                catch (Exception ex) { }

                this.CreatePeriodicTask();
                button1.Content = "Disable";
                this.textBlock1.Text = "Automatic live tile update (ENABLED)";

            }
        }
        void watcher_StatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {
            // Only Ready leaves the switch; Disabled, Initializing and every other status return
            // before the request block.
            switch (e.Status)
            {
                case GeoPositionStatus.Disabled:
                    // The Location Service is disabled or unsupported.  
                    // Check to see whether the user has disabled the Location Service.  
                    if (this.watcher.Permission == GeoPositionPermission.Denied)
                    {
                        MessageBox.Show("You have disabled Location Service - GPS. Please enable it first.");
                    }
                    else
                    {
                        MessageBox.Show("GPS is not functioning on this device.");
                    }
                    return;
                case GeoPositionStatus.Ready:
                    // Ready can come before the first PositionChanged, so the coordinates are read
                    // from the watcher's current position.
                    watcher_PositionChanged(sender, new GeoPositionChangedEventArgs<GeoCoordinate>(this.watcher.Position));
                    break;
                case GeoPositionStatus.Initializing:
                    return;
                default:
                    return;
            }
            // Runs at most once per page instance. Example: latitude 50.08 and longitude 14.42
            // become q=50.08,14.42 in the weather request and latlng=50.08,14.42 in the geocoding
            // request.
            if (!gpsReady)
            {
                WebClient client = new WebClient();
                client.DownloadStringAsync(new Uri("http://free.worldweatheronline.com/feed/weather.ashx?q=" + currentLatitude.Replace(",", ".") + "," + currentLongitude.Replace(",", ".") + "&format=xml&num_of_days=5&key=YOUR_WORLDWEATHERONLINE_API_KEY"));
                client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(wc_DownloadStringCompleted);
                WebClient client2 = new WebClient();
                client2.DownloadStringAsync(new Uri("http://maps.google.com/maps/api/geocode/xml?sensor=false&latlng=" + currentLatitude.Replace(",", ".") + "," + currentLongitude.Replace(",", ".")));
                client2.DownloadStringCompleted += new DownloadStringCompletedEventHandler(wc_DownloadStringCompleted2);
                gpsReady = true;
            }
        }
        private void startLocServInBackground()
        {
            // TryStart runs on a BackgroundWorker thread with the permission prompt suppressed and
            // a 60-second timeout; status and position still arrive through the events hooked in
            // OnNavigatedTo.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, a) =>
            {
                this.watcher.TryStart(true, TimeSpan.FromMilliseconds(60000));
            };
            worker.RunWorkerCompleted += (s, a) =>
            {
            };
            worker.RunWorkerAsync();
        }
        private void stopLocServInBackground()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, a) =>
            {
                this.watcher.Stop();
            };
            worker.RunWorkerCompleted += (s, a) =>
            {
            };
            worker.RunWorkerAsync();
        }
        /// <summary>
        /// Stores both coordinates as strings; they are read when watcher_StatusChanged builds the
        /// requests.
        /// </summary>
        void watcher_PositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {

            this.currentLatitude = e.Position.Location.Latitude.ToString();
            this.currentLongitude = e.Position.Location.Longitude.ToString();
        }
        void wc_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // The list is emptied first, so current conditions come before forecast days, and a
            // failed parse leaves only the rows added before the exception.
            ListOfData.Clear();

            int i = 0;
            // A failed request (raised when e.Result is read), bad XML or a missing unit setting
            // all land in the catch below, which shows a connection message.
            try
            {

                XDocument xdoc = XDocument.Load(new StringReader(e.Result));
                // Each current_condition element becomes one "icon~temperature~description"
                // string, split on '~' below. With unit "C" the temperature comes from temp_C; a
                // missing element casts to null and joins as empty, giving "url~~text".
                var searchResult = from item in xdoc.Descendants("current_condition")
                                   select (string)item.Element("weatherIconUrl") + "~" + (string)item.Element("temp_" + (string)appSettings["celsiusNeboFahrenheit"]) + "~" + (string)item.Element("weatherDesc");

                foreach (string item in searchResult)
                {
                    // Numbers the rows from 1 in document order; the counter is reset before the
                    // forecast loop.
                    i++;
                    string[] ItemSplit = item.Split('~');

                    DataNode NewNode = new DataNode();
                    NewNode.id = i;
                    string UrlPic = ItemSplit[0];
                    // Example: a temp_C of 12 gives StupneMax "12 °C"; current conditions have no
                    // minimum, so StupneMin stays empty.
                    NewNode.StupneMax = ItemSplit[1] + " °" + (string)appSettings["celsiusNeboFahrenheit"];
                    NewNode.StupneMin = "";
                    // Dated today, in day.month.year form without leading zeros.
                    NewNode.Datum = System.DateTime.Now.ToString("d.M.yyyy");
                    NewNode.Text = ", " + ItemSplit[2];
                    NewNode.Desc = ItemSplit[2];
                    // Keywords in the icon URL choose the image, and their order matters: night
                    // first, then mist or fog, then cloud, and only then bare precipitation over a
                    // sun. Example: a URL containing "night" and "rain" gives
                    // night_black_cloud_shower.png; "cloud" with "snow" but no "night" gives
                    // black_cloud_snow.png; none of the keywords gives sun.png.
                    if (UrlPic.ToLower().Contains("night"))
                    {
                        if (UrlPic.ToLower().Contains("snow") || UrlPic.ToLower().Contains("sleet"))
                        { NewNode.Pic = "/Images/200-barevne/night_black_cloud_snow.png"; }
                        else if (UrlPic.ToLower().Contains("shower") || UrlPic.ToLower().Contains("rain"))
                        { NewNode.Pic = "/Images/200-barevne/night_black_cloud_shower.png"; }
                        else if (UrlPic.ToLower().Contains("thunder"))
                        { NewNode.Pic = "/Images/200-barevne/night_black_cloud_thunder.png"; }
                        else
                        { NewNode.Pic = "/Images/200-barevne/night.png"; }
                    }
                    else if (UrlPic.ToLower().Contains("mist") || UrlPic.ToLower().Contains("fog"))
                    {
                        NewNode.Pic = "/Images/200-barevne/mist.png";
                    }
                    else if (UrlPic.ToLower().Contains("cloud"))
                    {
                        if (UrlPic.ToLower().Contains("snow") || UrlPic.ToLower().Contains("sleet"))
                        { NewNode.Pic = "/Images/200-barevne/black_cloud_snow.png"; }
                        else if (UrlPic.ToLower().Contains("shower") || UrlPic.ToLower().Contains("rain"))
                        { NewNode.Pic = "/Images/200-barevne/black_cloud_shower.png"; }
                        else if (UrlPic.ToLower().Contains("thunder"))
                        { NewNode.Pic = "/Images/200-barevne/black_cloud_thunder.png"; }
                        else
                        { NewNode.Pic = "/Images/200-barevne/black_cloud.png"; }
                    }
                    else if (UrlPic.ToLower().Contains("snow") || UrlPic.ToLower().Contains("sleet"))
                    { NewNode.Pic = "/Images/200-barevne/sun_black_cloud_snow.png"; }
                    else if (UrlPic.ToLower().Contains("shower") || UrlPic.ToLower().Contains("rain"))
                    { NewNode.Pic = "/Images/200-barevne/sun_black_cloud_shower.png"; }
                    else if (UrlPic.ToLower().Contains("thunder"))
                    { NewNode.Pic = "/Images/200-barevne/sun_black_cloud_thunder.png"; }
                    else
                    { NewNode.Pic = "/Images/200-barevne/sun.png"; }

                    // Overwritten for every current_condition element, so the last one wins; these
                    // values reach the tile even when the row itself is skipped below.
                    currentWeatherStupne = NewNode.StupneMax;
                    currentWeatherDesc = NewNode.Desc;
                    currentWeatherPic = NewNode.Pic;

                    // A row without a temperature is not added to the list.
                    if (ItemSplit[1] != "")
                    { ListOfData.Add(NewNode); }

                }



                // Forecast rows restart at 1, so each row's counter also sets its date offset.
                i = 0;
                // Same pattern with four fields: icon, tempMax, tempMin and description, where
                // each temperature element name ends in the unit letter, such as tempMaxF.
                var searchResult2 = from item in xdoc.Descendants("weather")
                                    select (string)item.Element("weatherIconUrl") + "~" + (string)item.Element("tempMax" + (string)appSettings["celsiusNeboFahrenheit"]) + "~" + (string)item.Element("tempMin" + (string)appSettings["celsiusNeboFahrenheit"]) + "~" + (string)item.Element("weatherDesc");

                foreach (string item in searchResult2)
                {
                    i++;
                    string[] ItemSplit = item.Split('~');

                    DataNode NewNode = new DataNode();
                    NewNode.id = i;
                    string UrlPic = ItemSplit[0];
                    NewNode.StupneMax = ItemSplit[1] + " °" + (string)appSettings["celsiusNeboFahrenheit"];
                    NewNode.StupneMin = "Min " + ItemSplit[2] + " °" + (string)appSettings["celsiusNeboFahrenheit"];
                    // The date comes from the row's position, not from the feed: today plus i
                    // days.
                    NewNode.Datum = System.DateTime.Now.AddDays(i).ToString("d.M.yyyy");
                    NewNode.Text = ", " + ItemSplit[3];
                    NewNode.Desc = ItemSplit[3];
                    // Same keyword order as for current conditions.
                    if (UrlPic.ToLower().Contains("night"))
                    {
                        if (UrlPic.ToLower().Contains("snow") || UrlPic.ToLower().Contains("sleet"))
                        { NewNode.Pic = "/Images/200-barevne/night_black_cloud_snow.png"; }
                        else if (UrlPic.ToLower().Contains("shower") || UrlPic.ToLower().Contains("rain"))
                        { NewNode.Pic = "/Images/200-barevne/night_black_cloud_shower.png"; }
                        else if (UrlPic.ToLower().Contains("thunder"))
                        { NewNode.Pic = "/Images/200-barevne/night_black_cloud_thunder.png"; }
                        else
                        { NewNode.Pic = "/Images/200-barevne/night.png"; }
                    }
                    else if (UrlPic.ToLower().Contains("mist") || UrlPic.ToLower().Contains("fog"))
                    {
                        NewNode.Pic = "/Images/200-barevne/mist.png";
                    }
                    else if (UrlPic.ToLower().Contains("cloud"))
                    {
                        if (UrlPic.ToLower().Contains("snow") || UrlPic.ToLower().Contains("sleet"))
                        { NewNode.Pic = "/Images/200-barevne/black_cloud_snow.png"; }
                        else if (UrlPic.ToLower().Contains("shower") || UrlPic.ToLower().Contains("rain"))
                        { NewNode.Pic = "/Images/200-barevne/black_cloud_shower.png"; }
                        else if (UrlPic.ToLower().Contains("thunder"))
                        { NewNode.Pic = "/Images/200-barevne/black_cloud_thunder.png"; }
                        else
                        { NewNode.Pic = "/Images/200-barevne/black_cloud.png"; }
                    }
                    else if (UrlPic.ToLower().Contains("snow") || UrlPic.ToLower().Contains("sleet"))
                    { NewNode.Pic = "/Images/200-barevne/sun_black_cloud_snow.png"; }
                    else if (UrlPic.ToLower().Contains("shower") || UrlPic.ToLower().Contains("rain"))
                    { NewNode.Pic = "/Images/200-barevne/sun_black_cloud_shower.png"; }
                    else if (UrlPic.ToLower().Contains("thunder"))
                    { NewNode.Pic = "/Images/200-barevne/sun_black_cloud_thunder.png"; }
                    else
                    { NewNode.Pic = "/Images/200-barevne/sun.png"; }

                    if (ItemSplit[1] != "")
                    { ListOfData.Add(NewNode); }

                }
            }
            catch (Exception x)
            { MessageBox.Show("There's some problem connecting the server. Are you connected to the internet?"); }
        }
        void wc_DownloadStringCompleted2(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {

                // Reading e.Result throws when the request failed, which sends control to the
                // message in the catch.
                XDocument xdoc = XDocument.Load(new StringReader(e.Result));
                // Each address_component becomes "short_name~type", using its first type element;
                // only the locality entry supplies the city.
                var searchResult = from item in xdoc.Descendants("address_component")
                                   select (string)item.Element("short_name") + "~" + (string)item.Element("type");

                foreach (string item in searchResult)
                {

                    string[] ItemSplit = item.Split('~');
                    // If several components are localities, the last one decides the header and
                    // city.
                    if (ItemSplit[1] == "locality")
                    {
                        PanoramaItemPredpoved.Header = ItemSplit[0];
                        currentWeatherCity = ItemSplit[0];

                    }
                }
            }
            catch (Exception x)
            { MessageBox.Show("There's some problem connecting the server. Are you connected to the internet?"); }
        }
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            // Opens the store search with fixed search terms.
            MarketplaceSearchTask marketplaceSearchTask = new MarketplaceSearchTask();

            marketplaceSearchTask.SearchTerms = "Sample Developer";

            marketplaceSearchTask.Show();
        }
        private void hyperlinkButton1_Click(object sender, RoutedEventArgs e)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, a) =>
            {
                // Opens an email draft with a fixed recipient and subject and an empty body.
                EmailComposeTask emailComposeTask = new EmailComposeTask();

                emailComposeTask.To = "contact@sample-developer.example";
                emailComposeTask.Body = "";
                emailComposeTask.Subject = "Weather Tile - contact";

                emailComposeTask.Show();
            };
            worker.RunWorkerAsync();
        }
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // The button's current text holds the toggle state: "Enable" registers the task and
            // creates the tile, and any other text removes both.
            if (button1.Content.ToString() == "Enable")
            {
                this.CreatePeriodicTask();
                try
                {
                    ScheduledActionService.Add(periodicTask);
                }
                catch (Exception ex)
                { }
                // The tile is built from the currentWeather fields, so it carries weather only
                // once a feed reply has been parsed.
                createSecondaryTile();
                button1.Content = "Disable";
                this.textBlock1.Text = "Automatic live tile update (ENABLED)";
            }
            else
            {
                try
                {
                    // Remove throws when no task has that name; the empty catch lets the tile
                    // deletion run anyway.
                    ScheduledActionService.Remove("RVweather");
                }
                catch (Exception ex)
                { }
                DeleteExistingTile();
                button1.Content = "Enable";
                this.textBlock1.Text = "Automatic live tile update (DISABLED)";
            }
        }
        private void CreatePeriodicTask()
        {
            // A periodic task needs a description before Add, and two weeks is the longest
            // expiration the platform accepts; OnNavigatedTo renews it on each visit.
            periodicTask.Description = "This task updates live tile of the app on a hourly base.";
            periodicTask.ExpirationTime = System.DateTime.Now.AddDays(14);
            // Add throws if a task of this name is already scheduled or background tasks are
            // turned off; such errors are ignored.
            try
            {
                ScheduledActionService.Add(periodicTask);
            }
            catch (Exception ex) { }
        }
        public void createSecondaryTile()
        {
            // Deleting first keeps at most one tile carrying the RVweather=FromTile marker.
            DeleteExistingTile();
            StandardTileData NewTileData = new StandardTileData
            {
                Title = "Weather Tile",
            };
            // The query string marks the tile so DeleteExistingTile can find it, and tapping the
            // tile opens this page with RVweather in its query.
            ShellTile.Create(new Uri("/MainPage.xaml?RVweather=FromTile", UriKind.Relative), NewTileData);
            var tiles = ShellTile.ActiveTiles;
            if (tiles != null)
            {
                // Every active tile receives the same data, so the application tile is updated
                // along with the new one.
                foreach (ShellTile tile in tiles)
                {
                    try
                    {
                        // The colored image chosen while parsing is mapped to a file under
                        // 200-bile by testing the same keywords. Example:
                        // night_black_cloud_thunder.png contains "night" and "thunder" and becomes
                        // /Images/200-bile/night_black_cloud_thunder.png; mist.png becomes the
                        // 200-bile mist.png.
                        Uri uri = new Uri(currentWeatherPic, UriKind.Relative);
                        if (currentWeatherPic.ToLower().Contains("night"))
                        {
                            if (currentWeatherPic.ToLower().Contains("snow") || currentWeatherPic.ToLower().Contains("sleet"))
                            { uri = new Uri("/Images/200-bile/night_black_cloud_snow.png", UriKind.Relative); }
                            else if (currentWeatherPic.ToLower().Contains("shower") || currentWeatherPic.ToLower().Contains("rain"))
                            { uri = new Uri("/Images/200-bile/night_black_cloud_shower.png", UriKind.Relative); }
                            else if (currentWeatherPic.ToLower().Contains("thunder"))
                            { uri = new Uri("/Images/200-bile/night_black_cloud_thunder.png", UriKind.Relative); }
                            else
                            { uri = new Uri("/Images/200-bile/night.png", UriKind.Relative); }
                        }
                        else if (currentWeatherPic.ToLower().Contains("mist") || currentWeatherPic.ToLower().Contains("fog"))
                        {
                            uri = new Uri("/Images/200-bile/mist.png", UriKind.Relative);
                        }
                        else if (currentWeatherPic.ToLower().Contains("cloud"))
                        {
                            if (currentWeatherPic.ToLower().Contains("snow") || currentWeatherPic.ToLower().Contains("sleet"))
                            { uri = new Uri("/Images/200-bile/black_cloud_snow.png", UriKind.Relative); }
                            else if (currentWeatherPic.ToLower().Contains("shower") || currentWeatherPic.ToLower().Contains("rain"))
                            { uri = new Uri("/Images/200-bile/black_cloud_shower.png", UriKind.Relative); }
                            else if (currentWeatherPic.ToLower().Contains("thunder"))
                            { uri = new Uri("/Images/200-bile/black_cloud_thunder.png", UriKind.Relative); }
                            else
                            { uri = new Uri("/Images/200-bile/black_cloud.png", UriKind.Relative); }
                        }
                        else if (currentWeatherPic.ToLower().Contains("snow") || currentWeatherPic.ToLower().Contains("sleet"))
                        { uri = new Uri("/Images/200-bile/sun_black_cloud_snow.png", UriKind.Relative); }
                        else if (currentWeatherPic.ToLower().Contains("shower") || currentWeatherPic.ToLower().Contains("rain"))
                        { uri = new Uri("/Images/200-bile/sun_black_cloud_shower.png", UriKind.Relative); }
                        else if (currentWeatherPic.ToLower().Contains("thunder"))
                        { uri = new Uri("/Images/200-bile/sun_black_cloud_thunder.png", UriKind.Relative); }
                        else
                        { uri = new Uri("/Images/200-bile/sun.png", UriKind.Relative); }

                        // Example: StupneMax "12 °C" and city "Oslo" give the front title "12 °C
                        // Oslo"; the back shows the weather description.
                        StandardTileData UpdatedTileData = new StandardTileData
                        {
                            BackgroundImage = uri,
                            Title = currentWeatherStupne + " " + currentWeatherCity,
                            Count = null,
                            BackTitle = "Tap for forecast",
                            BackContent = currentWeatherDesc,
                        };

                        // An update error on one tile is swallowed so the loop moves on to the
                        // next.
                        tile.Update(UpdatedTileData);
                    }
                    catch (Exception x)
                    { }
                }
            }
        }
        public void DeleteExistingTile()
        {
            try
            {
                // The marker is matched as a substring of the navigation URI; only the first match
                // is deleted, and any exception is ignored.
                ShellTile appTile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("RVweather=FromTile"));
                if (appTile != null)
                {
                    appTile.Delete();
                }
            }
            catch (Exception x)
            {
            }
            return;
        }

        private void image1a_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, a) =>
            {
                Microsoft.Phone.Tasks.WebBrowserTask webBrowserTask = new Microsoft.Phone.Tasks.WebBrowserTask();
                // Opens a fixed web address in the browser.
                webBrowserTask.URL = "http://www.sample-developer.example";
                webBrowserTask.Show();
            };
            worker.RunWorkerAsync();
        }

        private void button4_Click(object sender, RoutedEventArgs e)
        {
            // The setting is read only when feed replies are parsed, so the new unit appears after
            // the next load, hence the restart message.
            if (button4.Content.ToString() == "Switch to Fahrenheit")
            {
                appSettings["celsiusNeboFahrenheit"] = "F";
                button4.Content = "Switch to Celsius";
                MessageBox.Show("Please restart the app to apply changes");
            }
            else
            {
                appSettings["celsiusNeboFahrenheit"] = "C";
                button4.Content = "Switch to Fahrenheit";
                MessageBox.Show("Please restart the app to apply changes");
            }
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stop errors are ignored; a later OnNavigatedTo creates and starts a new watcher
                // even though this button stays disabled.
                this.watcher.Stop();
            }
            catch { }
            button2.Content = "GPS disabled";
            button2.IsEnabled = false;
        }
    }
}
