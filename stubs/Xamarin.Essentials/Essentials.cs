// Stand-in for the GPS and device-info parts of the Xamarin.Essentials package (the real package
// only throws off a phone). Only what the app calls: Geolocation.GetLocationAsync(GeolocationRequest),
// GetLastKnownLocationAsync(), GeolocationRequest, GeolocationAccuracy, Location, DeviceInfo.Platform
// (always Android) and the three exceptions the app catches.
//
// Settings:
//   PHONE_GPS (environment variable) - the position as "lat,lng" with a dot as decimal separator
//     (default "19.0760,72.8777"). A value that is not two numbers throws FormatException.
//   PHONE_GPS_MOCK (environment variable) - "1" (or "true") marks the position IsFromMockProvider.
//   Geolocation.LocationOverride (static Location, for tests) - when set, returned instead of the
//     variables; null goes back to them.
//   Geolocation.ErrorOverride (static Exception, for tests) - when set, both Get...Async calls
//     throw it (e.g. new FeatureNotEnabledException("Location services are not enabled on device.")).
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy
    {
        Default = 0,
        Lowest = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy)
        {
            DesiredAccuracy = accuracy;
        }

        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public bool IsFromMockProvider { get; set; }
    }

    public static class Geolocation
    {
        public const string DefaultPosition = "19.0760,72.8777";

        /// <summary>When set, the position returned instead of PHONE_GPS / PHONE_GPS_MOCK.</summary>
        public static Location LocationOverride { get; set; }

        /// <summary>When set, thrown by every location request.</summary>
        public static Exception ErrorOverride { get; set; }

        public static Task<Location> GetLocationAsync(GeolocationRequest request) => Task.FromResult(Current());

        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Current());

        private static Location Current()
        {
            if (ErrorOverride != null) throw ErrorOverride;

            var fixedLocation = LocationOverride;
            if (fixedLocation != null)
            {
                return fixedLocation;
            }

            var text = Environment.GetEnvironmentVariable("PHONE_GPS");
            if (string.IsNullOrWhiteSpace(text)) text = DefaultPosition;
            var parts = text.Split(',');
            if (parts.Length != 2 ||
                !double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var lat) ||
                !double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var lng))
            {
                throw new FormatException("PHONE_GPS must be \"lat,lng\", e.g. \"" + DefaultPosition + "\"; got \"" + text + "\".");
            }

            var mock = (Environment.GetEnvironmentVariable("PHONE_GPS_MOCK") ?? "").Trim();
            return new Location(lat, lng)
            {
                IsFromMockProvider = mock == "1" || mock.Equals("true", StringComparison.OrdinalIgnoreCase),
            };
        }

    }

    public class DevicePlatform
    {
        readonly string name;

        DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public override string ToString() => name;
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message) : base(message) { }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message) { }
    }
}
