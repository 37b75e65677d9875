/*
 * Replies to access-file signature requests. Index 2 carries the device's signature check outcome
 * in Param_2, where zero means success. It is answered with ONLINE_MAXDATA bytes of 0xFF and no
 * header. Other indexes return the signature data read from the ZetBBa device behind the header.
 */
using System.Collections.Generic;
using System.Linq;

namespace SeltaVia.mb90574based
{
    public class ResponseSendAccSignature : ResponseMB90574<MB90574Based>
    {
        public ResponseSendAccSignature(RequestSendAccSignature request) : base(request)
        {
            if (request.Index == 2)
            {
                if (this.Param_2 == 0)
                    Log.Debug("ZuKo Datei Signatur erfolgreich übertragen.");
                else
                {
                    Log.Debug("ZuKo Datei Signaturprüfung fehlgeschlagen.");
                }


                this.bytes.AddRange(Enumerable.Repeat<byte>(byte.MaxValue, (int)ONLINE_MAXDATA));
                return;
            }

            var data = ((ZetBBa)this.Device).ReadSignatureFromAccessFile(request.Index);
            this.bytes.AddRange((IEnumerable<byte>)GenerateResultWithHeader(data));
        }
    }
}
