using ZalteDor.Helpers;

namespace ZalteDor.Services.Statics;

/// <summary>
/// Content of the QR card: the user's card id and the moment it was made, so each refresh shows a new code.
/// </summary>
public static class QrCodeService
{
    public static string GenerateQrCode() => $"{Settings.User.IdCard};{DateTime.Now:yyyyMMddHHmmss}";
}
