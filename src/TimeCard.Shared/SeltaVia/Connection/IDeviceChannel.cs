/*
 * Abstracts a connectable byte link to a device, exchanging raw telegrams with optional per-call
 * timeouts.
 */
namespace SeltaVia.Connection
{
    public interface IDeviceChannel
    {
        bool Connected { get; }

        void Connect();

        void Disconnect();

        void Write(byte[] telegram, int timeout = -1);

        byte[] Read(int size = 0, int timeout = -1);
    }
}
