using Newtonsoft.Json;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Helpers.Enums;
using ZalteDor.Models.Http.Request;
using ZalteDor.Models.Http.Response;
using ZalteDor.Services.Interfaces;

namespace ZalteDor.Services.Statics;

/// <summary>
/// Loads the incidences, shifts and counters of the session, the manager's workers, and sends the
/// marks kept on the phone while offline.
/// </summary>
public static class SyncService
{
    private static bool isSyncingOffline;
    private static bool connectivityHooked;

    private static INetworkService Network => ServicesHelpers.GetService<INetworkService>();

    public static Task Sync(bool isLogin = false) => LoadLists(new IdUserRequest(Settings.User.Id_User, isLogin));

    public static Task SyncWorkerInputsAndShifts(string workerId) => LoadLists(new IdUserRequest(workerId, true));

    private static async Task LoadLists(IdUserRequest request)
    {
        var inputs = Network.Get<InputResponse, IdUserRequest>(request, Endpoints.inputs);
        var shifts = Network.Get<ShiftResponse, IdUserRequest>(request, Endpoints.days);
        var counters = Network.Get<CounterResponse, IdUserRequest>(request, Endpoints.counters);

        if ((await inputs)?.inputs is { } inputLists)
            Settings.InputsList = inputLists.Where(x => x.lista != null).SelectMany(x => x.lista).ToList();
        if ((await shifts)?.jornadas is { } shiftList)
            Settings.ShiftsList = shiftList;
        if ((await counters)?.datos is { } counterList)
            Settings.CountersList = counterList;
    }

    public static async Task SyncWorkers()
    {
        var response = await Network.Get<WorkerResponse, WorkerRequest>(new()
        {
            id_user = Settings.User.Id_User.ToInt(),
            filter = new()
        }, Endpoints.employees);

        if (response?.resultado == null) return;

        SettingsManager.Workers = response.resultado
            .Select(x => JsonConvert.DeserializeObject<WorkerModel>(x.ToString()))
            .ToList();
    }

    /// <summary>
    /// Sends each stored offline mark and deletes the rows the server took.
    /// </summary>
    public static async Task SyncOffline()
    {
        if (isSyncingOffline) return;
        isSyncingOffline = true;
        try
        {
            foreach (var row in await SqliteService.GetAllAsync<ClockRequestOffline>())
            {
                var result = await Network.Get<string, ClockRequest>(new ClockRequest(row), Endpoints.mark);
                if (result == null) return;
                await SqliteService.DeleteAsync(row);
                Settings.UserHasDoLogoutClocks = true;
                Settings.UserHasDoLogoutCalendar = true;
            }
        }
        finally
        {
            isSyncingOffline = false;
        }
    }

    /// <summary>
    /// After the first login of an auto-login start the lists are loaded and offline marks sent.
    /// </summary>
    public static async Task NeedSync()
    {
        if (!App.NeedSincronize) return;
        App.NeedSincronize = false;
        await Sync();
        await SyncOffline();
    }

    /// <summary>
    /// Sends the offline marks now when online, and again whenever the connection comes back.
    /// </summary>
    public static void CheckConnection()
    {
        if (!connectivityHooked)
        {
            connectivityHooked = true;
            Connectivity.ConnectivityChanged += (_, e) =>
            {
                if (e.NetworkAccess == NetworkAccess.Internet) _ = SyncOffline();
            };
        }

        if (Connectivity.NetworkAccess == NetworkAccess.Internet) _ = SyncOffline();
    }
}
