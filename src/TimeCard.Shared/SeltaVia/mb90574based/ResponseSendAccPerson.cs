/*
 * Replies to an access-file person request. It reads the record at the request's index from the
 * device, which is cast to ZetBBa, and wraps it in the standard header.
 */
using System.Collections.Generic;
using System.Linq;

namespace SeltaVia.mb90574based
{
    public class ResponseSendAccPerson : ResponseMB90574<MB90574Based>
    {
        public ResponseSendAccPerson(RequestSendAccPerson request) : base(request)
        {
            var data = ((ZetBBa)this.Device).ReadPersonDataFromAccessFile(request.Index);
            this.bytes.AddRange((IEnumerable<byte>)GenerateResultWithHeader(data));
        }
    }
}
