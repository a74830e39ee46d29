/*
 * Drives a dimmed overlay shown while speech is captured: LoadingAsyncMic hides the shell's fade
 * grid, sets the message, starts the spinner, shows the stop button and fades in. StopLoadingMic
 * clears and hides it, then shows the fade grid again.
 */
using ZalteDor.Interfaces;
using ZalteDor.Services.Speech;

namespace ZalteDor.Pages.ContentViews.Loading;

public partial class LoadingMicView : Grid
{
    private bool isShowing = false;

    public LoadingMicView()
    {
        InitializeComponent();
    }

    public async Task LoadingAsyncMic(string message)
    {
        (Shell.Current as ITabBarView).HideFadeGrid();
        // The ARGB alpha of 0x80 gives roughly half-opaque black behind the message.
        BackgroundColor = Color.FromArgb("#80000000");
        LoadingLabelMic.Text = message;
        ActivityIndicatorMic.IsRunning = true;
        ButtonStop.IsVisible = true;
        IsVisible = true;
        await this.FadeTo(1, 265);
        await Task.Delay(10);
    }

    public void UpdateLoadingTextMic( string message)
    {
        LoadingLabelMic.Text = message;
    }

    public void StopLoadingMic()
    {
        this.FadeTo(0, 100);
        BackgroundColor = Colors.Transparent;
        IsVisible = false;
        LoadingLabelMic.Text = string.Empty;
        ActivityIndicatorMic.IsRunning = false;
        (Shell.Current as ITabBarView).ShowFadeGrid();
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
        // Clears the shared listening flag before stopping the listener; the stop button stays
        // hidden until LoadingAsyncMic shows it again.
        ViewModels.Home.HomeViewModel.isListening = false;
        ButtonStop.IsVisible = false;

        // Any platform other than iOS takes the Android stop path.
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            SpeechService.StopListeniOS();
        }
        else
        {
            SpeechService.StopListenAndroid();
        }
    }
}
