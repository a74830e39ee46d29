/*
 * Logs in users and managers and validates a manager, and each call returns a success flag.
 */
using ZalteDor.Models;

namespace ZalteDor.Services.Interfaces;

public interface ILoginService
{
    Task<bool> LoginUser(UserModel user, bool showError = true);

    Task<bool> ValidateManager(UserModel user);

    Task<bool> LoginManager(UserModel user);
}
