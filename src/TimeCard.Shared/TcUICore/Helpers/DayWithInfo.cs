/*
 * Plain data holder with no logic; every field starts null or false.
 */
namespace TcUICore.Helpers
{
    public class DayWithInfo
    {
        public System.DateTime? BookingTime;
        public int? RGB;
        public bool AlsoIllness;
        public bool IsRequested;
        public string Name;
        public string Key;
    }
}
