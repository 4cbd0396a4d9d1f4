/*
 * Background agent that refreshes the app's live tiles with the current weather where the phone
 * is. OnInvoke reads the temperature unit setting and starts a location watcher on a worker. The
 * first position report starts two downloads in parallel: a weather feed and a reverse-geocoding
 * lookup. Each completion handler fills the shared current* fields and then calls ukonciProgram.
 * ukonciProgram counts these calls in mamObaUdaje and, on the second, picks a tile image, updates
 * every active tile and calls NotifyComplete.
 */
using System.IO.IsolatedStorage;
using System;
using System.Windows;
using System.Linq;
using System.Net;
using System.Windows.Threading;
using Microsoft.Phone.Scheduler;
using System.Windows.Controls;
using System.IO;
using System.Device.Location;
using System.Xml.Linq;
using System.ComponentModel;
using System.Threading;
using System.Diagnostics;

using System.Collections.Generic;
using Microsoft.Phone.Shell;
using System.Globalization;

namespace ScheduledTaskAgent1
{
    public class ScheduledAgent : ScheduledTaskAgent
    {
        /// <summary>
        /// Static, so the unhandled-exception handler is attached once per process even if the
        /// scheduler creates more than one agent instance.
        /// </summary>
        private static volatile bool _classInitialized;

        private IsolatedStorageSettings appSettings = IsolatedStorageSettings.ApplicationSettings;

        private GeoCoordinateWatcher watcher;

        /// <summary>
        /// Temperature unit letter, "C" by default; OnInvoke overwrites it from app settings.
        /// </summary>
        private string celsiusNeboFahrenheit = "C";

        private string currentLatitude;
        private string currentLongitude;
        /// <summary>
        /// Starts empty so the tile title can still be built if one of the two downloads fails.
        /// </summary>
        private string currentWeatherCity = "";
        private string currentWeatherStupne = "";
        private string currentWeatherDesc  = "";
        private string currentWeatherPic   = "";

        /// <summary>
        /// Number of download handlers that have finished; the tile update runs when it passes 1.
        /// </summary>
        int mamObaUdaje = 0;

        public ScheduledAgent()
        {
            if (!_classInitialized)
            {
                _classInitialized = true;

                // The handler is attached through the UI dispatcher because Application.Current
                // belongs to that thread.
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    Application.Current.UnhandledException += ScheduledAgent_UnhandledException;
                });
            }
        }

        private void ScheduledAgent_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }
        /// <summary>
        /// Entry point for each scheduled run. The work finishes asynchronously, so NotifyComplete
        /// is called here only if setup throws; otherwise ukonciProgram calls it after both
        /// downloads report back, or the location worker does when no fix comes.
        /// </summary>
        protected override void OnInvoke(ScheduledTask task)
        {
	        try
	        {
	            // en-GB makes the latitude and longitude ToString calls use '.' as the decimal
	            // separator, which the query strings need.
	            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");

                // The settings indexer throws if the key was never saved, and the catch below then
                // ends the run at once.
                celsiusNeboFahrenheit = (string)appSettings["celsiusNeboFahrenheit"];

	            watcher = new GeoCoordinateWatcher(GeoPositionAccuracy.Default);
                // A threshold of 0 means any position report raises PositionChanged, so the first
                // fix starts the downloads.
                watcher.MovementThreshold = 0;
	            watcher.PositionChanged += watcher_PositionChanged;

                // TryStart blocks for up to 10 s, so it runs off the invoking thread and OnInvoke
                // returns straight away.
                Thread th1 = new Thread(new ThreadStart(startLocServInBackground));
                th1.Start();
                
            }
            catch
            {
                NotifyComplete();
            }

        }

        private void startLocServInBackground()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, a) =>
            {
                // This blocks the worker thread for up to 10 s while it waits for a fix. If no fix
                // arrives, PositionChanged never fires and no download starts, so the watcher is
                // stopped and the task completed here.
                if (!watcher.TryStart(true, TimeSpan.FromMilliseconds(10000)))
                {
                    watcher.Stop();
                    NotifyComplete();
                }
            };
            worker.RunWorkerCompleted += (s, a) =>
            {
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Both downloads use the same coordinates. Replacing ',' with '.' guards the query against
        /// a comma decimal separator, for example "50,08" becomes "50.08".
        /// </summary>
        private void watcher_PositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            currentLatitude = e.Position.Location.Latitude.ToString();
            currentLongitude = e.Position.Location.Longitude.ToString();

            
            //weather

            WebClient webClient = new WebClient();
            webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(wc_DownloadStringCompleted);
            webClient.DownloadStringAsync(new Uri("http://free.worldweatheronline.com/feed/weather.ashx?q=" + currentLatitude.Replace(",",".") + "," + currentLongitude.Replace(",", ".") +"&format=xml&num_of_days=1&key=YOUR_API_KEY"));

            //reversegeocoding

            WebClient webClient2 = new WebClient();
            webClient2.DownloadStringCompleted += new DownloadStringCompletedEventHandler(wc_DownloadStringCompleted2);
            webClient2.DownloadStringAsync(new Uri("http://maps.google.com/maps/api/geocode/xml?sensor=false&latlng=" + currentLatitude.Replace(",", ".") + "," + currentLongitude.Replace(",", ".")));

            // Stops the watcher once a fix has been used to start both downloads, so it stops
            // reporting positions.
            watcher.Stop();
          
        }

        private void wc_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                // e.Result throws when the download failed, and the catch swallows it. The fields
                // then keep their empty values.
                XDocument AllXml = XDocument.Load(new StringReader(e.Result));

                // Each current_condition element is flattened to "iconUrl~temp~desc". The
                // temperature element name comes from the unit setting, so "C" reads temp_C.
                var xmlLoadQuery = from item in AllXml.Descendants("current_condition")
                                   select
                                    (string)item.Element("weatherIconUrl") + '~' +
                                    (string)item.Element("temp_" + (string)appSettings["celsiusNeboFahrenheit"]) + '~' +
                                    (string)item.Element("weatherDesc");

                foreach (string anItem in xmlLoadQuery)
                {
                    string[] splitItem = anItem.Split('~');

                    
                    // For example, a temp_C value of 12 becomes "12 °C". When several
                    // current_condition elements exist, the last one wins.
                    currentWeatherStupne = splitItem[1] + " °" +(string)appSettings["celsiusNeboFahrenheit"];
                    currentWeatherDesc = splitItem[2];
                    currentWeatherPic = splitItem[0];

                }


            }
            catch
            {
            
            }

            // Called outside the try so a failed download still counts toward the two completions
            // ukonciProgram waits for.
            ukonciProgram();
        }

        private void wc_DownloadStringCompleted2(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                XDocument AllXml = XDocument.Load(new StringReader(e.Result));

                // Element("type") takes only the first type child of each address component.
                var xmlLoadQuery2 = from item in AllXml.Descendants("address_component")
                                   select
                                    (string)item.Element("short_name") + '~' +
                                    (string)item.Element("type");

                foreach (string anItem in xmlLoadQuery2)
                {
                    string[] splitItem = anItem.Split('~');

                    // Only a component whose first type is "locality" sets the city. If several
                    // match, the last one is kept.
                    if (splitItem[1] == "locality")
                    {
                        currentWeatherCity = splitItem[0];
                    }
                }
            }
            catch
            {
            }
            // As with the weather handler, this always counts as a completion, even when parsing
            // failed.
            ukonciProgram();
        }

        /// <summary>
        /// The first call only raises the counter from 0 to 1. The second raises it to 2, updates
        /// the tiles and completes the task. Any exception ends the task through the catch.
        /// </summary>
        private void ukonciProgram()
        {
            try
            {
                mamObaUdaje++;

                if (mamObaUdaje > 1)
                {

                    // Every active tile, the primary one included, gets the same data.
                    IEnumerable<ShellTile> iTiles = ShellTile.ActiveTiles;
                    if (iTiles != null)
                    {
                        foreach (ShellTile anITile in iTiles)
                        {
                            // If the weather download failed, currentWeatherPic is still empty and
                            // this constructor throws. The catch then completes the task without
                            // updating any tile.
                            Uri imageUri = new Uri(currentWeatherPic, UriKind.Absolute);

                            // Keywords in the icon URL choose a local image. The order matters:
                            // night, then mist/fog, then cloud, then bare precipitation, then sun.
                            // For example, a URL with "cloud" and "rain" but no "night" gives
                            // black_cloud_shower.png.
                            if (currentWeatherPic.ToLower().Contains("night"))
                            {
                                if (currentWeatherPic.ToLower().Contains("snow") || currentWeatherPic.ToLower().Contains("sleet"))
                                {
                                    imageUri = new Uri("/Images/200-bile/night_black_cloud_snow.png", UriKind.Relative);
                                }
                                else if (currentWeatherPic.ToLower().Contains("shower") || currentWeatherPic.ToLower().Contains("rain"))
                                {
                                    imageUri = new Uri("/Images/200-bile/night_black_cloud_shower.png", UriKind.Relative);
                                }
                                else if (currentWeatherPic.ToLower().Contains("thunder"))
                                {
                                    imageUri = new Uri("/Images/200-bile/night_black_cloud_thunder.png", UriKind.Relative);
                                }
                                else
                                {
                                    imageUri = new Uri("/Images/200-bile/night.png", UriKind.Relative);
                                }
                            }
                            else if (currentWeatherPic.ToLower().Contains("mist") || currentWeatherPic.ToLower().Contains("fog"))
                            {
                                imageUri = new Uri("/Images/200-bile/mist.png", UriKind.Relative);
                            }
                            else if (currentWeatherPic.ToLower().Contains("cloud"))
                            {
                                if (currentWeatherPic.ToLower().Contains("snow") || currentWeatherPic.ToLower().Contains("sleet"))
                                {
                                    imageUri = new Uri("/Images/200-bile/black_cloud_snow.png", UriKind.Relative);
                                }
                                else if (currentWeatherPic.ToLower().Contains("shower") || currentWeatherPic.ToLower().Contains("rain"))
                                {
                                    imageUri = new Uri("/Images/200-bile/black_cloud_shower.png", UriKind.Relative);
                                }
                                else if (currentWeatherPic.ToLower().Contains("thunder"))
                                {
                                    imageUri = new Uri("/Images/200-bile/black_cloud_thunder.png", UriKind.Relative);
                                }
                                else
                                {
                                    imageUri = new Uri("/Images/200-bile/black_cloud.png", UriKind.Relative);
                                }
                            }
                            else if (currentWeatherPic.ToLower().Contains("snow") || currentWeatherPic.ToLower().Contains("sleet"))
                            {
                                imageUri = new Uri("/Images/200-bile/sun_black_cloud_snow.png", UriKind.Relative);
                            }
                            else if (currentWeatherPic.ToLower().Contains("shower") || currentWeatherPic.ToLower().Contains("rain"))
                            {
                                imageUri = new Uri("/Images/200-bile/sun_black_cloud_shower.png", UriKind.Relative);
                            }
                            else if (currentWeatherPic.ToLower().Contains("thunder"))
                            {
                                imageUri = new Uri("/Images/200-bile/sun_black_cloud_thunder.png", UriKind.Relative);
                            }
                            else
                            {
                                imageUri = new Uri("/Images/200-bile/sun.png", UriKind.Relative);
                            }

                            

                            // The front shows the temperature and locality, for example "12 °C"
                            // plus the city name. The back shows the weather description.
                            StandardTileData NewTileData = new StandardTileData
                            {
                                BackgroundImage = imageUri,
                                Title = currentWeatherStupne + " " + currentWeatherCity,
                                Count = null,
                                BackTitle = "Tap for forecast",
                                BackContent = currentWeatherDesc
                            };

                            anITile.Update(NewTileData);

                        }
                    }

                    // Reached only on the second handler call, so the task ends after both
                    // downloads have reported.
                    NotifyComplete();

                }

            }
            catch
            {
                // Any failure during the tile update still ends the scheduled task.
                NotifyComplete();    
            }
        }
    }
}
