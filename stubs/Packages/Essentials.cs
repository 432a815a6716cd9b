// Stand-in for Xamarin.Essentials (served 1.8.1 throws on net10): only the members MelneTix calls, answered from StandIn.Device.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Xamarin.Essentials
{
    public enum DistanceUnits
    {
        Kilometers
    }

    public enum GeolocationAccuracy
    {
        Default
    }

    public class Location
    {
        public Location(double latitude, double longitude)
            : this(latitude, longitude, DateTimeOffset.UtcNow)
        {
        }

        public Location(double latitude, double longitude, DateTimeOffset timestamp)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = timestamp;
        }

        public double Latitude { get; }
        public double Longitude { get; }
        public DateTimeOffset Timestamp { get; }

        // Great-circle distance (haversine) on a sphere of the Earth's mean radius.
        public static double CalculateDistance(Location from, Location to, DistanceUnits units)
        {
            double Rad(double degrees) => degrees * Math.PI / 180;
            var dLat = Rad(to.Latitude - from.Latitude);
            var dLon = Rad(to.Longitude - from.Longitude);
            var a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(Rad(from.Latitude)) * Math.Cos(Rad(to.Latitude)) * Math.Pow(Math.Sin(dLon / 2), 2);
            // The units argument is ignored and the result is always in kilometres, whereas
            // Xamarin.Essentials also gives miles.
            return 6371.0 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }
    }

    public record GeolocationRequest(GeolocationAccuracy DesiredAccuracy, TimeSpan Timeout);

    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync()
        {
            var fix = StandIn.Device.LastFix;
            return Task.FromResult(fix == null ? null : new Location(StandIn.Device.Latitude, StandIn.Device.Longitude, fix.Value));
        }

        // No fix (null) when location is off or its permission is refused.
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            // Here a disabled location or a refused permission gives a null location, and the
            // request's accuracy and timeout are ignored, whereas Xamarin.Essentials throws
            // FeatureNotEnabledException or PermissionException.
            if (!StandIn.Device.GpsEnabled || StandIn.Device.StatusOf(Permission.Location) != PermissionStatus.Granted)
            {
                return Task.FromResult<Location>(null);
            }
            return Task.FromResult(StandIn.Device.Fix((latitude, longitude, time) => new Location(latitude, longitude, time)));
        }
    }

    public class Placemark
    {
        public string SubLocality { get; set; }
        public string Locality { get; set; }
        public string PostalCode { get; set; }
        public string AdminArea { get; set; }
        public string CountryName { get; set; }
    }

    // No map data here: the one placemark names the position by its coordinates.
    public static class Geocoding
    {
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude)
        {
            var placemark = new Placemark
            {
                SubLocality = Math.Abs(latitude).ToString("0.0000", CultureInfo.InvariantCulture) + (latitude < 0 ? " S" : " N"),
                Locality = Math.Abs(longitude).ToString("0.0000", CultureInfo.InvariantCulture) + (longitude < 0 ? " W" : " E"),
                PostalCode = string.Empty,
                AdminArea = string.Empty,
                CountryName = string.Empty
            };
            return Task.FromResult<IEnumerable<Placemark>>(new[] { placemark });
        }
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            // This only records the address in StandIn.Device.OpenedUrls, and no browser opens.
            StandIn.Device.OpenUrl(uri);
            return Task.CompletedTask;
        }
    }

    public readonly record struct DevicePlatform(string Name)
    {
        public static DevicePlatform Android => new DevicePlatform("Android");
        public static DevicePlatform iOS => new DevicePlatform("iOS");

        public override string ToString() => Name;
    }

    public readonly record struct DeviceIdiom(string Name)
    {
        public override string ToString() => Name;
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => new DevicePlatform(StandIn.Device.Platform);
        public static string Model => StandIn.Device.Model;
        public static string VersionString => StandIn.Device.OsVersion;
        public static DeviceIdiom Idiom => new DeviceIdiom(StandIn.Device.Idiom);
        public static string Manufacturer => StandIn.Device.Manufacturer;
    }
}
