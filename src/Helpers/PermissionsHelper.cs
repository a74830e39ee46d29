/*
 * Asks the user for a MAUI runtime permission and, when it is refused, explains why in an alert on
 * the current page, with text chosen by a PermissionReasons value. RequestPermission checks the
 * status first and returns true at once if it is already granted. Otherwise it requests the
 * permission and, on refusal, shows either a rationale alert or an alert that offers the app
 * settings. It returns true only when the permission ends up granted. RequestNfcPermissions
 * separately asks the current Android activity for the NFC permission.
 */
using ZalteDor.Helpers.Enums;
using ZalteDor.Resources.Texts.Errors;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using System;
using System.Threading.Tasks;
using Debug = System.Diagnostics.Debug;
using Settings = ZalteDor.Helpers.Settings;

namespace ZalteDor.Helpers
{
    public static class PermissionsHelper
    {
        /// <summary>
        /// Alert texts set by the switch in RequestPermission for the reason of the call in
        /// progress and read later in that same call.
        /// </summary>
        private static string DialogText;
        private static string RationaleText;
        public static async Task<bool> RequestPermission<TPermission>(PermissionReasons reason) where TPermission : Permissions.BasePermission, new()
        {
            var status = await Permissions.CheckStatusAsync<TPermission>();

            if (status == PermissionStatus.Granted)
            {
                return true;
            }

            switch (reason)
            {
                case PermissionReasons.Bluetooth:
                    DialogText = ErrorText.Permissions_BleDenied;
                    RationaleText = ErrorText.Permissions_BleDenied_GoSettingsText;
                    break;
                case PermissionReasons.LocationBluetooth:
                    DialogText = ErrorText.Permissions_LocationDenied_BLE;
                    RationaleText = ErrorText.Permissions_LocationDenied_GoSettingsText;
                    break;
                case PermissionReasons.Location:
                    DialogText = ErrorText.Permissions_LocationDenied;
                    RationaleText = ErrorText.Permissions_LocationDenied_GoSettingsText;
                    break;
                case PermissionReasons.Pdf:
                    DialogText = ErrorText.Permissions_StorageDenied;
                    RationaleText = ErrorText.Permissions_StorageDenied_GoSettingsText;
                    break;
                case PermissionReasons.OpenFiles:
                    DialogText = ErrorText.Permissions_StorageDeniedFile;
                    RationaleText = ErrorText.Permissions_StorageDenied_GoSettingsTextFile;
                    break;
                // Any other reason leaves both texts empty, so the alerts still appear but with an
                // empty message.
                default:
                    DialogText = string.Empty;
                    RationaleText = string.Empty;
                    break;

            }

            status = await Permissions.RequestAsync<TPermission>();

            if (status == PermissionStatus.Granted)
            {
                return true;
            }

            // When ShouldShowRationale is true, only an informational alert with the rationale
            // text is shown. Otherwise a two-button alert lets the user open the app's settings
            // page.
            if (Permissions.ShouldShowRationale<TPermission>())
            {
                await (Settings.BasePage as Pages.Views.Base.BaseContentPage)
                    .DisplayAlert(ErrorText.Permissions_Denied_Title,
                       RationaleText,
                       "Ok");

                return false;
            }
            else if (await ((Settings.BasePage as Pages.Views.Base.BaseContentPage)
                        .DisplayAlert(ErrorText.Permissions_Denied_Title,
                        DialogText,
                        ErrorText.Permissions_Denied_GoSettingsButton,
                        "Cancel")))
            {
                // Opens the app's page in the system settings. The method still returns false,
                // because the permission is not granted at this point.
                AppInfo.ShowSettingsUI();
            }
            
            return false;
        }

        public static void RequestNfcPermissions()
        {
            try
            {
                // Uses request code 1 and does not wait for or report the user's answer. Any
                // exception thrown here is caught and ignored.
                AndroidX.Core.App.ActivityCompat.RequestPermissions(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity, new[] { Android.Manifest.Permission.Nfc }, 1);
            }
            catch
            {
            }
        }
    }
}
