/*
 * Decodes a door-mode message pushed by the hub. After checking the op-code byte, it reads a group
 * ID from index 1 and takes the byte right after it as the DoorMode. It logs both before handing
 * the data to the base Parse.
 */
using System;

namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// Benachrichtigung, dass Zylinder oder Schnittstelle im Doorgerät verwaltet wird.
    /// </summary>
    public class DoorModeNotification : Notification<AAIpHub>
    {
        public PDUid PduID
        {
            get { return PDUid.DoorModeNotification; }
        }

        /// <summary>
        /// Device ID, die vom Hub kommt.
        /// </summary>
        public ID GroupID { get; private set; }

        /// <summary>
        /// Lock oder handle
        /// </summary>
        public DoorMode Mode { get; private set; }


        public DoorModeNotification(AAIpHub device, byte[] data): base(device, data)
        {
        }
        
        public override void Parse(byte[] data)
        {
            try
            {
                if (data[0] != (byte)PduID)
                {
                    throw new InvalidOperationException("PDU Id");
                }

                GroupID = new ID(data, 1);
                // The index of the mode byte depends on the ID length: with a 2-byte ID it is
                // data[3]. A byte with no matching DoorMode name is kept as its number, because
                // enum casts do not check range.
                Mode = (DoorMode)data[1 + GroupID.Length];

                Log.Debug($"Notification: Endgerät {GroupID.Value}, DoorMode {Mode.ToString()}");

                base.Parse(data);
            }
            catch (ArgumentException ae)
            {
                throw ae;
            }
            catch (Exception ex)
            {
                throw new ArgumentException("DoorControl/DoorModeNotification Data", ex);
            }
        }
    }
}
