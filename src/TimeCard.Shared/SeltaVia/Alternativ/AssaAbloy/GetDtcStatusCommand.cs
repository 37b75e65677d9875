/*
 * Builds the DTC status request for one device. It writes the PDU id, the device id, a selection
 * byte, and then two UintVar values: the maximum number of DTCs and the index of the first DTC.
 */
using System;
using System.Collections.Generic;

namespace SeltaVia.Alternativ.AssaAbloy
{
  public class GetDtcStatusCommand : Command<AAIpHub>
  {
    public PDUid PduID => PDUid.GetDTCStatusCommand;

    public GetDtcStatusCommand(AAIpHub device, DeviceID deviceID,
       DTCSelection section, Int16 maxNoDtc, Int16 indexOfFirstDtc)
    :base(device)
    {
      bytes.Add((byte)PduID);
      bytes.AddRange(deviceID.ToByteArray());
      bytes.Add((byte)section);
      // The Int16 arguments go to the UintVar constructor unchanged.
      bytes.AddRange(new UintVar(maxNoDtc).ToByteArray());
      bytes.AddRange(new UintVar(indexOfFirstDtc).ToByteArray());
    }
  }
}
