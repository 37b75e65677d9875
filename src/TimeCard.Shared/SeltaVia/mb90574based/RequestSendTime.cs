/*
 * Handles a device's request for the current time. Parse only checks that the function ID is 2,
 * because the request carries no payload of its own. CreateResponse builds the ResponseSendTime
 * that supplies the time.
 */
using System;

namespace SeltaVia.mb90574based
{
    public class RequestSendTime : RequestMB90574<MB90574Based>
    {
        public RequestSendTime(MB90574Based device, byte[] data) : base(device, data)
        {
            Log.Debug("Function: {0}", OnlineRequest.SendTime.ToString());
        }

        public override void Parse(byte[] data)
        {
            if (this.Function != 2)
            {
                throw new InvalidOperationException("Online request: Function ID");
            }
        }

        internal override TelegramMB90574<MB90574Based> CreateResponse()
        {
            return new ResponseSendTime(this);
        }
    }
}
