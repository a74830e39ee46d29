// Stands in for Android.Speech of Mono.Android: the recognizer hears what AndroidHost.Phone.Say gives it.
using Android.OS;
using AndroidHost;

namespace Android.Speech
{
    public enum SpeechRecognizerError
    {
        NetworkTimeout = 1, Network = 2, Audio = 3, Server = 4, Client = 5, SpeechTimeout = 6, NoMatch = 7, RecognizerBusy = 8, InsufficientPermissions = 9
    }

    public interface IRecognitionListener
    {
        void OnBeginningOfSpeech();
        void OnBufferReceived(byte[] buffer);
        void OnEndOfSpeech();
        void OnError(SpeechRecognizerError error);
        void OnEvent(int eventType, Bundle @params);
        void OnPartialResults(Bundle partialResults);
        void OnReadyForSpeech(Bundle @params);
        void OnResults(Bundle results);
        void OnRmsChanged(float rmsdB);
    }

    public static class RecognizerIntent
    {
        public const string ActionRecognizeSpeech = "android.speech.action.RECOGNIZE_SPEECH";
        public const string ExtraLanguagePreference = "android.speech.extra.LANGUAGE_PREFERENCE";
        public const string ExtraLanguage = "android.speech.extra.LANGUAGE";
        public const string ExtraLanguageModel = "android.speech.extra.LANGUAGE_MODEL";
        public const string LanguageModelFreeForm = "free_form";
        public const string ExtraCallingPackage = "calling_package";
        public const string ExtraPartialResults = "android.speech.extra.PARTIAL_RESULTS";
    }

    public sealed class SpeechRecognizer : Java.Lang.Object
    {
        public const string ResultsRecognition = "results_recognition";
        IRecognitionListener listener;
        bool partials;
        SpeechRecognizer() { }

        /// <summary>
        /// Ignores the context and binds to no service, unlike Android's, which connects the
        /// recognizer to the device's speech recognition service.
        /// </summary>
        public static SpeechRecognizer CreateSpeechRecognizer(Android.Content.Context context) => new();
        /// <summary>
        /// Always true in this stub; Android's answers whether a speech recognition service is
        /// installed on the device.
        /// </summary>
        public static bool IsRecognitionAvailable(Android.Content.Context context) => true;
        public void SetRecognitionListener(IRecognitionListener listener) => this.listener = listener;

        public void StartListening(Android.Content.Intent intent)
        {
            partials = intent.Extras.GetValueOrDefault(RecognizerIntent.ExtraPartialResults) is true;
            Phone.Listening = this;
            listener?.OnReadyForSpeech(new Bundle());
        }

        public void StopListening() { if (Phone.Listening == this) Phone.Listening = null; }
        public void Destroy() { StopListening(); listener = null; }

        /// <summary>Hears text: partial results word by word (if asked for), then the final result; no text ends in a speech timeout.</summary>
        internal void Hear(string text)
        {
            StopListening();
            var l = listener;
            if (l == null) return;
            var words = (text ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) { l.OnError(SpeechRecognizerError.SpeechTimeout); return; }
            l.OnBeginningOfSpeech();
            for (int i = 1; partials && i <= words.Length; i++) l.OnPartialResults(Results(string.Join(' ', words[..i])));
            l.OnEndOfSpeech();
            l.OnResults(Results(string.Join(' ', words)));
        }

        static Bundle Results(string text)
        {
            var b = new Bundle();
            b.PutStringArrayList(ResultsRecognition, new List<string> { text });
            return b;
        }
    }
}
