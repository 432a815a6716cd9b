/*
 * Supplies device location to the app. It checks whether the GPS provider is on, fetches a
 * position as latitude, longitude and time, turns coordinates into a one-line address, and can
 * prompt the user to enable location. GetCurrentLocation reuses the last known fix when it is
 * recent enough and otherwise requests a fresh one, and its DTO is what GetAddress takes. Every
 * member except GetCurrentLocation catches its errors, so callers see false, null or nothing
 * instead of an exception.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Locations;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Calnetro.Core.Core;
using Calnetro.Core.Core.Dto;
using Xamarin.Essentials;
using ILocationService = MelneTix.Core.Location.ILocationService;
using MvvmCross.Platforms.Android;

namespace MelneTix.Droid.Location {
    public class LocationService : ILocationService {
        public LocationService() {
            // Cached fixes older than 600 seconds are replaced by a fresh request in
            // GetCurrentLocation.
            AllowedLocationAgeInSeconds = 600;
        }
        public int AllowedLocationAgeInSeconds {
            get; set;
        }

        public bool IsLocationServicesEnabled {
            get {
                try {
                    // Any failure while resolving the top activity or its LocationManager goes to
                    // ExceptionHandler, and the property then reads false.
                    var mvxCurrentTopActivity = Resolver.CurrentResolver.Resolve<IMvxAndroidCurrentTopActivity>();
                    var currentActivity = mvxCurrentTopActivity.Activity;
                    var manager = LocationManager.FromContext(currentActivity);
                    var isProviderEnabled = manager.IsProviderEnabled(LocationManager.GpsProvider);
                    // Only the GPS provider is checked, so location from the network provider
                    // alone counts as off.
                    return manager?.IsProviderEnabled(LocationManager.GpsProvider) == true;
                }
                catch (Exception ex) {
                    Calnetro.Core.ExceptionHandling.ExceptionHandler.HandleException(ex, null, true);
                }

                return false;
            }
        }

        public async Task<AuditInfoDto> GetCurrentLocation() {
            var location = await Geolocation.GetLastKnownLocationAsync();

            if (location != null) {
                var fixTime = location.Timestamp.DateTime.ToUTCKind();
                var present = DateTime.UtcNow;
                var ts = present - fixTime;
                // With the default of 600, a fix 300 seconds old is kept and a fix 900 seconds old
                // triggers a new request.
                if (ts.TotalSeconds <= AllowedLocationAgeInSeconds) {
                    location = location;
                }
                else {
                    // The fresh request uses default accuracy with a 60-second timeout.
                    var request = new GeolocationRequest(GeolocationAccuracy.Default, TimeSpan.FromSeconds(60));
                    location = await Geolocation.GetLocationAsync(request);
                }
            }
            else {
                // The same fresh request is used when the device has no cached fix at all.
                var request = new GeolocationRequest(GeolocationAccuracy.Default, TimeSpan.FromSeconds(60));
                location = await Geolocation.GetLocationAsync(request);
            }

            // When neither path yields a location, the caller gets null instead of a DTO.
            if (location == null)
                return null;

            // Date is taken from the fix's local time passed through ToUTCKind, not from the UTC
            // fix time used in the age check.
            return new AuditInfoDto {
                Latitude = location.Latitude,
                Longitude = location.Longitude,
                Date = location.Timestamp.LocalDateTime.ToUTCKind(),
            };
        }

        public async Task<string> GetAddress(AuditInfoDto location) {
            try {
                var latitude = location.Latitude;
                var longitude = location.Longitude;
                var address = string.Empty;

                // Any exception from reverse geocoding makes the method return null, while finding
                // no placemark returns an empty string.
                var placemarks = await Geocoding.GetPlacemarksAsync(latitude, longitude);

                var placemark = placemarks?.FirstOrDefault();

                if (placemark != null) {
                    // Parts are joined with ", " as they are, so a missing part leaves an empty
                    // slot between commas.
                    address = placemark.SubLocality + ", " + placemark.Locality + ", " + placemark.PostalCode + ", " + placemark.AdminArea + ", " + placemark.CountryName;
                }

                return address;
            }
            catch (Exception e) { return null; }
        }

        /// <summary>
        /// Runs a Play Services location-settings check. When the status says the user can resolve
        /// it, this shows the system dialog on the current activity. The dialog's outcome is not
        /// reported to the caller.
        /// </summary>
        public async Task TurnOnGps() {
            try {
                GoogleApiClient googleApiClient = new GoogleApiClient.Builder(Utilities.Helper.CurrentActivity).AddApi(Android.Gms.Location.LocationServices.API).Build();
                googleApiClient.Connect();
                var locationRequest = LocationRequest.Create();
                locationRequest.SetPriority(104);
                // Intervals are in milliseconds: updates every 10 seconds, no faster than every 5.
                locationRequest.SetInterval(10000);
                locationRequest.SetFastestInterval(5000);

                LocationSettingsRequest.Builder builder = new LocationSettingsRequest.Builder().AddLocationRequest(locationRequest);

                builder.SetAlwaysShow(false);
                var result = await Android.Gms.Location.LocationServices.SettingsApi.CheckLocationSettingsAsync(googleApiClient, builder.Build());
                // The client is disconnected as soon as the check returns, before any resolution
                // dialog appears.
                googleApiClient.Disconnect();
                const int RESOLVABLE_ERROR_CODE = 6;
                var status = result.Status;

                // Any other status code, including success, ends here without action; the dialog's
                // answer reaches the activity under request code 0.
                if (status.StatusCode == RESOLVABLE_ERROR_CODE) {
                    status.StartResolutionForResult(Utilities.Helper.CurrentActivity, 0);
                }
            }
            catch (Exception e) {
            }
        }

        /// <summary>
        /// Opens the system location settings screen from the current activity and ignores any
        /// failure.
        /// </summary>
        public void NavigateToSettingPage() {
            try {
                Android.Content.Intent intent = new Android.Content.Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                Utilities.Helper.CurrentActivity.StartActivity(intent);
            }
            catch (Exception e) {
            }
        }
    }
}
