using ZalteDor.Helpers;
using ZalteDor.Helpers.Enums;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Models.Http.Request;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Resources.Texts.Errors;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Services.Interfaces;

namespace ZalteDor.Services.Statics;

/// <summary>
/// A mark without the clock form: same rules as ClockInPage (biometrics, position, geofences),
/// direction "Auto", sent now or kept on the phone.
/// </summary>
public static class FastClockInService
{
    public static void Init() { }

    /// <summary>
    /// True only when the mark reached the server or was stored on the phone; every refusal is
    /// shown to the user here. Callers show the loader and catch.
    /// </summary>
    public static async Task<bool> FastClockIn(string inputId)
    {
        var user = Settings.User;
        if (user.MustClockWhitBiometics && !await BiometricService.AuthenticateAsync())
            return false;

        Location position = null;
        if (!user.HasGeoNever)
        {
            if (await PermissionsHelper.RequestPermission<Permissions.LocationWhenInUse>(PermissionReasons.Location))
                position = await LocationService.GetLocation();

            if (position == null ? user.HasGeoAlways : !LocationService.IsInsideRadius(position))
            {
                BaseContentPage.ShowMessage(ErrorText.NotValidLocation);
                return false;
            }
        }

        var time = await CurrentTimeService.GetTimeZoneOnlineAsync(position);
        var mark = new ClockRequest
        {
            sentido = "Auto",
            geo = position.GetCoordinates(),
            inputs = new ClockInput(inputId),
            hora = time.ToString("yyyyMMddHHmmss")
        };

        bool online = Connectivity.NetworkAccess == NetworkAccess.Internet;
        if (online && !LocalService.IsEmergencyMode)
        {
            // A refusal was already shown by the network service; a timeout turns emergency mode on.
            var response = await ServicesHelpers.GetService<INetworkService>().Get<string, ClockRequest>(mark, Endpoints.mark, true);
            if (!string.IsNullOrEmpty(response))
            {
                BaseContentPage.ShowMessage(HomeText.ClockInSucces_Online);
                return true;
            }
            if (!LocalService.IsEmergencyMode)
                return false;
        }

        // Online here means emergency mode: such marks are stored whatever the user's rights,
        // flagged as not offline.
        if (!online && !user.HasOffline)
        {
            BaseContentPage.ShowMessage(ErrorText.Clock_OfflinePermissions);
            return false;
        }

        await SqliteService.InsertAsync(new ClockRequestOffline(mark) { offline = !online });
        SyncService.CheckConnection();
        BaseContentPage.ShowMessage(HomeText.ClockInSucces_Offline);
        return true;
    }
}
