/*
 * Entity class joining a KEY_ACCESS and a KEY_ACCESSGROUP value, with an entry and an exit device
 * number and a device type int for each.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class ACCESSGROUPPROFILE
    {
        public int PK_ACCESSGROUPPROFILE { get; set; }
        public int KEY_ACCESS { get; set; }
        public int KEY_ACCESSGROUP { get; set; }
        public int ENTRYDEVICE { get; set; }
        public int EXITDEVICE { get; set; }
        public int ENTRYDEVICETYPE { get; set; }
        public int EXITDEVICETYPE { get; set; }
    }
}
