using ZalteDor.Interfaces;
using Android.Nfc;
using System;
using Android.Speech;
using Microsoft.Maui.ApplicationModel;

namespace ZalteDor.Platforms.Android.Classes
{
    /// <summary>
    /// Derives from Java.Lang.Object so Android can call it as a reader-mode callback.
    /// </summary>
    public class CallBack : Java.Lang.Object, global::Android.Nfc.NfcAdapter.IReaderCallback
    {
        /// <summary>
        /// Callback cuando un dispositivo NFC es detectado
        /// </summary>
        /// <param name="tag">Información del dispositivo NFC</param>
        public void OnTagDiscovered(Tag? tag) { }


    }
}
