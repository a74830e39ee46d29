/*
 * Provides Android speech-to-text behind ISpeechToText. Listen creates a platform recognizer and
 * attaches a listener whose callbacks complete a TaskCompletionSource, then waits on it. Partial
 * hypotheses go to the progress reporter, while the final result, an engine error or cancellation
 * ends the wait. The recognizer is also stored in a field so that StopRecording, run from the
 * cancellation callback, can stop it. RequestPermissions checks microphone permission and
 * recognizer availability.
 */
using System.Threading.Tasks;
using ZalteDor.Interfaces;
using Android.Speech;
using Android.Content;
using Android.App;
using Microsoft.Maui.ApplicationModel;

namespace ZalteDor.Platforms.Android.Classes
{
    public class SpeechToTextImplementation : ISpeechToText
    {
        private SpeechRecognitionListener? listener;
        private SpeechRecognizer? speechRecognizer;

        public async Task<string> Listen(System.Globalization.CultureInfo culture, IProgress<string> recognitionResult, CancellationToken cancellationToken)
        {
            // The TrySet calls let whichever of result, error or cancellation arrives first win,
            // and later callbacks are ignored instead of throwing.
            var taskResult = new TaskCompletionSource<string>();

            listener = new SpeechRecognitionListener()
            {
                Error = ex => taskResult.TrySetException(new Exception("Failure in speech engine - " + ex.ToString())),
                PartialResults = sentence =>
                {
                    recognitionResult?.Report(sentence);
                },

                Results = sentence => {
                    taskResult.TrySetResult(sentence);
                }
            };

            // The local copy lets the finally block clean up this call's recognizer even after a
            // later Listen call replaces the field.
            var recognizer = speechRecognizer = SpeechRecognizer.CreateSpeechRecognizer(global::Android.App.Application.Context);

            if (speechRecognizer is null)
            {
                // This throws before listening starts and before the token is registered, so there
                // is nothing to release yet.
                throw new ArgumentException("Speech recognizer is not available");
            }

            speechRecognizer.SetRecognitionListener(listener);
            speechRecognizer.StartListening(CreateSpeechIntent(culture));

            // If the token is already cancelled, Register runs the callback at once, so the await
            // below throws straight away.
            var linkedCancellationTokenRegistration = cancellationToken.Register(() =>
             {
                 StopRecording();
                 taskResult.TrySetCanceled();
             });

            try
            {
                return await taskResult.Task;
            }
            finally
            {
                await linkedCancellationTokenRegistration.DisposeAsync();

                // This call's own recognizer is stopped and destroyed on every exit (result, error
                // or cancellation), so none stays alive once the field holds a newer one.
                recognizer.StopListening();
                recognizer.Destroy();
            }
        }

        /// <summary>
        /// Acts on the field, which holds the recognizer from the most recent Listen call.
        /// </summary>
        void StopRecording()
        {
            speechRecognizer?.StopListening();
            speechRecognizer?.Destroy();
        }

        private Intent CreateSpeechIntent(System.Globalization.CultureInfo culture)
        {
            var intent = new Intent(RecognizerIntent.ActionRecognizeSpeech);
            intent.PutExtra(RecognizerIntent.ExtraLanguagePreference, Java.Util.Locale.Default);

            var locale = Java.Util.Locale.ForLanguageTag(culture.Name);
            intent.PutExtra(RecognizerIntent.ExtraLanguage, locale);

            intent.PutExtra(RecognizerIntent.ExtraLanguageModel, RecognizerIntent.LanguageModelFreeForm);
            intent.PutExtra(RecognizerIntent.ExtraCallingPackage, global::Android.App.Application.Context.PackageName);
            // Turns on partial results, which the PartialResults callback forwards to the progress
            // reporter.
            intent.PutExtra(RecognizerIntent.ExtraPartialResults, true);

            return intent;
        }

        public async Task<bool> RequestPermissions()
        {
            PermissionStatus microphoneStatus = await Permissions.RequestAsync<Permissions.Microphone>();

            bool speechStatus = SpeechRecognizer.IsRecognitionAvailable(global::Android.App.Application.Context);

            // Returns true only when the permission is Granted and a recognition service is
            // available.
            return microphoneStatus == PermissionStatus.Granted && speechStatus;
        }
    }
}
