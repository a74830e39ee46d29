/*
 * Lists the reasons a permission may be asked for, including combined location and Bluetooth.
 */
namespace ZalteDor.Helpers.Enums;

public enum PermissionReasons
{
    Location,
    LocationBluetooth,
    Bluetooth,
    Pdf,
    OpenFiles
}
