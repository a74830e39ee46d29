/*
 * Scans for advertising devices whose name contains "BLESpec", averages their signal strength and
 * connects to one that is close enough, then subscribes to a characteristic and writes an opening
 * command. Replies arriving in ValueUpdated drive the exchange: a seed reply leads to a 19-byte
 * frame carrying either the user's card id or the padded CurrentInput id, AES-encrypted under a
 * key derived from the seed, and later replies end it in success or failure. IsBusy blocks new
 * connections meanwhile; ShowResult and ShowError disconnect, pause 2.5 seconds, clear the flags
 * and resume scanning.
 */
using System.Security.Cryptography;
using System.Text;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Microsoft.Maui.ApplicationModel;
using ZalteDor.Helpers;
using ZalteDor.Models;
using ZalteDor.Models.Http.Response;
using ZalteDor.Services.Interfaces;
using ZalteDor.Pages.Views.WorkerPages;
using ZalteDor.Pages.Views.Base;
using Plugin.BLE;
using IDevice = Plugin.BLE.Abstractions.Contracts.IDevice;

namespace ZalteDor.Services;

public class BleService : IBleService
{
    /// <summary>
    /// An id of "0" means no incidence: a seed reply then goes straight to SendId.
    /// </summary>
    public Input CurrentInput { get; set; } = new() { id = "0" };
    public IBluetoothLE Bluetooth => CrossBluetoothLE.Current;
    public static IAdapter Adapter => CrossBluetoothLE.Current.Adapter;
    public BluetoothState State => Bluetooth.State;
    private readonly List<DeviceModel> Devices = new List<DeviceModel>();
    private readonly int rssiFilter;
    /// <summary>
    /// Kept so SendId can follow an incidence frame using the same seed reply.
    /// </summary>
    private byte[] incidenceResponse;
    /// <summary>
    /// Set just before a frame is built and cleared by ShowResult or ShowError; while set,
    /// ValueUpdated leaves needShowError as it is.
    /// </summary>
    private bool LockiOS;
    private byte[] KEY_RANDOM_SEED = new byte[1];
    private byte[] DIV_KEY = new byte[1];
    private readonly Guid SERVICE_UUID = new Guid("1e74eb3a-50ee-4ec8-a85f-e535af269649");
    private readonly Guid CHARACTER_UUID = new Guid("7dac50cd-7e77-4aa9-9229-f37e3f7e77e7");
    private IDevice CurrentDevice = null;
    private ICharacteristic CurrentCharacteristic = null;
    /// <summary>
    /// While true, advertisements are ignored; only ShowResult and ShowError clear it.
    /// </summary>
    private bool IsBusy = false;
    private bool needShowError = true;


    public BleService()
    {
        rssiFilter = -54;
        // Milliseconds; when it elapses Adapter_ScanFinished starts a new scan, so scanning keeps
        // restarting while StartScan's checks pass.
        Adapter.ScanTimeout = 1000000;
        Adapter.ScanMode = ScanMode.LowLatency;
    }

    private async void Adapter_DeviceFound(object sender, DeviceEventArgs e)
    {
        if (IsBusy)
        {
            return;
        }

        try
        {
            if (string.IsNullOrEmpty(e.Device.Name) || !e.Device.Name.Contains("BLESpec"))
            {
                return;
            }

            var exist = Devices.FirstOrDefault(x => x.Device.Name.Equals(e.Device.Name));
            if (exist != null)
            {
                if (e.Device.Rssi < 0)
                {
                    exist.Values.Add(e.Device.Rssi);
                }

                // The first sighting only registers the device; later sightings add negative RSSI
                // readings. At five samples the entry is dropped whatever the outcome, so a
                // distant device starts a new round. Example: -50, -52, -48, -55, -45 sum to -250,
                // average -50, which is above -54, so it connects.
                if (exist.Values.Count >= 5)
                {
                    Devices.Remove(exist);
                    var rssi = exist.Values.Sum() / exist.Values.Count;
                    if (rssi > rssiFilter && rssi != 0)
                    {
                        await StartConnection(e.Device);
                    }
                }
            }
            else
            {
                Devices.Add(new DeviceModel { Device = e.Device });
            }
        }
        catch
        {
            ;
        }
    }

    private async void Adapter_ScanFinished(object sender, EventArgs e)
    {
        await StartScan();
    }

    /// <summary>
    /// Runs on the main thread. A reply starting 0x01 0x00 is the seed; 0x03 0x00 0x03 ends in
    /// success; 0x04 0x00 0x04 sends the id frame with the stored incidence seed; anything else
    /// ends in failure. A reply too short for these checks throws and reaches ShowError unless
    /// needShowError was cleared.
    /// </summary>
    private async void ValueUpdated(object o, CharacteristicUpdatedEventArgs args)
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            try
            {
                var response = args.Characteristic.Value;
                if (response[0] == 0x01 && response[1] == 0x00)
                {
                    if (CurrentInput.id != "0")
                    {
                        incidenceResponse = response;
                        await SendIncidence(response);
                    }
                    else
                    {
                        await SendId(response);
                    }
                }
                else if (response[0] == 0x03 && response[1] == 0x00 && response[2] == 0x03)
                {
                    await ShowResult(isSucces: true);
                }
                else if (response[0] == 0x04 && response[1] == 0x00 && response[2] == 0x04)
                {
                    await SendId(incidenceResponse);
                }
                else
                {
                    await ShowResult(isSucces: false);
                }
            }
            catch (Exception ex)
            {
                if (needShowError)
                    await ShowError(ex.Message);
            }
            finally
            {
                // Once ShowResult or ShowError has cleared LockiOS, errors are reported again.
                if (!LockiOS)
                {
                    needShowError = true;
                }
            }
        });
    }

    #region Events
    public delegate void ConnectingStartedEventHandler(object sender, EventArgs e);
    public event ConnectingStartedEventHandler ConnectingStarted;
    protected virtual void OnConnectingStarted()
    {
        ConnectingStarted?.Invoke(this, EventArgs.Empty);
    }

    public delegate void SuccessSendEventHandler(object sender, EventArgs e);
    public event SuccessSendEventHandler SuccesSend;
    protected virtual void OnSuccesSend()
    {
        SuccesSend?.Invoke(this, EventArgs.Empty);
    }


    public delegate void FailureSendEventHandler(object sender, EventArgs e);
    public event FailureSendEventHandler FailureSend;
    protected virtual void OnFailureSend()
    {
        FailureSend?.Invoke(this, EventArgs.Empty);
    }

    public delegate void ErrorEventEventHandler(object sender, EventArgs e);
    public event ErrorEventEventHandler ErrorEvent;
    protected virtual void OnErrorEvent()
    {
        ErrorEvent?.Invoke(this, EventArgs.Empty);
    }
    #endregion

    public void AddEvents()
    {
        Adapter.ScanTimeoutElapsed += Adapter_ScanFinished;
        Adapter.DeviceAdvertised += Adapter_DeviceFound;
    }

    public void RemoveEvents()
    {
        Adapter.ScanTimeoutElapsed -= Adapter_ScanFinished;
        Adapter.DeviceAdvertised -= Adapter_DeviceFound;

        if (CurrentCharacteristic != null)
        {
            CurrentCharacteristic.ValueUpdated -= ValueUpdated;
        }
    }

    public async Task StartScan()
    {
        // Does nothing unless the virtual card page is current and Bluetooth is not off, which
        // also stops the automatic restarts.
        if (Shell.Current.CurrentPage is not VirtualCardPage) 
            return;

        if (State == BluetoothState.Off) return;
        try
        {
            await Adapter.StartScanningForDevicesAsync();
        }
        catch (Exception e)
        {
            await ShowError(e.Message);
        }
    }

    public async Task StopScan()
    {
        await Adapter.StopScanningForDevicesAsync();
    }

    /// <summary>
    /// IsBusy is set first so further advertisements are ignored, and the characteristic is
    /// subscribed before the opening command is written so its reply reaches ValueUpdated. Any
    /// failure goes to ShowError, which clears IsBusy and resumes scanning.
    /// </summary>
    private async Task StartConnection(IDevice device)
    {
        try
        {
            IsBusy = true;
            OnConnectingStarted();
            await StopScan();
            await ConnectToDevice(device);
            await GetAndSetCharacteristic();
            await SendFirstCommand();
        }
        catch (Exception ex)
        {
            await ShowError(ex.Message);
        }
    }

    private async Task ConnectToDevice(IDevice device)
    {
        CurrentDevice = device;
        await Adapter.ConnectToDeviceAsync(device);
    }

    private async Task DisconnectToDevice()
    {
        try
        {
            if (CurrentDevice == null) return;

            await Adapter.DisconnectDeviceAsync(CurrentDevice);
            CurrentDevice = null;
        }
        catch
        {

        }
    }

    public async Task GetAndSetCharacteristic()
    {
        var service = await CurrentDevice.GetServiceAsync(SERVICE_UUID);

        CurrentCharacteristic = await service.GetCharacteristicAsync(CHARACTER_UUID);
        // Each connection subscribes its own characteristic; RemoveEvents detaches only the one
        // stored last.
        CurrentCharacteristic.ValueUpdated += ValueUpdated;
        await CurrentCharacteristic.StartUpdatesAsync();
    }

    public async Task SendFirstCommand()
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            await CurrentCharacteristic.WriteAsync(new byte[] { 0x01, 0x01 });
        });
    }

    /// <summary>
    /// The random value is 0 to 14 because the upper bound is exclusive; it goes into frame byte 1.
    /// If the characteristic cannot be written nothing is sent.
    /// </summary>
    public async Task SendId(byte[] response)
    {
        LockiOS = true;
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            KEY_RANDOM_SEED = Get_KeyRandomSeed(response);

            var randomNumber = RandomNumberGenerator.GetInt32(0, 15);
            var fixedId = Settings.User.IdCard;
            var idBytes = Encoding.ASCII.GetBytes(fixedId);
            DIV_KEY = CryptService.CalcMac(KEY_RANDOM_SEED, randomNumber);
            var encryptedId = CryptService.CryptAes(DIV_KEY, idBytes);
            var frame = GetKeyMasterProcess(randomNumber, encryptedId, true);

            if (CurrentCharacteristic.CanWrite)
            {
                await CurrentCharacteristic.WriteAsync(frame);
            }
        });
    }

    public async Task SendIncidence(byte[] response)
    {
        LockiOS = true;
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            try
            {
                KEY_RANDOM_SEED = Get_KeyRandomSeed(response);

                var randomNumber = RandomNumberGenerator.GetInt32(0, 15);
                // Zero-pads one- or two-character ids to 16 characters: "7" becomes
                // 0000000000000007 and "42" becomes 0000000000000042.
                var incidenciaId = CurrentInput.id.Length == 1 ? $"000000000000000{CurrentInput.id}" : $"00000000000000{CurrentInput.id}";
                var idBytes = Encoding.ASCII.GetBytes(incidenciaId);
                DIV_KEY = CryptService.CalcMac(KEY_RANDOM_SEED, randomNumber);
                var encryptedId = CryptService.CryptAes(DIV_KEY, idBytes);
                var frame = GetKeyMasterProcess(randomNumber, encryptedId, false);

                if (CurrentCharacteristic.CanWrite)
                {
                    await CurrentCharacteristic.WriteAsync(frame);
                }
            }
            catch (Exception ex)
            {
                await ShowError(ex.Message);
            }
        });
    }

    /// <summary>
    /// Metodo que obtiene la clave de la respuesta del reloj
    /// </summary>
    /// <param name="data">Raw bytes</param>
    private static byte[] Get_KeyRandomSeed(byte[] data)
    {
        // Copies bytes 2 through the second-to-last into positions 0 onward and again into 16
        // onward, so that span may hold at most 16 bytes. Example: a 19-byte reply copies indices
        // 2 to 17 into 0 to 15 and 16 to 31; a shorter one leaves zeros after each copy.
        var randomSeed = new byte[32];
        int i = 0;
        for (int index = 2; index <= data.Length - 2; index++)
        {
            randomSeed[i++] = data[index];
        }

        int j = 16;
        for (int index = 2; index <= data.Length - 2; index++)
        {
            randomSeed[j++] = data[index];
        }

        return randomSeed;
    }

    private byte[] GetKeyMasterProcess(int randomNumber, byte[] encryptedId, bool isSendId)
    {
        // Byte 0 is 0x03 for the id frame or 0x04 for the incidence frame, byte 1 the random
        // value, bytes 2 to 17 a 16-byte cipher, and byte 18 a checksum computed over the frame
        // while that byte is still zero.
        var frame = new byte[19];

        if (isSendId)
        {
            frame[0] = 0x03;
        }
        else //incidence
        {
            frame[0] = 0x04;
        }

        frame[1] = (byte)randomNumber;

        int j = 2;
        for (int index = 0; index <= encryptedId.Length - 1; index++)
        {
            frame[j++] = encryptedId[index];
        }

        frame[18] = CryptService.Checksum(frame, frame.Length);
        return frame;
    }

    private async Task ShowResult(bool isSucces)
    {
        Vibration.Vibrate();

        if (isSucces)
        {
            OnSuccesSend();
        }
        else
        {
            OnFailureSend();
        }

        // Keeps the calling ValueUpdated handler from reporting a later exception; its finally
        // block restores the flag after LockiOS is cleared below.
        needShowError = false;
        await DisconnectToDevice();
        // IsBusy stays set during the pause, so advertisements are still ignored.
        await Task.Delay(2500);
        IsBusy = false;
        LockiOS = false;
        await StartScan();
    }

    private async Task ShowError(string message)
    {
        BaseContentPage.ShowMessage(message);
        Vibration.Vibrate();
        OnErrorEvent();
        await DisconnectToDevice();
        // Unlike ShowResult, scanning is also stopped here, since an error can arrive while a scan
        // is still running.
        await StopScan();
        await Task.Delay(2500);
        IsBusy = false;
        LockiOS = false;
        await StartScan();
    }
}
