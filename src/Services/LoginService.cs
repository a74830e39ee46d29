/*
 * Logs in a regular user or a manager, checking the credentials with the server when the device
 * reports internet access and against credentials stored from an earlier online login otherwise.
 * Every path first rejects a missing host, user or password with a message. A successful online
 * user login saves the returned user and either its geofences or an empty geofence table, and a
 * manager login saves the manager through SaveService. A successful offline login sets the shared
 * NetworkService.LoginOffline flag. The online user path falls back to the offline check when the
 * server gives no result and LocalService reports emergency mode.
 */
using System;
using System.Threading.Tasks;
using ZalteDor.Helpers.Enums;
using ZalteDor.Models;
using ZalteDor.Models.Http.Request;
using ZalteDor.Models.Http.Response;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Resources.Texts.Errors;
using ZalteDor.Services.Interfaces;
using ZalteDor.Services.Statics;
using Microsoft.Maui.Networking;

namespace ZalteDor.Services
{
    /// <inheritdoc />
    public class LoginService : ILoginService
    {
        /// <summary>
        /// Injected client that sends every online login request; the offline paths never use it.
        /// </summary>
        private readonly INetworkService networkService;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="networkService">Network service</param>
        public LoginService(INetworkService networkService) => this.networkService = networkService;

        /// <inheritdoc />
        public async Task<bool> LoginUser(UserModel user, bool showError = true)
        {
            // FieldsAreEmpty has already shown the message, so this path only returns false.
            if (FieldsAreEmpty(user))
            {
                return false;
            }

            // Si hay conexión a internet comprobamos el login
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // Connectivity only reports the device's network state, so a server that does not
                // answer still ends here and gives a null response inside LoginUserOnline.
                return await LoginUserOnline(user, showError);
            }

            // No hay conexión a internet
            return await LoginUserOffline(user);
        }

        private async Task<bool> LoginUserOnline(UserModel user, bool showError)
        {
            LoginRequest loginRequest = new(user);

            // Get returns null on a non-success status, on a thrown exception or on a cancelled
            // request, and showError decides whether Get shows the reason.
            LoginResponse response =
                await networkService.Get<LoginResponse, LoginRequest>(loginRequest, Endpoints.login, showError);

            // Si el usuario no existe.
            if (response == null)
            {
                // A cancelled request, including the client's 10 second timeout, turns emergency
                // mode on inside Get, so a stored matching user can still log in offline here.
                if (LocalService.IsEmergencyMode && await LoginUserOffline(user))
                {
                    return true;
                }

                return false;
            }

            // The merged model, not the one typed by the user, is what gets stored.
            UserModel newUserModel = UserModel.FillUserModel(response, user);

            await SaveService.SaveUserAsync(newUserModel);

            if (newUserModel.HasGeofences)
            {
                await SaveService.SaveGeofencesAsync(newUserModel.Geofences);
            }
            else
            {
                // Clearing stops geofences from an earlier login from staying active when the new
                // response has none.
                await SqliteService.ClearAllAsync<GeofenceModel>();
            }

            return true;
        }

        private async Task<bool> LoginUserOffline(UserModel user)
        {
            if (!await VerifyOldUser(user))
            {
                return false;
            }

            // A static flag on NetworkService that nothing here resets. A later online login
            // leaves it set.
            NetworkService.LoginOffline = true;

            return true;
        }

        /// <summary>
        /// Login user manager.
        /// </summary>
        /// <param name="user">User manager.</param>
        /// <returns>if was success or not.</returns>
        public async Task<bool> LoginManager(UserModel user)
        {
            if (FieldsAreEmpty(user))
            {
                return false;
            }

            // Set before the LoginRequest is built so the request carries the manager flag; the
            // caller's object is changed too.
            user.IsManager = true;

            // Si hay conexión a internet comprobamos el login
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                return await LoginOnlineManager(user);
            }

            // No hay conexión a internet
            return LoginOfflineManager(user);
        }

        /// <summary>
        /// Checks manager credentials online only, without saving anything or touching the offline
        /// flag. There is no connectivity check, so with no network the request fails and the
        /// result is false.
        /// </summary>
        public async Task<bool> ValidateManager(UserModel user)
        {
            if (FieldsAreEmpty(user))
            {
                return false;
            }

            user.IsManager = true;

            LoginRequest loginRequest = new(user);

            return await networkService.Get<LoginResponse, LoginRequest>(loginRequest, Endpoints.login, true) != null;
        }

        private async Task<bool> LoginOnlineManager(UserModel user)
        {
            LoginRequest loginRequest = new(user);

            LoginResponse response =
                await networkService.Get<LoginResponse, LoginRequest>(loginRequest, Endpoints.login, true);

            if (response == null)
            {
                return false;
            }

            UserModel newUserModel = UserModel.FillUserModel(response, user);

            // Saving the manager is synchronous, unlike the awaited user save in LoginUserOnline.
            SaveService.SaveManager(newUserModel);

            return true;
        }

        /// <summary>
        /// Offline manager login has no emergency-mode fallback, unlike the user path.
        /// </summary>
        private bool LoginOfflineManager(UserModel user)
        {
            if (!VerifyOldManager(user))
            {
                return false;
            }

            NetworkService.LoginOffline = true;

            return true;
        }

        private static bool FieldsAreEmpty(UserModel user)
        {
            // Only null or empty values fail here; whitespace passes. Later Equals calls on these
            // fields rely on this check.
            bool empty = string.IsNullOrEmpty(user.Host) || string.IsNullOrEmpty(user.User) ||
                         string.IsNullOrEmpty(user.Pass);

            if (empty)
            {
                BaseContentPage.ShowMessage(ErrorText.LoginService_NoCredentials);
            }

            return empty;
        }

        private static async Task<bool> VerifyOldUser(UserModel user)
        {
            // The first stored UserModel is the only record that offline credentials are compared
            // with.
            UserModel oldUserModel = await SqliteService.GetFirstOrDefaultAsync<UserModel>();

            if (oldUserModel == null)
            {
                BaseContentPage.ShowMessage(ErrorText.LoginService_NeverLoginOnline);
                return false;
            }

            // string.Equals is ordinal and case-sensitive, so "Admin" and "admin" do not match. A
            // null stored field makes Equals return false.
            if (!user.Host.Equals(oldUserModel.Host) || !user.User.Equals(oldUserModel.User) ||
                !user.Pass.Equals(oldUserModel.Pass))
            {
                // No se puede autenticar con datos incorrectos
                BaseContentPage.ShowMessage(ErrorText.LoginService__NotSameUser);
                return false;
            }

            // Emergency mode overrides a stored user's missing offline permission. Managers get no
            // such override.
            if (!oldUserModel.HasOffline && !LocalService.IsEmergencyMode)
            {
                BaseContentPage.ShowMessage(ErrorText.LoginService_OfflineDenied);
                return false;
            }

            return true;
        }

        private static bool VerifyOldManager(UserModel user)
        {
            // Compared with the manager that SaveService stores, not with the SQLite user table.
            UserModel oldUserModel = SaveService.GetManager();

            if (oldUserModel == null)
            {
                BaseContentPage.ShowMessage(ErrorText.LoginService_NeverLoginOnline);
                return false;
            }

            if (!user.Host.Equals(oldUserModel.Host) || !user.User.Equals(oldUserModel.User) ||
                !user.Pass.Equals(oldUserModel.Pass))
            {
                // No se puede autenticar con datos incorrectos
                BaseContentPage.ShowMessage(ErrorText.LoginService__NotSameUser);
                return false;
            }

            if (!oldUserModel.HasOffline)
            {
                BaseContentPage.ShowMessage(ErrorText.LoginService_OfflineDenied);
                return false;
            }

            return true;
        }
    }
}
