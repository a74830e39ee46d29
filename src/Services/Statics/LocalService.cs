using ZalteDor.Pages.Views.Base;
using ZalteDor.Resources.Texts.Services;

namespace ZalteDor.Services.Statics;

/// <summary>
/// Emergency mode: on while the server does not answer in time, so marks are kept on the phone
/// and the stored user may log in offline.
/// </summary>
public static class LocalService
{
    public static bool IsEmergencyMode { get; private set; }

    public static void EnableEmergencyMode()
    {
        if (IsEmergencyMode) return;
        IsEmergencyMode = true;
        BaseContentPage.ShowMessage(ServicesText.LocalModeEnabled);
    }

    public static void DisableEmergencyMode()
    {
        if (!IsEmergencyMode) return;
        IsEmergencyMode = false;
        BaseContentPage.ShowMessage(ServicesText.LocalModeDisabled);
    }
}
