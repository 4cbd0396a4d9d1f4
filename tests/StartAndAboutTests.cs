/*
 * Checks that startup puts MainPage in the root frame, with its settings and about panels and the
 * live tile switch shown as disabled. It also checks that views with no content of their own open
 * or construct, and that the about links launch the expected phone tasks.
 */
using System.Windows;
using Xunit;

namespace PanoramaApp1.Tests
{
    public class StartAndAboutTests : PhoneTest
    {
        [Fact]
        public void Start_OpensMainPageInTheRootFrame_WithItsThreePanels()
        {
            Start();
            var app = (App)Application.Current;
            Assert.IsType<MainPage>(app.RootFrame.Content);
            Assert.Same(app.RootFrame, app.RootVisual);
            var screen = Do("show");
            Assert.Contains("PanoramaItem: settings", screen);
            Assert.Contains("PanoramaItem: about", screen);
            Assert.Contains("TextBlock textBlock1: Automatic live tile update (DISABLED)", screen);
        }

        [Fact]
        public void EmptyViews_Open()
        {
            Start();
            Assert.StartsWith("PivotPage1\n  Grid LayoutRoot", Do("go /PivotPage1.xaml", "show").Replace("\r", ""));
            // Builds the controls on the dispatcher thread rather than the test thread.
            Deployment.Current.Dispatcher.Invoke(() =>
            {
                Assert.IsType<System.Windows.Controls.Grid>(new PanoramaUserControl().Content);
                Assert.IsType<System.Windows.Controls.Grid>(new WindowsPhoneControl1().Content);
            });
        }

        [Fact]
        public void AboutItems_OpenEmailBrowserAndMarketplace()
        {
            Start();
            // Each assertion looks only at the output of its own tap.
            Assert.Contains("EmailComposeTask: to contact@sample-developer.example, subject Weather Tile - contact", Do("tap hyperlinkButton1"));
            Assert.Contains("WebBrowserTask: opens http://www.sample-developer.example", Do("tap image1a"));
            Assert.Contains("MarketplaceSearchTask: searches for Sample Developer", Do("tap button3"));
        }
    }
}
