/*
 * A DeviceChannel subclass for USB whose constructor and overrides all throw
 * NotImplementedException.
 */
using System;

namespace SeltaVia.Connection
{
    public class UsbChannel : DeviceChannel
    {
        /// <summary>
        /// Hides the base Port with its own property.
        /// </summary>
        public int Port { get; private set; }

        public UsbChannel(int port) : base("Not implementent")
        {
            Port = port;
            // Port is assigned and the base has logged the creation before this throw, but the
            // instance never reaches the caller.
            throw new NotImplementedException();
        }

        public override bool Connected => throw new NotImplementedException();

        public override void Connect()
        {
            throw new NotImplementedException();
        }

        public override void Disconnect()
        {
            throw new NotImplementedException();
        }

        public override byte[] Read(int size = 0, int timeout = -1)
        {
            throw new NotImplementedException();
        }

        public override void Write(byte[] telegram, int timeout = -1)
        {
            throw new NotImplementedException();
        }
    }
}
