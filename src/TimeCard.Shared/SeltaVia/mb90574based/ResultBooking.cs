/*
 * Wraps a device's answer to a booking request. A non-empty payload is decoded into a
 * DeviceMessage starting at offset 0. Null or empty data leaves Booking null, which ToString
 * reports as no booking present.
 */
using Brabenia.TimeCard.EntityFramework;

namespace SeltaVia.mb90574based
{
    public class ResultBooking : ResultMB90574<MB90574Based, CommandGetBooking>
    {
        public DeviceMessage Booking { get; private set; }

        public ResultBooking(CommandGetBooking cmd, byte[] data) : base(cmd, data, TargetApp.ID_APPLIC)
        {
        }

        public override void Parse(byte[] data)
        {
            if (data != null && data.Length != 0)
            {
                this.Booking = new DeviceMessage(data, 0);
                Log.Debug(this.Booking.ToString());
                Log.Trace(Hex.Dump(data, 16, true, true, true));
            }
        }

        public override string ToString()
        {
            if (this.Booking == null)
                return "Keine Buchung vorhanden.";
            return this.Booking.ToString();
        }

    }
}
