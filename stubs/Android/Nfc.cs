// Stands in for Android.Nfc of Mono.Android: the phone's NFC adapter in reader mode (AndroidHost.Phone.TagReader holds the callback).
using AndroidHost;

namespace Android.Nfc
{
    [Flags]
    public enum NfcReaderFlags { NfcA = 0x1, NfcB = 0x2, NfcF = 0x4, NfcV = 0x8, NfcBarcode = 0x10, SkipNdefCheck = 0x80, NoPlatformSounds = 0x100 }

    public sealed class Tag : Java.Lang.Object { }

    public sealed class NfcAdapter : Java.Lang.Object
    {
        public const string ActionTagDiscovered = "android.nfc.action.TAG_DISCOVERED";
        NfcAdapter() { }
        /// <summary>
        /// Always returns an adapter, unlike Android, which gives null on a device without NFC.
        /// </summary>
        public static NfcAdapter GetDefaultAdapter(Android.Content.Context context) => new();
        public void EnableReaderMode(Android.App.Activity activity, IReaderCallback callback, NfcReaderFlags flags, Android.OS.Bundle extras) => Phone.TagReader = callback;
        public void DisableReaderMode(Android.App.Activity activity) => Phone.TagReader = null;

        public interface IReaderCallback
        {
            void OnTagDiscovered(Tag tag);
        }
    }
}
