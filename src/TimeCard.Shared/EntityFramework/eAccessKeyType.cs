/*
 * Lists five access key kinds as settable int properties, each zero until assigned, so any
 * distinct values must come from whoever fills them.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class eAccessKeyType
    {
        /// <summary>
        /// Typ RFID Transponder.
        /// </summary>
        public int RFID { get; set; }
        public int Bluetooth { get; set; }
        public int PIN { get; set; }
        public int Number { get; set; }
        public int Hash { get; set; }
    }
}
