/*
 * A DeviceChannel subclass for a serial port whose constructor and overrides all throw
 * NotImplementedException.
 */
using System;

namespace SeltaVia.Connection
{
    public class Rs232Channel : DeviceChannel
    {
        #region Ctor/Dtor

        /// <summary>
        /// The base constructor runs first, getting the logger named 'Not used' and logging the
        /// creation, before this throw, so no instance reaches the caller.
        /// </summary>
        public Rs232Channel(int port): base("Not used")
        {
            throw new NotImplementedException();
        }

        #endregion

        #region override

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

        #endregion
    }
}
