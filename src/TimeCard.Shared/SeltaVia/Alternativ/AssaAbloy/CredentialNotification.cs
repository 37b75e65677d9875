/*
 * Handles a credential presented at a door and answers it. Parse reads the group id, the door
 * side, a UintVar count and then that many credential blocks, each decoded by
 * CredentialBlock.ReadCredential. CreateResponse then checks access for the first block only, and
 * only if that block is a CBDynamicDataBrabenia. It looks up the end device by the group id and
 * asks the device application for a verdict. The verdict sets IsAllowed and OpenMode, and decides
 * whether the reply is a failure indication or a door-opening command.
 */
using System;
using SeltaVia.Alternativ.AssaAbloy;
using SeltaVia.Alternativ.AssaAbloy.Credentials;

namespace SeltaVia.Alternativ.AssaAbloy
{
  public class CredentialNotification : Notification<AAIpHub>
  {
    public PDUid PduID => PDUid.CredentialNotification;

    public ID GroupID { get; private set; }
    public DoorSide DoorSide { get; private set; }
    public BlockArray<CredentialBlock> Credentials { get; private set; }
    public bool IsAllowed { get; private set; }
    /// <summary>
    /// OpenMode is 0 when access is refused, 1 when granted by card, and 2 when granted by double
    /// click; it is set only in CreateResponse.
    /// </summary>
    public int OpenMode { get; private set;}

    public CredentialNotification(AAIpHub device, byte[] data)
    :base(device, data)
    {
      IsAllowed = false;
      OpenMode = 0;
    }

    public override void Parse(byte[] data)
    {
      try
      {
        if (data[0] != (byte)PduID)
          throw new InvalidOperationException("PDU Id");
        int index = 1;
        GroupID = new ID(data, index);
        index += GroupID.Length;
        DoorSide = (DoorSide)data[index++];
        Credentials = new BlockArray<CredentialBlock>();
        UintVar NoOfCredentials = new UintVar(data, index);
        index += NoOfCredentials.Length;
        // Each block reports its own Length, so index moves past exactly one encoded block per
        // pass. A count of 0 leaves Credentials empty.
        for (int i = 0; i < (long)NoOfCredentials.Value; i++)
        {
          CredentialBlock cred = CredentialBlock.ReadCredential(data, index);
          index += cred.Length;
          Credentials.AddElement(cred);
        }

        Log.Info($"Zutrittsanfrage: Endgerät {GroupID.Value}, Site: {DoorSide.ToString()}, Credentials{Credentials}");

        base.Parse(data);
      }
      catch (ArgumentException ae)
      {
        throw ae;
      }
      catch (Exception e)
      {
        throw new ArgumentException("InputFromUser/CredentialNotification Data", e);
      }
    }

    /// <summary>
    /// Parse must have run first, because this method reads GroupID and Credentials. When
    /// Credentials is null, or the first block is of another type, IsAllowed keeps its earlier
    /// value; the constructor sets it to false.
    /// </summary>
    internal override Telegram<AAIpHub> CreateResponse()
    {
      bool enterKeypad = false;
      if (Credentials != null)
      {
        CredentialBlock cb = Credentials.GetAt(0);
        if (cb is CBDynamicDataBrabenia)
        {
          int no = ((CBDynamicDataBrabenia)cb).CardNo;
          Log.Debug("Berechtigung für Kartennummer {0} wird geprüft...", no);
          try
          {
            // If the group id is not a registered end device, no check is made and IsAllowed stays
            // as it was.
            if (Device.EndDevices.ContainsKey(GroupID.Value))
            {
              EndDevice ed = Device.EndDevices[GroupID.Value];
              AccessCode ret = ((IAccDeviceApplication)Device.DevApp).IsAccessAllowed(Device, no, ed);
              // Access counts as granted for PermittedByCard and for DoubleClick; DoubleClick
              // additionally marks the keypad case, which gives OpenMode 2.
              IsAllowed = (ret == AccessCode.PermittedByCard) || 
                          (ret == AccessCode.DoubleClick);
              enterKeypad = ret == AccessCode.DoubleClick;
            }
          }
          catch (Exception e) 
          { 
            // Any exception from the lookup or the access check is logged and treated as a
            // refusal.
            Log.Info(e, "Zutritt kann nicht geprüft werden.");
            IsAllowed = false; 
          }
            Log.Info("Berechtigung: {0}", IsAllowed ? "vorhanden" : "nicht vorhanden");
        }
      }
      
      BlockEnumArray<Indication> indications = 
        new BlockEnumArray<Indication>(IsAllowed ? Indication.Success : Indication.Failure);
      
      // Refused access is answered with a failure indication on the same door side, timed with
      // Timing(TimingMode.Time, 30). Granted access is answered with a door-opening command using
      // default timing.
      if (IsAllowed == false)
      {
        OpenMode = 0;
        return new IndicationCommand(Device, GroupID, DoorSide, indications, 
          new Timing(TimingMode.Time, 30));
      }
      else
      {
        OpenMode = enterKeypad ? 2 : 1;
        return new DoorOpeningCommand(Device, GroupID, IsAllowed, true, new Timing(TimingMode.Default));
      }
    }
  }
}
