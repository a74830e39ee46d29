/*
 * Login request body built from a UserModel plus device details: platform, app version, OS
 * version, UI language and a device id. A null user leaves every field null, options included. The
 * options dictionary carries the user's IsManager value under "manager". The constructor never
 * sets country.
 */
using ZalteDor.Helpers.Dependencies;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using System.Collections.Generic;
using System.Globalization;

namespace ZalteDor.Models.Http.Request
{
    public class LoginRequest
    {
        public string? empresa { get; set; }
        public string? usuario { get; set; }
        public string? clave { get; set; }
        public string? device_id { get; set; }
        public string? app_version { get; set; }
        public string? device_version { get; set; }
        public string? country { get; set; }
        public string? language { get; set; }
        public string? platform { get; set; }
        public Dictionary<string, object>? options { get; set; }

        public LoginRequest(UserModel? user)
        {
            if (user == null)
                return;

            this.empresa = user.Host;
            this.usuario = user.User;
            this.clave = user.Pass;

            this.platform = DeviceInfo.Platform.ToString();
            this.app_version = VersionTracking.CurrentVersion;
            this.device_version = DeviceInfo.VersionString;
            // Two-letter ISO code of the current UI culture, for example "es" for a Spanish
            // interface.
            this.language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            this.device_id = GetDeviceInfo.GetDeviceID();

            options = new Dictionary<string, object>();

            options["manager"] = user.IsManager;
        }
    }
}
