/*
 * Replies to an access-file time list request. It reads the list data at the request's index from
 * the device, cast to ZetBBa, and sends it behind the standard header.
 */
using System.Collections.Generic;
using System.Linq;

namespace SeltaVia.mb90574based
{
    public class ResponseSendAccTimeList : ResponseMB90574<MB90574Based>
    {
        public ResponseSendAccTimeList(RequestSendAccTimeList request) : base(request)
        {
            var data = ((ZetBBa)this.Device).ReadListDataFromAccessFile(request.Index);
            this.bytes.AddRange((IEnumerable<byte>)GenerateResultWithHeader(data));
        }
    }
}
