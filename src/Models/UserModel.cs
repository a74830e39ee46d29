/*
 * Holds the signed-in user: observable user, host and pass fields plus permission and geolocation
 * flags. FillUserModel copies a LoginResponse onto an existing UserModel and turns each funciones
 * string into a flag. It then reads options for geofences, SE mode and the employee list, and
 * writes SE mode to both Settings and Preferences and the employees to SettingsManager.Workers.
 * The switch only sets flags and never clears them, so any flag already true on the passed user
 * stays true.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Storage;
using ZalteDor.Helpers;
using ZalteDor.Models.Http.Response;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace ZalteDor.Models
{
    public partial class UserModel : ObservableObject
    {
        /// <summary>
        /// The toolkit generates User, Host and Pass properties that raise change notifications;
        /// assigning these public fields directly bypasses those notifications.
        /// </summary>
        [ObservableProperty]
        public string user;

        [ObservableProperty]
        public string host;

        [ObservableProperty]
        public string pass;

        public string Name{ get; set; }

        public string IdCard { get; set; }

        public string Id_User { get; set; }

        public bool MustChangePassword { get; set; }

        public bool IsManager { get; set; }

        public bool HasInOut { get; set; }

        public bool HasOffline { get; set; }

        public bool CanChangePassword { get; set; }

        public bool CanMarkWhitVirtualCard { get; set; }

        public bool MustClockWhitBiometics { get; set; }

        public bool CannotSign { get; set; }

        public bool CannotClock { get; set; }

        public bool CannotSeeClocks { get; set; }

        public bool CannotSeeCalendar { get; set; }

        public bool CannotSeeDocuments { get; set; }

        public bool CannotSeePlanifications { get; set; }

        public bool CannotChangeClocks { get; set; }

        public bool HasGeofences { get; set; }

        public bool HasGeoAlways { get; set; }

        public bool HasGeoIfPossible { get; set; }

        /// <summary>
        /// Starts as true and is cleared by either geoAlways or geoIfPossible; if neither function
        /// is present, it stays true.
        /// </summary>
        public bool HasGeoNever { get; set; } = true;

        /// <summary>
        /// Marked Ignore for SQLite, so geofences are not stored in the user row; the list starts
        /// empty.
        /// </summary>
        [Ignore]
        public List<GeofenceModel> Geofences { get; set; } = new List<GeofenceModel>();

        public UserModel()
        {
        }

        public static UserModel FillUserModel(LoginResponse loginResponse, UserModel user)
        {
            user.Name = loginResponse.nombre;
            user.Id_User = loginResponse.id_user;
            user.IdCard = loginResponse.card;
            user.MustChangePassword = loginResponse.changePassword;

            // foreach throws if funciones is null. Unknown strings fall to default and are
            // skipped, and a repeated string sets the same flag again.
            foreach (string function in loginResponse.funciones)
            {
                switch (function)
                {
                    case "noEditClockings":
                        user.CannotChangeClocks = true;
                        break;
                    case "noPlannings":
                        user.CannotSeePlanifications = true;
                        break;
                    case "virtualCard":
                        user.CanMarkWhitVirtualCard = true;
                        break;
                    case "inout":
                        user.HasInOut = true;
                        break;
                    case "changePassword":
                        user.CanChangePassword = true;
                        break;
                    case "noClockings":
                        user.CannotSeeClocks = true;
                        break;
                    case "noCalendar":
                        user.CannotSeeCalendar = true;
                        break;
                    case "noDocuments":
                        user.CannotSeeDocuments = true;
                        break;
                    case "offline":
                        user.HasOffline = true;
                        break;
                    case "noMark":
                        user.CannotClock = true;
                        break;
                    // Both spellings set the same biometric flag.
                    case "biolock":
                    case "biolocked":
                        user.MustClockWhitBiometics = true;
                        break;
                    // geoAlways and geoIfPossible can both be present, in which case both flags
                    // end up true.
                    case "geoAlways":
                        user.HasGeoAlways = true;
                        user.HasGeoNever = false;
                        break;
                    case "geoIfPossible":
                        user.HasGeoIfPossible = true;
                        user.HasGeoNever = false;
                        break;
                    default:
                        break;
                }
            }

            // A null or empty options dictionary takes the else branch, which clears HasGeofences
            // and turns SE mode off.
            if (loginResponse.options?.Count > 0)
            {
                // The value is parsed again as JSON from its ToString text. A null value, invalid
                // JSON or a null list throws inside the try and sets HasGeofences to false.
                // Without this key, HasGeofences keeps whatever value it had.
                if (loginResponse.options.TryGetValue("geofenceCoordinates", out object geofenceCoordinates))
                {
                    try
                    {
                        var coordinates = JsonConvert.DeserializeObject<List<GeofenceModel>>(geofenceCoordinates.ToString());
                        // An empty array reports no geofences but leaves the existing Geofences
                        // list in place.
                        if (coordinates.Count > 0)
                        {
                            user.Geofences = coordinates;
                            user.HasGeofences = true;
                        }
                        else
                        {
                            user.HasGeofences = false;
                        }
                    }
                    catch (Exception)
                    {
                        user.HasGeofences = false;
                    }
                }

                // SE mode depends only on whether the key is present, not on its value. It turns
                // off planifications, signing and documents, and sets HasGeofences true with an
                // empty list, overriding the result of the geofenceCoordinates step above.
                if (loginResponse.options.ContainsKey("seVersion"))
                {
                    Settings.IsSEVersion = true;
                    // Also written to Preferences, the MAUI key-value store on the device,
                    // alongside the in-memory Settings flag.
                    Preferences.Set("IsSEVersion", true);

                    user.CannotSeePlanifications = true;
                    user.CannotSign = true;
                    user.CannotSeeDocuments = true;
                    user.HasGeofences = true;
                    user.Geofences = new List<GeofenceModel>();
                }
                else
                {
                    Settings.IsSEVersion = false;
                    Preferences.Set("IsSEVersion", false);
                }

                // Replaces SettingsManager.Workers with a new list, and each array item is turned
                // back into text and parsed as a WorkerModel. Parse errors here are not caught and
                // reach the caller. Without the key, the previous Workers list is kept.
                if (loginResponse.options.ContainsKey("employees"))
                {
                    SettingsManager.Workers = new List<WorkerModel>();

                    var values = JsonConvert.DeserializeObject<List<object>>(loginResponse.options["employees"].ToString());
                    foreach (var value in values)
                    {
                        var worker = JsonConvert.DeserializeObject<WorkerModel>(value.ToString());
                        SettingsManager.Workers.Add(worker);
                    }
                }
            }
            else
            {
                user.HasGeofences = false;
                Settings.IsSEVersion = false;
                Preferences.Set("IsSEVersion", false);
            }

            return user;
        }
    }
}
