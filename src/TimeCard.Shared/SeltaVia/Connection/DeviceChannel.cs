/*
 * Abstract base for byte-stream device connections: it keeps endpoint, logger and clamped timeout
 * and buffer settings, and leaves connecting, reading and writing to subclasses. Subclasses trace
 * traffic through LogTelegram, and Dispose disconnects once if still connected.
 */
using System;
using System.Net;
using NLog;

namespace SeltaVia.Connection
{
    public abstract class DeviceChannel : IDisposable, IDeviceChannel
    {
        private int _read_timeout = 10000;
        private int _write_timeout = 10000;
        private int _pooling_interval = 3;
        private int _bufferSize = 1024;

        /// <summary>
        /// A null name falls back to the concrete type's name, e.g. TcpIpChannel.
        /// </summary>
        public DeviceChannel(string Loggername)
        {
            IsDisposed = false;
            TelegramLogging = true;
            if (Loggername == null)
                Log = NLog.LogManager.GetLogger(GetType().Name);
            else
                Log = NLog.LogManager.GetLogger(Loggername);

            Log.Debug("Verbindungsobjekt vom Typ {0} wurde generiert.", GetType().ToString());
        }

        #region IDevice Member

        public int Port { get; protected set; }
        public IPAddress Ip { get; protected set; }

        /// <summary>
        /// Does nothing here; SslStreamChannel overrides it to accept and authenticate a device.
        /// </summary>
        public virtual void WaitOfDevice()
        {
        }

        public abstract bool Connected { get; }

        public abstract void Connect();

        public abstract void Disconnect();

        /// <summary>
        /// Throws unless a subclass overrides it, as SslStreamChannel does.
        /// </summary>
        public virtual byte ReadByte()
        {
            throw new NotImplementedException();
        }

        public abstract void Write(byte[] telegram, int timeout = -1);

        public abstract byte[] Read(int size = 0, int timeout = -1);

        protected void LogTelegram(byte[] data, string prefix = null)
        {
            // Nothing is logged when TelegramLogging is off or data is null or empty; without a
            // prefix the bytes are traced dash-separated on one line, with one as the prefix
            // followed by a Hex.Dump.
            if (TelegramLogging && data != null && data.Length > 0)
            {
                if (prefix == null)
                    Log.Trace(BitConverter.ToString(data));
                else
                    Log.Trace(prefix + "\n {0}", Hex.Dump(data, 16, true, true, true));
            }
        }

        #endregion

        #region IDisposeable Member

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Only the first call can disconnect, and only while Connected; later calls just log
        /// again.
        /// </summary>
        public virtual void Dispose()
        {
            if (!IsDisposed)
            {
                if (!IsDisposed && Connected)
                    Disconnect();
                IsDisposed = true;
            }

            Log.Debug("Verbindungsobjekt vom Typ {0} wurde disposed.", GetType().ToString());
            IsDisposed = true;
        }

        #endregion

        #region Properties

        protected Logger Log { get; private set; }

        public bool TelegramLogging { get; set; }

        public int ReadTimeoutInMs
        {
            get { return _read_timeout; }
            // Negative values clamp to 0, e.g. -5 becomes 0.
            set { _read_timeout = Math.Max(0, value); }
        }

        public int WriteTimeoutInMs
        {
            get { return _write_timeout; }
            set { _write_timeout = Math.Max(0, value); }
        }

        public int PoolingIntervalInSec
        {
            get { return _pooling_interval; }
            // Never below 1 second.
            set { _pooling_interval = Math.Max(1, value); }
        }

        public int BufferSize
        {
            get { return _bufferSize; }
            // Never below 256 bytes; setting 100 yields 256.
            set { _bufferSize = Math.Max(256, value); }
        }

        #endregion
    }
}
