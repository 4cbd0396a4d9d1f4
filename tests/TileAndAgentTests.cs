/*
 * Checks the live tile feature. Tapping button1 schedules a periodic task and pins a secondary
 * tile beside the main tile. A restart keeps both, and a second tap removes them. The background
 * agent is run through the host's agent command with different GPS fixes and with the server down.
 * Last, its two private download handlers are called directly, which shows the tiles change only
 * once both the weather and the town name have arrived.
 */
using System;
using Xunit;

namespace PanoramaApp1.Tests
{
    public class TileAndAgentTests : PhoneTest
    {
        /// <summary>
        /// The secondary tile's navigation URI carries this query, so the line prefix identifies
        /// the pinned tile.
        /// </summary>
        private const string PinnedTile = "Tile /MainPage.xaml?RVweather=FromTile: ";

        [Fact]
        public void TileSwitch_SchedulesAndPins_IsRenewedOnRestart_ThenRemoves()
        {
            Start();
            Assert.Contains("Button button1: Disable", Do("tap button1", "show"));
            // The task's expiry, fourteen days from now, is compared by date only.
            Assert.Contains("PeriodicTask RVweather: This task updates live tile of the app on a hourly base. | expires " + DateTime.Now.AddDays(14).ToString("yyyy-MM-dd"), Do("tasks"));
            var tiles = Do("tiles");
            Assert.Contains("Tile /: 12 °C Praha | /Images/200-bile/sun.png | Tap for forecast | Sunny", tiles);
            Assert.Contains(PinnedTile + "12 °C Praha | /Images/200-bile/sun.png | Tap for forecast | Sunny", tiles);
            Assert.Contains("TextBlock textBlock1: Automatic live tile update (ENABLED)", Do("restart", "show"));
            Assert.Contains("RVweather", Do("tasks"));
            Assert.Contains("Automatic live tile update (DISABLED)", Do("tap button1", "show"));
            Assert.Equal("", Do("tasks"));
            Assert.DoesNotContain(PinnedTile, Do("tiles"));
        }

        [Fact]
        public void Agent_UpdatesEveryTileFromAFreshFix_AndCompletesWithTheServerDownOrNoFix()
        {
            Start();
            Do("tap button1", "gps " + Oslo);
            Assert.Contains("agent ScheduledTaskAgent1.ScheduledAgent for RVweather: completed", Do("agent"));
            var tiles = Do("tiles");
            Assert.Contains("Tile /: -6 °C Oslo | /Images/200-bile/night_black_cloud_snow.png | Tap for forecast | Heavy snow", tiles);
            Assert.Contains(PinnedTile + "-6 °C Oslo", tiles);
            // With the server unreachable the agent still completes, and the tiles keep the Oslo
            // values from the previous run.
            WeatherServer(false);
            Do("gps " + Praha);
            Assert.Contains(": completed", Do("agent"));
            Assert.Contains(PinnedTile + "-6 °C Oslo", Do("tiles"));
            // Having no GPS fix also ends in a completed run.
            Assert.Contains(": completed", Do("gps off", "agent"));
        }

        [Fact]
        public void Agent_ChangesTilesOnlyAfterBothDownloadsReported()
        {
            Start();
            var agent = new ScheduledTaskAgent1.ScheduledAgent();
            Call(agent, "wc_DownloadStringCompleted", null, Downloaded(
                "<data><current_condition><temp_C>4</temp_C><weatherIconUrl>http://x/clear_sky_night.png</weatherIconUrl><weatherDesc>Clear</weatherDesc></current_condition></data>"));
            // After the weather reply alone, the main tile's title is still empty.
            Assert.Contains("Tile /:  |", Do("tiles"));
            // The geocode reply supplies the town through its locality component.
            Call(agent, "wc_DownloadStringCompleted2", null, Downloaded(
                "<GeocodeResponse><result><address_component><short_name>Brno</short_name><type>locality</type></address_component></result></GeocodeResponse>"));
            Assert.Contains("Tile /: 4 °C Brno | /Images/200-bile/night.png | Tap for forecast | Clear", Do("tiles"));
        }
    }
}
