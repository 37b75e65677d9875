/*
 * Entity class with NAME and DEVICENAME strings and a FLAG int, alongside a KEY_BONOBOX value.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class ENDDEVICE
    {
        public int PK_ENDDEVICE { get; set; }
        public int KEY_BONOBOX { get; set; }
        public string NAME { get; set; }
        public string DEVICENAME { get; set; }
        public int FLAG { get; set; }
    }
}
