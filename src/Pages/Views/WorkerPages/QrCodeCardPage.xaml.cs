/*
 * Shows the signed-in user's name, host and ID beside a QR code that regenerates on a timed cycle,
 * with a progress bar counting down each cycle. OnAppearing fills in the user fields, marks the
 * page focused and starts the refresh loop the first time only. RefreshQrCode then advances the
 * bar every 100 ms and swaps in a new code from QrCodeService when the bar fills. ResetQr sets two
 * flags that the loop reads, cutting the current cycle short and forcing a fresh code.
 */
using Microsoft.Maui.Graphics;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Interfaces;
using ZalteDor.Pages.ContentViews.UI;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Services.Statics;
using ZXing.Net.Maui;

namespace ZalteDor.Pages.Views.WorkerPages;

public partial class QrCodeCardPage : BasePageNoVm
{
    private int elapsedTime;
    /// <summary>
    /// Cycle length in milliseconds; with the 100 ms tick this gives 10000 / 100 = 100 ticks per
    /// cycle.
    /// </summary>
    private int totalTime = 10000; //10 seconds

    private bool loaded;
    private bool qrLoaded;
    private bool isPageFocused;
    /// <summary>
    /// Set by ResetQr and cleared by the loop once it has ended the current cycle early.
    /// </summary>
    private bool needResetQrCode;

    public QrCodeCardPage()
    {
        InitializeComponent();

        HasFirstButton = true;
        FirstButtonImageSource = "\uF09D";

        FirstButtonCommand = new Command(async () =>
        {
            await Shell.Current.GoToAsync("//VirtualCardPage", false);
        });

        if (App.IsPhone)
        {
            // Heights below 580 get the most compact layout; a height of 600 falls to the next
            // branch instead.
            if (App.ScreenHeight < 580)
            {
                HostTitle.FontSize = 16;
                HostLabel.FontSize = 14;

                BorderContainer.Padding = new Thickness(0, 5);

                NameLabel.FontSize = 16;
                IdLabel.FontSize = 12;

                ProgressBar.HeightRequest = 25;
                ProgressBar.WidthRequest = 25;
                ProgressBar.Margin = 30;

                BarcodeGenerator.HeightRequest = 150;
                BarcodeGenerator.WidthRequest = 150;
                DescriptionText.Margin = 5;
            }
            else if (App.ScreenHeight < 680)
            {
                HostLabel.FontSize = 16;

                BorderContainer.Padding = new Thickness(0, 10);

                NameLabel.FontSize = 16;
                IdLabel.FontSize = 12;

                ProgressBar.HeightRequest = 25;
                ProgressBar.WidthRequest = 25;

                BarcodeGenerator.HeightRequest = 175;
                BarcodeGenerator.WidthRequest = 175;
            }
        }
        else
        {
            MainBorder.WidthRequest = 350;
        }
    }

    /// <summary>
    /// Async void: it runs as a background loop and keeps running while isPageFocused stays true.
    /// </summary>
    private async void RefreshQrCode()
    {
        while (isPageFocused)
        {
            if (!qrLoaded)
            {
                BarcodeGenerator.Value = QrCodeService.GenerateQrCode();
                qrLoaded = true;
            }

            ProgressBar.Color = Color.FromRgba("#277ED5");
            elapsedTime = 0;
            int interval = 100; // Update every 100ms for smooth animation
            int steps = totalTime / interval;

            for (int i = 0; i < steps; i++)
            {
                await Task.Delay(interval);
                elapsedTime += interval;
                double progress = (double)elapsedTime / totalTime;

                // Turns red for the last 15% of the cycle, from tick 85 (8500 ms) onward.
                if (progress >= 0.85)
                {
                    ProgressBar.Color = Color.FromRgba("#F72701");
                }

                ProgressBar.Progress = progress;

                // Breaking out still reaches the code after the loop, which fills the bar and
                // generates a new code. Because qrLoaded is false, the next pass generates another
                // one.
                if (needResetQrCode)
                {
                    ProgressBar.Progress = 0;
                    needResetQrCode = false;
                    break;
                }
            }

            // Ensure the progress bar completes at 100%
            ProgressBar.Progress = 1;
            // Refresh QR Code
            BarcodeGenerator.Value = QrCodeService.GenerateQrCode();
        }
    }

    public void ResetQr()
    {
        needResetQrCode = true;
        qrLoaded = false;
    }

    protected override async void OnAppearing()
    {
        (Shell.Current as ITabBarView).SetTabBarVisibility(false);
        base.OnAppearing();
        Preferences.Set("is_qrpage_default", true);
        NameLabel.Text = Settings.User.Name;
        HostLabel.Text = Settings.User.Host;
        IdLabel.Text = Settings.User.IdCard;
        isPageFocused = true;

        await GridMain.ShowMainView();

        // Guards against starting a second concurrent loop when the page appears again.
        if (!loaded)
        {
            RefreshQrCode();
            loaded = true;
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        // Leaves the grid hidden so that the next appearance brings it back through ShowMainView.
        GridMain.IsVisible = false;
        GridMain.Opacity = 0;
    }
}
