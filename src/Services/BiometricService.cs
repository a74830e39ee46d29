/*
 * Gates an action behind the device's biometric prompt through Plugin.Fingerprint.
 * AuthenticateAsync checks availability first, and both checks show a user message through
 * BaseContentPage when they fail, so callers only receive a bool.
 */
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using ZalteDor.Resources.Texts.Services;
using ZalteDor.Pages.Views.Base;

namespace ZalteDor.Services
{
    public static class BiometricService
    {

        public static void Init() { }

        public static async Task<bool> AuthenticateAsync()
        {
            // An unavailable sensor returns false before any prompt is shown, and IsAvailableAsync
            // has already displayed the reason.
            if (!await IsAvailableAsync())
                return false;
            var request = new AuthenticationRequestConfiguration
                ("Biometrics", ServicesText.BiometricService_Request);
            var result = await CrossFingerprint.Current.AuthenticateAsync(request);
            if (!result.Authenticated)
            {
                BaseContentPage.ShowMessage(ServicesText.BiometricService_UserNotRecognized);
            }
            return result.Authenticated;
        }

        private static async Task<bool> IsAvailableAsync()
        {
            var result = await CrossFingerprint.Current.IsAvailableAsync();
            if (!result)
            {
                BaseContentPage.ShowMessage(ServicesText.BiometricService_BiometricNotAvaible);
            }
            return result;
        }

    }
}
