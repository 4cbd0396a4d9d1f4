// Stand-in for the two outside services the app and its agent call: the weather feed
// (/feed/weather.ashx?q=LAT,LON&num_of_days=N) and the reverse geocoder
// (/maps/api/geocode/xml?latlng=LAT,LON). It answers from places.txt for the place nearest to
// the point, computes Fahrenheit from Celsius and serves N days dated from today. The app's
// URLs stay as they are: http_proxy points the phone host here, so requests carry absolute URIs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace WeatherServer
{
    public static class Program
    {
        private const string IconBase = "http://free.worldweatheronline.com/images/wsymbols01_png_64/";
        private static List<string[]> places;

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8089;
            places = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "places.txt"))
                .Where(l => l.Length > 0 && !l.StartsWith("#")).Select(l => l.Split('|')).ToList();
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Weather stand-in listening on 127.0.0.1:" + port);
            while (true)
            {
                var client = listener.AcceptTcpClient();
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try { Serve(client); }
                    catch (IOException) { } // the client went away
                });
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var request = (reader.ReadLine() ?? "").Split(' ');
                while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                string body = null;
                if (request.Length > 1)
                {
                    var uri = new Uri(new Uri("http://localhost/"), request[1]);
                    var query = HttpUtility.ParseQueryString(uri.Query);
                    if (uri.AbsolutePath == "/feed/weather.ashx" && query["q"] != null)
                        body = Weather(Nearest(query["q"]), int.Parse(query["num_of_days"] ?? "1"));
                    else if (uri.AbsolutePath == "/maps/api/geocode/xml" && query["latlng"] != null)
                        body = Geocode(Nearest(query["latlng"]));
                }
                var bytes = Encoding.UTF8.GetBytes(body ?? "Not found");
                var head = (body == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") + "\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n";
                var headBytes = Encoding.ASCII.GetBytes(head);
                stream.Write(headBytes, 0, headBytes.Length);
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        private static string[] Nearest(string point)
        {
            var p = point.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            // Any point gets the closest listed place, however far away, compared by squared
            // difference in degrees.
            return places.OrderBy(place => Math.Pow(Number(place[5]) - p[0], 2) + Math.Pow(Number(place[6]) - p[1], 2)).First();
        }

        private static double Number(string text) { return double.Parse(text, CultureInfo.InvariantCulture); }

        private static string Fahrenheit(string celsius) { return Math.Round(Number(celsius) * 9 / 5 + 32).ToString(CultureInfo.InvariantCulture); }

        private static string Weather(string[] place, int days)
        {
            var now = place[7].Split(';');
            var data = new XElement("data",
                new XElement("request", new XElement("type", "LatLon"), new XElement("query", "Lat " + place[5] + " and Lon " + place[6])),
                new XElement("current_condition",
                    new XElement("observation_time", DateTime.UtcNow.ToString("hh:mm tt", CultureInfo.InvariantCulture)),
                    new XElement("temp_C", now[0]), new XElement("temp_F", Fahrenheit(now[0])),
                    new XElement("weatherIconUrl", new XCData(IconBase + now[1])),
                    new XElement("weatherDesc", new XCData(now[2]))));
            for (int i = 0; i < days; i++)
            {
                // The place's forecast fields are reused in turn, where the real feed forecasts
                // each day. With two such fields (place.Length 10), day i = 2 gives 8 + 2 % 2 = 8,
                // the first forecast again.
                var day = place[8 + i % (place.Length - 8)].Split(';');
                data.Add(new XElement("weather",
                    new XElement("date", DateTime.Today.AddDays(i).ToString("yyyy-MM-dd")),
                    new XElement("tempMaxC", day[0]), new XElement("tempMaxF", Fahrenheit(day[0])),
                    new XElement("tempMinC", day[1]), new XElement("tempMinF", Fahrenheit(day[1])),
                    new XElement("weatherIconUrl", new XCData(IconBase + day[2])),
                    new XElement("weatherDesc", new XCData(day[3]))));
            }
            return data.ToString();
        }

        private static XElement Component(string longName, string shortName, params string[] types)
        {
            return new XElement("address_component", new XElement("long_name", longName), new XElement("short_name", shortName),
                types.Select(t => new XElement("type", t)));
        }

        private static string Geocode(string[] place)
        {
            // Always answers with status OK and one result, built from the nearest listed place
            // rather than from the address at the point itself.
            return new XElement("GeocodeResponse", new XElement("status", "OK"),
                new XElement("result",
                    new XElement("type", "sublocality"), new XElement("type", "political"),
                    new XElement("formatted_address", place[2] + ", " + place[0] + ", " + place[3]),
                    Component(place[2], place[2], "sublocality", "political"),
                    Component(place[0], place[1], "locality", "political"),
                    Component(place[3], place[4], "country", "political"))).ToString();
        }
    }
}
