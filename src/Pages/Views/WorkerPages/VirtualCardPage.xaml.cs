/*
 * Shows the signed-in user's card details and lets them pick an input, which is handed to a BLE
 * service that scans and sends data. The constructor fills the picker, wires the toolbar button to
 * the QR card page and resolves the service. OnAppearing subscribes page handlers to the service's
 * Bluetooth state, connecting, success, failure and error events, then starts scanning if
 * Bluetooth is on. OnDisappearing stops scanning and unsubscribes the same handlers, so the two
 * lists must stay paired. Send results drive StartAnimation, which swaps the main grid for a
 * coloured message for about three seconds.
 */
using ZalteDor.Services;
using BContract = Plugin.BLE.Abstractions.Contracts;
using BEventArgs = Plugin.BLE.Abstractions.EventArgs;
using Microsoft.Maui.Layouts;
using ZalteDor.Models.Http.Request;
using ZalteDor.Models.Http.Response;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Interfaces;
using ZalteDor.Models;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Services.Interfaces;

namespace ZalteDor.Pages.Views.WorkerPages;
public partial class VirtualCardPage : BasePageNoVm
{
    /// <summary>
    /// Set on the first OnSizeAllocated call so card sizing runs once per page instance, although
    /// size allocation can be called repeatedly.
    /// </summary>
    private bool isAllocated = false;
    private readonly IBleService bleService;
    public VirtualCardPage()
    {
        InitializeComponent();

        PickerSelection.ItemsSource = Settings.GetAndOrderInputs();
        
        HasFirstButton = true;
        FirstButtonImageSource = "\uF029";
        FirstButtonCommand = new Command(async () =>
        {
            // IsLoading blocks repeated taps from starting a second navigation; it is reset in
            // finally so a failed navigation does not lock the button.
            if (IsLoading) { return; }
            IsLoading = true;

            try
            {
                await Shell.Current.GoToAsync($"//{nameof(QrCodeCardPage)}", false);

            }
            catch (Exception ex)
            {
                ShowMessage(ex.Message);

            }
            finally
            {
                this.IsLoading = false;
            }
                
        });

        //Para los dispositivos viejos (iPhone SE 2)
        if (App.ScreenHeight < 580)
        {
            // Two 4.5-star rows around an auto-sized row split the leftover height evenly on short
            // screens.
            GridMain.RowDefinitions = new RowDefinitionCollection()
            {
                new RowDefinition(){ Height = new GridLength(4.5, GridUnitType.Star)},
                new RowDefinition(GridLength.Auto),
                new RowDefinition(){ Height = new GridLength(4.5, GridUnitType.Star)}
            };
        }

        // Every handler and lifecycle override below uses this service without a null check.
        bleService = ServicesHelpers.GetService<IBleService>();
    }

//LOCAL EVENT HANDLERS
    private void InputPicker_SelectionChanged(object sender, EventArgs e)
    {
        // If nothing is selected, the cast yields null and null is stored as the current input.
        Models.Http.Response.Input input = PickerSelection.SelectedItem as Models.Http.Response.Input;
        bleService.CurrentInput = input;
        PickerSelection.Unfocus();
    }

    private async void Ble_StateChanged(object sender, BEventArgs.BluetoothStateChangedArgs e)
    {
        //Do stuff based on the new state 
        switch (e.NewState)
        {
            //Bluetooth on
            case BContract.BluetoothState.On:
                //Visual changes before enabling
                BluetoothCircle.IsActive = true;

                //Instance time for start
                await Task.Delay(500);

                //Enable the scanning
                await bleService.StartScan();

                break;
            //Bluetooth off
            case BContract.BluetoothState.Off:
                BluetoothCircle.IsActive = false;
                break;
            default:
                break;
        }
    }

    private void BleService_ConnectionStarted(object sender, EventArgs e)
    {
        // UI changes must run on the main thread, whichever thread raised the event.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            //Inicia cargando
            StartLoading(ZalteDor.Resources.Texts.Pages.VirtualCardText.BLE_LoadingText);
        });
    }

    private async void BleService_FailureSend(object sender, EventArgs e)
    {
        // Loading is stopped before the result animation so the overlay does not cover the
        // message.
        StopLoading();
        await StartAnimation(false);
    }

    private async void BleService_SuccesSend(object sender, EventArgs e)
    {
        StopLoading();
        await StartAnimation(true);
    }

    private void BleService_ErrorEvent(object sender, EventArgs e)
    {
        // Errors only clear the loading state and play no result animation.
        StopLoading();
    }

//GENERAL EVENT HANDLERS

    //Bt connection
    public async void InitializeScanning()
    {
        //First, we check if the bluetooth is enabled. If it is, we start the scanning.
        if (bleService.State == BContract.BluetoothState.On)
        {
            //Visual changes before enabling
            BluetoothCircle.IsActive = true;

            //Enable the scanning
            await bleService.StartScan();
        }
        else
        {
            //Visual changes before enabling
            BluetoothCircle.IsActive = false;

            // Only an alert is shown here; scanning starts later from Ble_StateChanged when the
            // adapter reports On while the page is subscribed.
            await DisplayAlert("Bluetooth",
                ZalteDor.Resources.Texts.Pages.VirtualCardText.BLE_Disabled, 
                "Ok");
        }
    }

    /// <summary>
    /// The grid fades out over 230 ms, then the message fade-in is not awaited, so the 3000 ms wait
    /// runs alongside it. The final grid fade-in is also not awaited, so the task ends before the
    /// grid is fully visible.
    /// </summary>
    public async Task StartAnimation(bool success)
    {

        //Changes for animation
        MessageImage.Source = success? "check.png" : "close.png";
        FirstSpan.Text = success ? 
            ZalteDor.Resources.Texts.Pages.VirtualCardText.SendBLEData1 : 
            ZalteDor.Resources.Texts.Pages.VirtualCardText.NotSendBLEData1;

        // A failure shows only the first line of text.
        SecondSpan.Text = success ? ZalteDor.Resources.Texts.Pages.VirtualCardText.SendBLEData2 : string.Empty;
        MessageStackLayout.BackgroundColor = success ? 
            Color.FromRgba("#E1B47B") : 
            Color.FromArgb("#EE7575"); //CHANGES THE COLOR BACKGROUND


        //Hide main grid
        await GridMain.FadeTo(0, 230);

        //Show other animation and wait 3 seconds
        MessageStackLayout.FadeTo(1, 300);
        await Task.Delay(3000);

        //Hide animation info
        await MessageStackLayout.FadeTo(0, 230);

        //Show main grid
        GridMain.FadeTo(1, 300);
    }

    protected override async void OnAppearing()
    {
        (Shell.Current as ITabBarView).SetTabBarVisibility(false);
        base.OnAppearing();
        // Records that the virtual card, not the QR page, was shown last.
        Preferences.Set("is_qrpage_default", false);

        CardHost.Text = Settings.User.Host;
        CardUserName.Text = Settings.User.Name;
        CardId.Text = Settings.User.IdCard;

        //Add bt events
        bleService.Bluetooth.StateChanged += Ble_StateChanged;
        // Each += here has a matching -= in OnDisappearing; without it, handlers would stack on
        // each appearance and fire several times.
        bleService.ConnectingStarted += BleService_ConnectionStarted;
        bleService.SuccesSend += BleService_SuccesSend;
        bleService.FailureSend += BleService_FailureSend;
        bleService.ErrorEvent += BleService_ErrorEvent;
        bleService.AddEvents();

        //ANIMATION
        await Main.ShowMainView();

        PickerSelection.IsEnabled = true;
        PickerSelection.Unfocus();
        // Not awaited, since InitializeScanning is async void.
        InitializeScanning();

        
    }

    protected override async void OnDisappearing()
    {
        base.OnDisappearing();
        PickerSelection.IsEnabled = false;
        Main.IsVisible = false;
        // Resets Main to hidden so the next appearance starts from an invisible view.
        Main.Opacity = 0;

        //Disable the scanning
        await bleService.StopScan();

        // Handlers are removed only after StopScan finishes, so events raised while stopping still
        // reach the page.
        bleService.Bluetooth.StateChanged -= Ble_StateChanged;
        bleService.ConnectingStarted -= BleService_ConnectionStarted;
        bleService.SuccesSend -= BleService_SuccesSend;
        bleService.FailureSend -= BleService_FailureSend;
        bleService.ErrorEvent -= BleService_ErrorEvent;
        bleService.RemoveEvents();

    }

    protected override async void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        if (isAllocated) return;
        isAllocated = true;

        // Widths above 430 get wider margins and a tighter shadow.
        if (App.ScreenWith > 430)
        {
            //Cambiar margen para tablets
            GridMain.Margin = new Thickness(30, 10);

            //Cambiar shadow

            CardView.Shadow.Radius = 4;
            CardView.Shadow.Offset = new Point(4, 4);
        }
           
        // The short delay lets layout run so that the Width and Height read below are measured
        // values.
        await Task.Delay(5);

        if (App.IsPhone)
        {
            // 1.58 is the card's width-to-height ratio; a width of 316 gives a height of 200.
            CardView.HeightRequest = (CardView.Width / 1.58);
        }
        else
        {
            double totalHeight = GridMain.Height;
            double cardSizeY = 8.5;
            // A grid height of 850 gives 3.5 / 8.5 × 850 × 0.8 = 280, and a width of 280 × 1.58 =
            // 442.4.
            double cardHeight = (3.5 / cardSizeY) * totalHeight * 0.8; //80 percent of total height

            CardView.HeightRequest = cardHeight;
            CardView.WidthRequest = cardHeight * 1.58;
        }
    }
}
