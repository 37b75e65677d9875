/*
 * Numeric alarm type codes. Because they are static readonly rather than const, they cannot serve
 * as switch case labels, and without DataMember they are not serialized.
 */
using System.Runtime.Serialization;

namespace Brabenia.TimeCard.TcTerminalServer.Data
{
    [DataContract]
    public class IAlarm
    {
        public static readonly int ALARM_OPEN_DOOR = 1;
        public static readonly int ALARM_OPEN_DEVICE = 2;
        public static readonly int ALARM_SENSOR_CONNECTION_ERROR = 3;
        public static readonly int ALARM_CLOSE_TIME_VIOLATION = 4;
        public static readonly int ALARM_ACCESS_BLOCK_FAIL = 5;

        public static readonly int ALARM_USED_BLOCKED_ACCESS_KEY = 10;
        public static readonly int ALARM_USED_INVALID_ACCESS_KEY_TRIALS = 11;

        public static readonly int ALARM_TRANSMIT_AC_FILE_ERROR = 12;

    }
}
