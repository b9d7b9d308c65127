// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Locations
{
    public enum Availability
    {
    }

    public enum Format
    {
        Minutes = 1,
        Seconds = 2,
    }

    public enum Accuracy
    {
        NoRequirement = 0,
    }

    public enum Power
    {
        NoRequirement = 0,
    }

    public class Criteria : Java.Lang.Object
    {
        public Accuracy Accuracy { get; set; }
        public Power PowerRequirement { get; set; }
    }

    /// <summary>A position fix: where, how accurate (metres), when (milliseconds since 1970) and from which provider.</summary>
    public class Location : Java.Lang.Object
    {
        public Location(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public float Accuracy { get; set; }
        public long Time { get; set; }

        /// <summary>
        /// The coordinate as Android writes it: degrees, "d:m" or "d:m:s", the last part with up to five decimals,
        /// e.g. 48.1173 in seconds is "48:7:2.28".
        /// </summary>
        public static string Convert(double coordinate, Format outputType)
        {
            if (coordinate < -180.0 || coordinate > 180.0 || double.IsNaN(coordinate))
            {
                throw new ArgumentException("coordinate=" + coordinate);
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (coordinate < 0)
            {
                sb.Append('-');
                coordinate = -coordinate;
            }
            if (outputType == Format.Minutes || outputType == Format.Seconds)
            {
                int degrees = (int)Math.Floor(coordinate);
                sb.Append(degrees).Append(':');
                coordinate = (coordinate - degrees) * 60.0;
                if (outputType == Format.Seconds)
                {
                    int minutes = (int)Math.Floor(coordinate);
                    sb.Append(minutes).Append(':');
                    coordinate = (coordinate - minutes) * 60.0;
                }
            }
            sb.Append(coordinate.ToString("###.#####"));
            return sb.ToString();
        }

        public override string ToString() => "Location[" + Provider + " " + Latitude + "," + Longitude + " acc=" + Accuracy + "]";
    }

    public interface ILocationListener : Android.Runtime.IJavaObject
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    public class LocationChangedEventArgs : EventArgs
    {
        public LocationChangedEventArgs(Location location)
        {
            Location = location;
        }

        public Location Location { get; }
    }

    public class ProviderDisabledEventArgs : EventArgs
    {
        public ProviderDisabledEventArgs(string provider)
        {
        }
    }

    public class ProviderEnabledEventArgs : EventArgs
    {
        public ProviderEnabledEventArgs(string provider)
        {
        }
    }

    public class StatusChangedEventArgs : EventArgs
    {
        public StatusChangedEventArgs(string provider, Availability status, Bundle extras)
        {
        }
    }

    /// <summary>
    /// The device's location providers: the stand-in device has a "gps" and a "network" provider, both enabled, and
    /// no fix yet, so no last location is known and no listener is called until a test fix is given.
    /// </summary>
    public class LocationManager : Java.Lang.Object
    {
        readonly List<string> providers = new List<string> { "gps", "network" };
        readonly Dictionary<ILocationListener, string> listeners = new Dictionary<ILocationListener, string>();

        public IList<string> GetProviders(bool enabledOnly) => new List<string>(providers);

        public bool IsProviderEnabled(string provider) => providers.Contains(provider);

        /// <summary>Both providers meet any criteria here: the first enabled one.</summary>
        public string GetBestProvider(Criteria criteria, bool enabledOnly) => providers[0];

        /// <summary>A fix given to the provider, as a test provider takes one: each listener of that provider hears it.</summary>
        public void SetTestProviderLocation(string provider, Location loc)
        {
            foreach (KeyValuePair<ILocationListener, string> listener in new List<KeyValuePair<ILocationListener, string>>(listeners))
            {
                if (listener.Value == provider)
                {
                    listener.Key.OnLocationChanged(loc);
                }
            }
        }

        public Location GetLastKnownLocation(string provider) => null;

        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            if (!providers.Contains(provider))
            {
                throw new ArgumentException("provider doesn't exist: " + provider);
            }
            listeners[listener] = provider;
        }

        public void RemoveUpdates(ILocationListener listener) => listeners.Remove(listener);
    }
}
