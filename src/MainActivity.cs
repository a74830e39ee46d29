/*
 * Android launcher activity, locked to portrait, that sets up the fingerprint plugin and the NFC
 * adapter when created. NFC reader mode is switched on in OnResume and off in OnPause, so tags are
 * read only while the activity is in the foreground, and tag-discovered intents are dropped.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Nfc;
using Android.OS;
using Plugin.Fingerprint;
using ZalteDor.Platforms.Android.Classes;

namespace ZalteDor
{
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : MauiAppCompatActivity
    {
        NfcAdapter nfcAdapter;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Gives the fingerprint plugin this activity as the one to show its prompts on.
            CrossFingerprint.SetCurrentActivityResolver(() => this);
            // Null on devices without NFC, which is why the calls below use ?.
            nfcAdapter = NfcAdapter.GetDefaultAdapter(this);
        }

        protected override void OnPause()
        {
            base.OnPause();
            nfcAdapter?.DisableReaderMode(this);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Tags of every listed technology go to CallBack, with no system sound and no NDEF
            // probing. Null means no extra reader options.
            nfcAdapter?.EnableReaderMode(this, new CallBack(), NfcReaderFlags.NfcA | NfcReaderFlags.NfcB | NfcReaderFlags.NfcF | NfcReaderFlags.NfcV | NfcReaderFlags.NfcBarcode | NfcReaderFlags.NoPlatformSounds | NfcReaderFlags.SkipNdefCheck, null);
        }

        protected override void OnNewIntent(Intent intent)
        {
            // A tag-discovered intent returns early, so the base class never processes it.
            if (NfcAdapter.ActionTagDiscovered.Equals(intent.Action))
            {
                return;
            }
            base.OnNewIntent(intent);
        }
    }
}
