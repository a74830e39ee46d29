/*
 * Implements Android's IRecognitionListener and forwards only errors, partial results and final
 * results to three delegates. Each result bundle is reduced to its first candidate, and all the
 * other callbacks are empty.
 */
using Android.OS;
using Android.Speech;

namespace ZalteDor.Platforms.Android.Classes
{
    /// <summary>
    /// Hands the recognizer's callbacks to SpeechToTextImplementation: the best guess of each partial
    /// and final result, and errors.
    /// </summary>
    public class SpeechRecognitionListener : Java.Lang.Object, IRecognitionListener
    {
        /// <summary>
        /// A delegate left unset turns its callback into a no-op.
        /// </summary>
        public Action<SpeechRecognizerError> Error { get; set; }
        public Action<string> PartialResults { get; set; }
        public Action<string> Results { get; set; }

        public void OnBeginningOfSpeech() { }
        public void OnBufferReceived(byte[] buffer) { }
        public void OnEndOfSpeech() { }
        public void OnError(SpeechRecognizerError error) => Error?.Invoke(error);
        public void OnEvent(int eventType, Bundle @params) { }
        public void OnPartialResults(Bundle partialResults) => PartialResults?.Invoke(BestResult(partialResults));
        public void OnReadyForSpeech(Bundle @params) { }
        public void OnResults(Bundle results) => Results?.Invoke(BestResult(results));
        public void OnRmsChanged(float rmsdB) { }

        /// <summary>
        /// The first string of the recognition list is taken. A null bundle, a missing list or an
        /// empty list gives null.
        /// </summary>
        static string BestResult(Bundle bundle) => bundle?.GetStringArrayList(SpeechRecognizer.ResultsRecognition)?.FirstOrDefault();
    }
}
