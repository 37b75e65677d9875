namespace Microsoft.Tools.WindowsDevicePortal.RSCT
{
    using System;
    using System.Net.Http;

    /// <summary>
    /// Provides data for <see cref="DevicePortal.AppInstallStatus"/> events.
    /// </summary>
    public class ApplicationInstallStatusEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationInstallStatusEventArgs"/> class.
        /// </summary>
        /// <param name="status">The status of the operation.</param>
        /// <param name="phase">The phase in which the status was reported.</param>
        /// <param name="message">A custom message describing the status event.</param>
        internal ApplicationInstallStatusEventArgs(ApplicationInstallStatus status, ApplicationInstallPhase phase, string message = "")
        {
            // The values are fixed once set here, because the setters are private. An omitted
            // message becomes an empty string, not null.
            this.Status = status;
            this.Phase = phase;
            this.Message = message;
        }

        /// <summary>
        /// Gets the status reported in the install event.
        /// </summary>
        public ApplicationInstallStatus Status { get; private set; }

        /// <summary>
        /// Gets the phase in which the status event was reported.
        /// </summary>
        public ApplicationInstallPhase Phase { get; private set; }

        /// <summary>
        /// Gets the custom message describing the status event.
        /// </summary>
        public string Message { get; private set; }
    }

    /// <summary>
    /// Provides data for <see cref="DevicePortal.DeviceConnectionStatusEvent"/> events.
    /// </summary>
    public class DeviceConnectionStatusEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceConnectionStatusEventArgs"/> class.
        /// </summary>
        /// <param name="status">The connection status of the Windows device.</param>
        /// <param name="phase">The phase in which the status was reported.</param>
        /// <param name="message">A custom message describing the connection status event.</param>
        internal DeviceConnectionStatusEventArgs(DeviceConnectionStatus status, DeviceConnectionPhase phase, string message = "")
        {
            // The constructor is internal, so only this assembly can raise these events. Status,
            // phase and message never change after this.
            this.Status = status;
            this.Phase = phase;
            this.Message = message;
        }

        /// <summary>
        /// Gets the status reported in the connection status event.
        /// </summary>
        public DeviceConnectionStatus Status { get; private set; }

        /// <summary>
        /// Gets the phase in which the status event was reported.
        /// </summary>
        public DeviceConnectionPhase Phase { get; private set; }

        /// <summary>
        /// Gets the custom message describing the connection status event.
        /// </summary>
        public string Message { get; private set; }
    }

    /// <summary>
    /// Provides data for <see cref="DevicePortal.WebSocketMessageReceived{T}"/> events.
    /// </summary>
    /// <typeparam name="T">The type the message should be deserialized to.</typeparam>
    public class WebSocketMessageReceivedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WebSocketMessageReceivedEventArgs{T}"/> class.
        /// </summary>
        /// <param name="message">The message returned from the device.</param>
        internal WebSocketMessageReceivedEventArgs(T message)
        {
            // The message arrives already deserialized to T. Nothing here parses or checks it.
            this.Message = message;
        }

        /// <summary>
        /// Gets the message that was deserialized from the Windows device.
        /// </summary>
        public T Message { get; private set; }
    }
}
