/*
 * Delegate signatures for device events, each taking the sender and its matching event-argument
 * type.
 */
namespace SeltaVia
{
    public delegate void AccEventHandler(object sender, AccEventArgs e);

    public delegate void AccSessionDecryptEventHandler(object sender, AccSessionDecryptEventArgs e);

    public delegate void DeviceOnlineStateHandler(object sender, DeviceOnlineStateEventArgs e);

    public delegate void DeviceStateEventHandler(object sender, DeviceStateEventArgs e);

    public delegate void EndDeviceEventHandler(object sender, EndDeviceEventArgs e);
}
