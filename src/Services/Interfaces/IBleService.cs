namespace ZalteDor.Services.Interfaces;

using ZalteDor.Models.Http.Response;
using Plugin.BLE.Abstractions.Contracts;

/// <summary>
/// Scans for Bluetooth devices to send clock-ins and reports the outcome through the events below.
/// </summary>
public interface IBleService
{
    /// <summary>Occurs when [connecting started].</summary>
    event BleService.ConnectingStartedEventHandler ConnectingStarted;

    /// <summary>Occurs when [failure send].</summary>
    event BleService.FailureSendEventHandler FailureSend;

    /// <summary>Occurs when [succes send].</summary>
    event BleService.SuccessSendEventHandler SuccesSend;

    /// <summary>Occurs when [error event].</summary>
    event BleService.ErrorEventEventHandler ErrorEvent;

    /// <summary>Gets or sets the current input.</summary>
    /// <value>The current input.</value>
    Input CurrentInput { get; set; }

    /// <summary>Gets the bluetooth.</summary>
    /// <value>The bluetooth.</value>
    IBluetoothLE Bluetooth { get; }

    /// <summary>Gets the state.</summary>
    /// <value>The state.</value>
    BluetoothState State { get; }

    /// <summary>Adds the events.</summary>
    void AddEvents();

    /// <summary>Removes the events.</summary>
    void RemoveEvents();

    /// <summary>Starts the scan.</summary>
    /// <returns>A Task.</returns>
    Task StartScan();

    /// <summary>Stops the scan.</summary>
    /// <returns>A Task.</returns>
    Task StopScan();
}
