namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// Base of the messages the hub sends on its own (credential read, state changes, DTC ...);
    /// the constructor decodes the received PDU through Parse. A notification gets no reply unless
    /// the subclass builds one in CreateResponse.
    /// </summary>
    public abstract class Notification<T> : Telegram<T> where T : AAIpHub
    {
        protected Notification(T device, byte[] data)
            : base(device, data)
        {
        }
    }
}
