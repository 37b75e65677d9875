/*
 * Parses the hub's device list and rebuilds the hub's end-device table from it. Parse logs a hex
 * dump, checks the PDU id, clears the end devices and reads a UintVar count of DeviceDefinition
 * entries. It passes each entry to DeviceAdded. DeviceAdded records the gateway whose device id
 * equals its host id as the hub's own id. It registers locks hosted by that id under a short hex
 * key. After the loop the hub is sent the DEVICE_INFO action.
 */
using System;
using System.Linq;

namespace SeltaVia.Alternativ.AssaAbloy
{
  public class DeviceListResult : Result<AAIpHub>
  {
    public PDUid PduID => PDUid.DeviceListResult;

    public BlockArray<DeviceDefinition> Devices { get; private set; }

    public DeviceListResult(AAIpHub device, byte[] data)
    :base(device, data)
    {     
    }

    public override void Parse(byte[] data)
    {
      Log.Info("Parse " + data.Length.ToString());
      // Every byte is logged as two hex digits and a space; the string is built by concatenation,
      // so its cost grows with the square of the data length.
      string hexOutput = String.Empty;
      for (int i = 0; i < data.Length; i++)
      {
        var b = data[i];
        hexOutput += $"{b:X02} ";
      }
      Log.Info(hexOutput);
      try
      {
        if (data[0] != (byte)PduID)
          throw new InvalidOperationException("PDU Id");
        int index = 1;
        Devices = new BlockArray<DeviceDefinition>();
        UintVar nd = new UintVar(data, index);
        index += nd.Length;
        Log.Info("Value " + nd.Value.ToString() + "  index " + index.ToString());
        // The table is cleared before any entry is read, so a parse that fails midway leaves only
        // the devices added so far.
        Device.ResetEndDevices();
        for (int i = 0; i < (long)nd.Value; i++)
        {
          Log.Info("Device " + i.ToString());
          DeviceDefinition dev = new DeviceDefinition(data, index);
          index += dev.Length;
          Devices.AddElement(dev);

          Log.Debug("{0}", dev);

          DeviceAdded(dev);
        }
        Device.SendAction(Brabenia.TimeCard.EntityFramework.tblDEVICE.Action.DEVICE_INFO);
        base.Parse(data);
      }
      catch (ArgumentException ae)
      {
        throw ae;
      }
      catch (Exception e)
      {
        throw new ArgumentException("OperationMaintenance/DeviceListResult Data", e);
      }
    }

    /// <summary>
    /// Entry order matters. A lock is only registered once Device.DeviceID is set, so locks listed
    /// before their gateway fall through to the unknown-device log.
    /// </summary>
    protected virtual void DeviceAdded(DeviceDefinition dd)
    {
      if (dd.DeviceType == ProductClass.Gateway
         && dd.DeviceID.ID.SequenceEqual<byte>(dd.Host.ID))
      {
        Device.DeviceID = dd.Host.ID;
        Log.Debug("Host Device");
      }
      else if (dd.DeviceType == ProductClass.Lock
         && Device.DeviceID != null
         && dd.Host.ID.SequenceEqual<byte>(Device.DeviceID))
      {
        // The key is bytes 5 to 7 of the lock's device id as uppercase hex. For example, bytes
        // 0x0A 0x1B 0x2C give "0A1B2C". Ids shorter than 8 bytes leave the three bytes at zero.
        byte[] id = new byte[3];
        if (dd.DeviceID.ID.Length >= 8)
          Array.Copy(dd.DeviceID.ID, 5, id, 0, id.Length);
        string ids = BitConverter.ToString(id).Replace("-", "");
        // A key that is already present is not added again; the entry is logged instead.
        if (Device.EndDevices.ContainsKey(ids) == false)
        {
          Log.Info("Endgerät: {0} ", ids);
          Device.AddEndDevice(new EndDevice(dd.DeviceID.ID,
            EndDeviceClass.LockUnit, ids));
        }
        else
          Log.Info("Unbekanntes Gerät [1]: {0}", dd);
      }
      else
        Log.Info("Unbekanntes Gerät [2]: {0}", dd);

      Log.Debug("Aktuelle Anzahl Modulen: {0}", Device.EndDevices.Count);
    }
  }
}
