/*
 * Parses an access-check request from a device. The constructor only logs the function. Parse
 * validates the function ID and the payload length, then reads the sensor number and an ASCII date
 * and time stamp from fixed offsets. Type and CardNo come from the base parameters, not from the
 * bytes read here. CreateResponse pairs the request with a ResponseSendAccessAllowed, which
 * decides whether the card may pass.
 */
using System;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Text;
using Brabenia.TimeCard.EntityFramework;

namespace SeltaVia.mb90574based
{
    public class RequestSendAccessAllowed : RequestMB90574<MB90574Based>
    {
        /// <summary>
        /// 1 = RFID Check
        /// 2 = RFID Workaround Check
        /// </summary>
        public int Type { get { return Param_1; } }

        /// <summary>
        /// Card Nr. of person to check access
        /// </summary>
        public int CardNo { get { return Param_2; } }



        /// <summary>
        /// SensorNo, who try to access.
        /// </summary>
        public int SensorNo { get; private set; }

        /// <summary>
        /// Datetime of try access
        /// </summary>
        public DateTime Timestamp { get; private set; }

        public RequestSendAccessAllowed(MB90574Based device, byte[] data) : base(device, data)
        {
            Log.Debug("Function: {0}", OnlineRequest.SendAccesAllowed.ToString());
        }
        
        public override void Parse(byte[] data)
        {
            // Function 6 is the only ID this class accepts. Any other value means the telegram
            // reached the wrong request type.
            if (this.Function != 6)
            {
                throw new InvalidOperationException("Online request: Function ID");
            }

            // The timestamp ends with the seconds at offsets 30–31, so 32 bytes is the shortest
            // payload all fields can be read from.
            if (data == null || data.Length < 32)
            {
                throw new System.IO.InvalidDataException("online RequestAccessAllowed data");
            }

            // Four bytes at offsets 14–17, read as an Int32 in host byte order by BitConverter.
            this.SensorNo = BitConverter.ToInt32(data, 14);

            // Parse Time
            int day = int.Parse(Encoding.ASCII.GetString(data.Skip(18).Take(2).ToArray()));
            // The day was taken from offsets 18–19. Month, year, hour, minute and second follow at
            // 20, 22, 26, 28 and 30 as ASCII decimal digits, so the layout is DDMMYYYYhhmmss.
            // int.Parse throws a FormatException if a field holds anything but digits, so "07"
            // gives 7 but "7 " fails.
            int month = int.Parse(Encoding.ASCII.GetString(data.Skip(20).Take(2).ToArray()));
            int year = int.Parse(Encoding.ASCII.GetString(data.Skip(22).Take(4).ToArray()));
            int hour = int.Parse(Encoding.ASCII.GetString(data.Skip(26).Take(2).ToArray()));
            int minute = int.Parse(Encoding.ASCII.GetString(data.Skip(28).Take(2).ToArray()));
            int second = int.Parse(Encoding.ASCII.GetString(data.Skip(30).Take(2).ToArray()));

            // DateTime throws ArgumentOutOfRangeException for impossible values such as month 13
            // or hour 24, so a malformed stamp aborts Parse.
            this.Timestamp = new DateTime(year, month, day, hour, minute, second);
            Log.Debug("Type: {0}, CardNo: {1}, SensorNo: {2}, Time: {3}", this.Type, this.CardNo, this.SensorNo, this.Timestamp);
        }

        internal override TelegramMB90574<MB90574Based> CreateResponse()
        {
            return new ResponseSendAccessAllowed(this);
        }
        
    }
}
