// Stand-in for the phone's location device (System.Device.Location) and for its isolated
// storage settings. The fix comes from the phone host (PHONE_GPS=LAT,LON or "off" at start,
// then its "gps" command); settings live in the folder "isostore:" of the working directory.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;

namespace System.Device.Location
{
    public enum GeoPositionAccuracy { Default, High }
    public enum GeoPositionStatus { Ready, Initializing, NoData, Disabled }
    public enum GeoPositionPermission { Unknown, Granted, Denied }

    public class GeoCoordinate
    {
        public GeoCoordinate(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; private set; }
        public double Longitude { get; private set; }
    }

    public class GeoPosition<T>
    {
        public GeoPosition(DateTimeOffset timestamp, T location) { Timestamp = timestamp; Location = location; }
        public DateTimeOffset Timestamp { get; private set; }
        public T Location { get; private set; }
    }

    public class GeoPositionChangedEventArgs<T> : EventArgs
    {
        public GeoPositionChangedEventArgs(GeoPosition<T> position) { Position = position; }
        public GeoPosition<T> Position { get; private set; }
    }

    public class GeoPositionStatusChangedEventArgs : EventArgs
    {
        public GeoPositionStatusChangedEventArgs(GeoPositionStatus status) { Status = status; }
        public GeoPositionStatus Status { get; private set; }
    }

    /// <summary>
    /// Reports on the thread that created it when that thread has a SynchronizationContext (the
    /// UI thread), else on the thread that started it.
    /// </summary>
    public class GeoCoordinateWatcher
    {
        /// <summary>The device's current fix; null while the location service is off.</summary>
        internal static GeoCoordinate Fix = Parse(Environment.GetEnvironmentVariable("PHONE_GPS"));
        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private volatile bool started;

        public GeoCoordinateWatcher(GeoPositionAccuracy desiredAccuracy) { }

        public double MovementThreshold { get; set; }
        public GeoPositionPermission Permission { get; private set; }
        public GeoPosition<GeoCoordinate> Position { get; private set; }
        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;
        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;

        public bool TryStart(bool suppressPermissionPrompt, TimeSpan timeout)
        {
            var fix = Fix;
            started = true;
            if (fix == null)
            {
                Permission = GeoPositionPermission.Denied;
                Report(GeoPositionStatus.Disabled);
                return false;
            }
            Permission = GeoPositionPermission.Granted;
            Report(GeoPositionStatus.Initializing);
            Position = new GeoPosition<GeoCoordinate>(DateTimeOffset.Now, fix);
            // Ready is reported before the first PositionChanged, an order the device may use.
            Report(GeoPositionStatus.Ready);
            Raise(() =>
            {
                if (started && PositionChanged != null)
                    PositionChanged(this, new GeoPositionChangedEventArgs<GeoCoordinate>(Position));
            });
            return true;
        }

        public void Stop() { started = false; }

        private void Report(GeoPositionStatus status)
        {
            Raise(() =>
            {
                if (!started) return;
                if (StatusChanged != null) StatusChanged(this, new GeoPositionStatusChangedEventArgs(status));
            });
        }

        private void Raise(Action report)
        {
            if (context != null) context.Post(_ => report(), null);
            else report();
        }

        internal static GeoCoordinate Parse(string text)
        {
            if (string.IsNullOrEmpty(text) || text == "off") return null;
            var parts = text.Split(',');
            return new GeoCoordinate(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
        }
    }
}

namespace System.IO.IsolatedStorage
{
    /// <summary>The app's settings, saved to isolated storage on each change and read back on the next start.</summary>
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "isostore:/__ApplicationSettings";
        private static IsolatedStorageSettings applicationSettings;
        private static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private IsolatedStorageSettings()
        {
            if (!File.Exists(FileName)) return;
            using (var stream = File.OpenRead(FileName)) values = (Dictionary<string, object>)serializer.ReadObject(stream);
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return applicationSettings ?? (applicationSettings = new IsolatedStorageSettings()); }
        }

        public object this[string key]
        {
            get { lock (values) return values[key]; }
            set { lock (values) values[key] = value; Save(); }
        }

        public void Add(string key, object value)
        {
            lock (values) values.Add(key, value);
            Save();
        }

        public void Save()
        {
            Directory.CreateDirectory("isostore:");
            lock (values) using (var stream = File.Create(FileName)) serializer.WriteObject(stream, values);
        }

        /// <summary>A new start of the app reads the settings from storage again.</summary>
        internal static void Reload() { applicationSettings = null; }
    }
}
