namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// Base of the hub's answers to a command; the constructor decodes the received PDU through
    /// Parse. A result is not answered.
    /// </summary>
    public abstract class Result<T> : Telegram<T> where T : AAIpHub
    {
        protected Result(T device, byte[] data)
            : base(device, data)
        {
        }
    }
}
