using System.Globalization;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Enums;
using ZalteDor.Models.Http.Response;
using ZalteDor.Services.Interfaces;

namespace ZalteDor.Services.Statics;

/// <summary>
/// The time a mark carries: the server's clock (gmt) when online, else the phone's.
/// </summary>
public static class CurrentTimeService
{
    public static void Init() { }

    /// <summary>
    /// The server's local time; the position is accepted for a zone lookup the server does not
    /// need. Offline, or on a bad answer, the phone's time.
    /// </summary>
    public static async Task<DateTime> GetTimeZoneOnlineAsync(Location position)
    {
        if (Connectivity.NetworkAccess != NetworkAccess.Internet || LocalService.IsEmergencyMode)
            return DateTime.Now;

        var response = await ServicesHelpers.GetService<INetworkService>().Get<GMTResponse>(Endpoints.gmt);
        return DateTime.TryParseExact(response?.hora, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var time)
            ? time
            : DateTime.Now;
    }
}
