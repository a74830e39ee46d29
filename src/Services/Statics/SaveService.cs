using Newtonsoft.Json;
using ZalteDor.Helpers;
using ZalteDor.Models;

namespace ZalteDor.Services.Statics;

/// <summary>
/// Keeps the logged-in user (one SQLite row), the geofences and the manager account, and makes
/// the saved one the session's Settings.User.
/// </summary>
public static class SaveService
{
    private const string MANAGER = "manager_model";

    public static async Task SaveUserAsync(UserModel user)
    {
        await SqliteService.ClearAllAsync<UserModel>();
        await SqliteService.InsertAsync(user);
        Settings.User = user;
    }

    public static async Task SaveGeofencesAsync(List<GeofenceModel> geofences)
    {
        await SqliteService.ClearAllAsync<GeofenceModel>();
        await SqliteService.InsertAllAsync(geofences);
        Settings.GeofencesList = geofences.ToList();
    }

    public static void SaveManager(UserModel manager)
    {
        Preferences.Set(MANAGER, JsonConvert.SerializeObject(manager));
        Settings.User = manager;
    }

    public static UserModel GetManager()
    {
        var json = Preferences.Get(MANAGER, string.Empty);
        return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<UserModel>(json);
    }
}
