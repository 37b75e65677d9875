/*
 * Handles keypad input at a door and answers it. Parse reads the group id and door side, and then
 * the keyed string if any bytes remain. CreateResponse logs the keys and chooses the reply from
 * IsAllowed. A refusal gets a failure indication with Timing(TimingMode.Time, 10). A grant gets a
 * door-opening command with Timing(TimingMode.Time, 30).
 */
using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
  public class KeypadNotification : Notification<AAIpHub>
  {
    public PDUid PduID => PDUid.KeypadNotification;

    public ID GroupID { get; private set; }
    public DoorSide DoorSide { get; private set; }
    public AAString Keys { get; private set; }
    public bool IsAllowed { get; private set;}

    public KeypadNotification(AAIpHub device, byte[] data)
    :base(device, data)
    {
      IsAllowed = false;
      Keys = null;
    }

    public override void Parse(byte[] data)
    {
      try
      {
        if (data[0] != (byte)PduID)
          throw new InvalidOperationException("PDU Id");
        GroupID = new ID(data, 1);
        DoorSide = (DoorSide)data[1 + GroupID.Length];
        // The keys begin after the PDU id, the group id and the door side byte. With a 4-byte
        // group id, for example, they start at offset 6 and are read only when the data is longer
        // than 6 bytes. Otherwise Keys stays null.
        if (data.Length > GroupID.Length + 2)
          Keys = new AAString(data, GroupID.Length + 2);

        Log.Debug($"Zutrittsanfrage: Endgerät {GroupID.Value}, Site {DoorSide.ToString()}, Keys length {Keys?.Length}.");

        base.Parse(data);
      }
      catch (ArgumentException ae)
      {
        throw ae;
      }
      catch (Exception e)
      {
        throw new ArgumentException("InputFromUser/KeypadNotification Data", e);
      }
    }

    /// <summary>
    /// IsAllowed is read here, not computed. The constructor sets it to false.
    /// </summary>
    internal override Telegram<AAIpHub> CreateResponse()
    {
      // The null-conditional check covers both a missing Keys and an empty value.
      if (String.IsNullOrEmpty(Keys?.Value) == false)
      {
        Log.Debug("Berechtigung für Personalnummer {0} wird geprüft...", Keys.Value);
        Log.Debug("Berechtigung: {0}", IsAllowed ? "vorhanden" : "nicht vorhanden");
      }

      BlockEnumArray<Indication> indications =
        new BlockEnumArray<Indication>(IsAllowed ? Indication.Success : Indication.Failure);
      
      if (IsAllowed == false)
        return new IndicationCommand(Device, GroupID, DoorSide, indications, new Timing(TimingMode.Time, 10));
      else
        return new DoorOpeningCommand(Device, GroupID, IsAllowed, true, new Timing(TimingMode.Time, 30));
    }
  }
}
