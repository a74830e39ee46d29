/*
 * Pairs a Bluetooth LE device with a list of integer values that starts empty.
 */
using Plugin.BLE.Abstractions.Contracts;

namespace ZalteDor.Models;

public class DeviceModel
{
    public IDevice Device { get; set; }
    public List<int> Values { get; set; } = [];
}
