// Stands in for Plugin.BLE: the phone's Bluetooth LE radio, with the peripherals in range set by the phone or a test (BleRadio).
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE.Abstractions
{
    public enum ScanMode { LowLatency }
}

namespace Plugin.BLE.Abstractions.Contracts
{
    public enum BluetoothState { On, Off }

    public interface IBluetoothLE
    {
        BluetoothState State { get; }
        IAdapter Adapter { get; }
        event EventHandler<BluetoothStateChangedArgs> StateChanged;
    }

    public interface IAdapter
    {
        int ScanTimeout { get; set; }
        ScanMode ScanMode { get; set; }
        event EventHandler ScanTimeoutElapsed;
        event EventHandler<DeviceEventArgs> DeviceAdvertised;
        Task StartScanningForDevicesAsync();
        Task StopScanningForDevicesAsync();
        Task ConnectToDeviceAsync(IDevice device);
        Task DisconnectDeviceAsync(IDevice device);
    }

    public interface IDevice
    {
        string Name { get; }
        int Rssi { get; }
        Task<IService> GetServiceAsync(Guid id);
    }

    public interface IService
    {
        Task<ICharacteristic> GetCharacteristicAsync(Guid id);
    }

    public interface ICharacteristic
    {
        byte[] Value { get; }
        bool CanWrite { get; }
        event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;
        Task StartUpdatesAsync();
        Task WriteAsync(byte[] data);
    }
}

namespace Plugin.BLE.Abstractions.EventArgs
{
    public class BluetoothStateChangedArgs(BluetoothState newState) : System.EventArgs
    {
        public BluetoothState NewState { get; } = newState;
    }

    public class DeviceEventArgs(IDevice device) : System.EventArgs
    {
        public IDevice Device { get; } = device;
    }

    public class CharacteristicUpdatedEventArgs(ICharacteristic characteristic) : System.EventArgs
    {
        public ICharacteristic Characteristic { get; } = characteristic;
    }
}

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        public static IBluetoothLE Current { get; } = new Radio();
    }

    class Radio : IBluetoothLE
    {
        public BluetoothState State => BleRadio.State;
        public IAdapter Adapter { get; } = new Adapter();
        public event EventHandler<BluetoothStateChangedArgs> StateChanged;
        internal void RaiseStateChanged() => StateChanged?.Invoke(this, new BluetoothStateChangedArgs(State));
    }

    class Adapter : IAdapter
    {
        CancellationTokenSource scan;

        public int ScanTimeout { get; set; } = 10000;
        public ScanMode ScanMode { get; set; }
        public event EventHandler ScanTimeoutElapsed;
        public event EventHandler<DeviceEventArgs> DeviceAdvertised;

        /// <summary>Advertises every peripheral in range each 200 ms until stopped or ScanTimeout ms have passed.</summary>
        public async Task StartScanningForDevicesAsync()
        {
            scan?.Cancel();
            var mine = scan = new CancellationTokenSource();
            var end = DateTime.UtcNow.AddMilliseconds(ScanTimeout);
            try
            {
                for (var left = ScanTimeout; left > 0; left = (int)(end - DateTime.UtcNow).TotalMilliseconds)
                {
                    if (BleRadio.State == BluetoothState.On)
                        foreach (var device in BleRadio.InRange.ToArray()) DeviceAdvertised?.Invoke(this, new DeviceEventArgs(device));
                    await Task.Delay(Math.Min(200, left), mine.Token);
                }
            }
            catch (TaskCanceledException) { }
            if (scan != mine) return;
            scan = null;
            ScanTimeoutElapsed?.Invoke(this, System.EventArgs.Empty);
        }

        public Task StopScanningForDevicesAsync()
        {
            scan?.Cancel();
            scan = null;
            return Task.CompletedTask;
        }

        public Task ConnectToDeviceAsync(IDevice device)
        {
            // Throws InvalidOperationException when the radio is off or the device is out of
            // range; Plugin.BLE reports a failed connection with its DeviceConnectionException.
            if (BleRadio.State != BluetoothState.On || device is not BlePeripheral p || !BleRadio.InRange.Contains(p))
                throw new InvalidOperationException($"Cannot connect to {device?.Name}");
            p.Connect();
            return Task.CompletedTask;
        }

        public Task DisconnectDeviceAsync(IDevice device)
        {
            if (device is BlePeripheral p) p.IsConnected = p.Notifying = false;
            return Task.CompletedTask;
        }
    }

    /// <summary>Device side: the phone's Bluetooth radio.</summary>
    public static class BleRadio
    {
        static BluetoothState state = BluetoothState.On;

        /// <summary>On or off; setting it raises CrossBluetoothLE.Current.StateChanged.</summary>
        public static BluetoothState State
        {
            get => state;
            set { if (state == value) return; state = value; ((Radio)CrossBluetoothLE.Current).RaiseStateChanged(); }
        }

        /// <summary>The peripherals the scan sees.</summary>
        public static List<BlePeripheral> InRange { get; } = [];
    }

    /// <summary>Device side: a peripheral with one service holding one characteristic; Reply answers each write (null: no notification).</summary>
    public class BlePeripheral(string name, int rssi, Guid serviceId, Guid characteristicId, Func<byte[], byte[]> reply) : IDevice, IService, ICharacteristic
    {
        public string Name { get; } = name;
        public int Rssi { get; set; } = rssi;
        public Guid ServiceId { get; } = serviceId;
        public Guid CharacteristicId { get; } = characteristicId;
        public Func<byte[], byte[]> Reply { get; set; } = reply;
        public bool IsConnected { get; internal set; }
        internal bool Notifying;

        public byte[] Value { get; private set; } = [];
        /// <summary>
        /// Always true in this stub; Plugin.BLE derives it from the characteristic's write
        /// properties.
        /// </summary>
        public bool CanWrite => true;
        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        /// <summary>A connection discovers its services anew: handlers of an earlier connection's characteristic hear no more.</summary>
        internal void Connect()
        {
            IsConnected = true;
            ValueUpdated = null;
        }

        public Task<IService> GetServiceAsync(Guid id) => Task.FromResult<IService>(IsConnected && id == ServiceId ? this : null);
        public Task<ICharacteristic> GetCharacteristicAsync(Guid id) => Task.FromResult<ICharacteristic>(IsConnected && id == CharacteristicId ? this : null);

        public Task StartUpdatesAsync()
        {
            Notifying = IsConnected;
            return Task.CompletedTask;
        }

        public Task WriteAsync(byte[] data)
        {
            if (!IsConnected) throw new InvalidOperationException($"{Name} is not connected");
            if (Reply?.Invoke(data) is { } answer)
            {
                Value = answer;
                if (Notifying) Task.Run(() => ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this)));
            }
            return Task.CompletedTask;
        }
    }
}
