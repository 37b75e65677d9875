using System;

namespace SeltaVia
{
    /// <summary>
    /// Asks the host whether the device is an access-control terminal and, if so, for the RSA
    /// modulus that the terminal must hold.
    /// </summary>
    public class AccEventArgs : EventArgs
    {
        public bool IsAccTerminal { get; set; }
        public byte[] PublicKey { get; set; }
    }

    /// <summary>
    /// Hands the RSA-encrypted session key of the terminal to the host, which sets the decrypted
    /// AES key.
    /// </summary>
    public class AccSessionDecryptEventArgs : EventArgs
    {
        public AccSessionDecryptEventArgs(byte[] encryptedData)
        {
            EncryptedData = encryptedData;
        }

        public byte[] EncryptedData { get; private set; }
        public byte[] DecryptedKey { get; set; }
    }

    /// <summary>
    /// Result of one communication pass: Exc is null when it succeeded.
    /// </summary>
    public class DeviceStateEventArgs : EventArgs
    {
        public DeviceStateEventArgs(Exception exc)
        {
            Exc = exc;
        }

        public Exception Exc { get; private set; }
    }

    /// <summary>
    /// An end device (reader, lock) of the device that was added or whose version is known.
    /// </summary>
    public class EndDeviceEventArgs : EventArgs
    {
        public EndDeviceEventArgs(EndDevice endDevice)
        {
            EndDevice = endDevice;
        }

        public EndDevice EndDevice { get; private set; }
    }

    /// <summary>
    /// The connection state a device has changed to.
    /// </summary>
    public class DeviceOnlineStateEventArgs : EventArgs
    {
        public DeviceOnlineStateEventArgs(DeviceOnlineState state)
        {
            State = state;
        }

        public DeviceOnlineState State { get; private set; }
    }
}
