/*
 * Builds the reply to a hello message. The frame holds the op-code byte, then the hub's
 * application version, then the polling interval in seconds as a UintVar, in that order. The
 * version and interval are also logged at debug level.
 */
using System;
using System.Collections.Generic;

namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// lt Antwort ist für SeltaVia uninteressant
    /// </summary>
    public class HelloResponse : Response<AAIpHub>
    {
        public PDUid PduID { get { return PDUid.HelloResponse; } }

        public HelloResponse(AAIpHub device)
            : base(device)
        {
            this.bytes.Add((byte)PduID);
            Version Version = new Version(device.ApplicationVersion);
            bytes.AddRange(Version.ToByteArray());
            UintVar Pooling = new UintVar((uint)device.GetPoolingIntervalInSec());
            bytes.AddRange(Pooling.ToByteArray());
            Log.Debug("ACU App Version: {0} Pooling: {1}", Version, Pooling.Value);
        }
    }
}
