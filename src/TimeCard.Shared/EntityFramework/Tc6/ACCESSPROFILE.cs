/*
 * Entity class combining KEY_BONOBOX, KEY_ACCESS and KEY_ENDDEVICE int values in one row.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class ACCESSPROFILE
    {
        public int PK_ACCESSPROFILE { get; set; }
        public int KEY_BONOBOX { get; set; }
        public int KEY_ACCESS { get; set; }
        public int KEY_ENDDEVICE { get; set; }
    }
}
