/*
 * Checks the main page's forecast panel against the local weather server. It covers the town name,
 * a current-conditions row plus five day rows, the unit switch that takes effect only after a
 * restart, the GPS stop button, and the error messages. Icon mapping is tested without the
 * network. A hand-built XML reply is passed straight into the page's private download handler, and
 * the private ListOfData is then read by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace PanoramaApp1.Tests
{
    public class ForecastTests : PhoneTest
    {
        private static string Day(int offset)
        {
            // Prints day and month without leading zeros, in the same format the forecast rows use
            // for dates.
            return DateTime.Now.AddDays(offset).ToString("d.M.yyyy");
        }

        [Fact]
        public void Forecast_ListsCurrentConditionsAndFiveDays_UnderTheTownName()
        {
            Start();
            var screen = Do("show");
            Assert.Contains("PanoramaItem PanoramaItemPredpoved: Praha", screen);
            // Rows are the lines that begin with an image path. The first is current conditions
            // and the rest are days, six in all.
            var rows = screen.Split('\n').Where(l => l.TrimStart().StartsWith("- /Images")).Select(l => l.Trim()).ToList();
            Assert.Equal(6, rows.Count);
            Assert.Equal("- /Images/200-barevne/sun.png | 12 °C | " + Day(0) + " | , Sunny", rows[0]);
            // Day rows add a Min temperature after the max. Index 2 is the day two days ahead.
            Assert.Equal("- /Images/200-barevne/black_cloud_shower.png | 11 °C | Min 5 °C | " + Day(2) + " | , Heavy rain", rows[2]);
        }

        [Fact]
        public void UnitSwitch_IsStored_AndAppliesAfterRestart()
        {
            Start();
            Assert.Contains("MessageBox: Please restart the app to apply changes", Do("tap button4"));
            Assert.Contains("Button button4: Switch to Celsius", Do("show"));
            Do("restart");
            var screen = Do("show");
            // After the restart both the current row and the day rows show Fahrenheit. Tapping
            // again and restarting goes back to Celsius.
            Assert.Contains("| 54 °F | " + Day(0), screen);
            Assert.Contains("| 57 °F | Min 43 °F |", screen);
            Do("tap button4", "restart");
            Assert.Contains("| 12 °C | " + Day(0), Do("show"));
        }

        [Fact]
        public void StopGps_DisablesTheButton()
        {
            Start();
            Assert.Contains("Button button2: GPS disabled (disabled)", Do("tap button2", "show"));
        }

        [Fact]
        public void IconRules_NightBeforeMistBeforeCloudBeforePrecipitation()
        {
            Start();
            var icons = new Dictionary<string, string>
            {
                { "fog_night", "night" },
                { "rain_night", "night_black_cloud_shower" },
                { "mist_cloud", "mist" },
                { "cloudy_with_rain", "black_cloud_shower" },
                { "cloud_snow_thunder", "black_cloud_snow" },
                { "light_sleet", "sun_black_cloud_snow" },
                { "thundery", "sun_black_cloud_thunder" },
                { "sunny", "sun" },
            };
            // Builds one weather element per icon name, identical apart from the icon. Keys and
            // Values of the same dictionary enumerate in matching order, so Pic values can be
            // compared position by position.
            var xml = "<data>" + string.Concat(icons.Keys.Select(k =>
                "<weather><tempMaxC>5</tempMaxC><tempMinC>1</tempMinC><weatherIconUrl>http://x/" + k + ".png</weatherIconUrl><weatherDesc>d</weatherDesc></weather>")) + "</data>";
            var page = Page;
            // Invokes the handler with a null sender, as if WebClient had just finished
            // downloading this XML.
            Call(page, "wc_DownloadStringCompleted", null, Downloaded(xml));
            var list = (DataList)page.GetType().GetField("ListOfData", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(page);
            Assert.Equal(icons.Values.Select(v => "/Images/200-barevne/" + v + ".png"), list.Select(n => n.Pic));
        }

        [Fact]
        public void NoServer_OrNoGps_ShowTheirMessages()
        {
            // With the proxy on port 1 the forecast download fails and startup prints the
            // connection message. With GPS off the location message appears instead.
            WeatherServer(false);
            Assert.Contains("There's some problem connecting the server. Are you connected to the internet?", Start());
            Assert.Contains("You have disabled Location Service - GPS. Please enable it first.", Start("off"));
        }
    }
}
