/*
 * Replies to a time request with six bytes taken from the application's time for this device. The
 * bytes are the year minus 1900, then month, day, hour, minute and second, one byte each. A year
 * in the 2000s is therefore sent as 100 or more.
 */
namespace SeltaVia.mb90574based
{
    public class ResponseSendTime : ResponseMB90574<MB90574Based>
    {
        public ResponseSendTime(RequestSendTime request) : base(request)
        {
            var bytes = new byte[6];
            var dt = Device.DevApp.GetTime(Device);

            bytes[0] = (byte)(dt.Year - 1900);
            bytes[1] = (byte)(dt.Month);
            bytes[2] = (byte)(dt.Day);
            bytes[3] = (byte)(dt.Hour);
            bytes[4] = (byte)(dt.Minute);
            bytes[5] = (byte)(dt.Second);
            Log.Debug("Zeit für die Synchronisation: {0}", dt.ToString("dd.MM.yyyy HH:mm:ss"));
            this.bytes.AddRange(GenerateResultWithHeader(bytes));
        }
    }
}
