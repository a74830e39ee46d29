/*
 * Defines what a page offers its callers: a loading overlay whose text can change, a separate
 * microphone loading state, a speech view opened for a SpeechAction, and an error view with an
 * optional message, view and image.
 */
using ZalteDor.Services.Speech.Enums;

namespace ZalteDor.Interfaces;

public interface IBasePage
{
    void StartLoading(string message);
    void UpdateLoadingText(string message);
    void StopLoading();
    /// <summary>
    /// Unlike StartLoading, the microphone variant returns a Task that callers can await.
    /// </summary>
    Task LoadingAsyncMic(string message);
    void UpdateLoadingTextMic(string message);
    void StopLoadingMic();

    Task OpenSpeechView(SpeechAction action);

    Task SetErrorView(bool isError, string message = null, View view = null, string imageError = null);
}
