/*
 * Carries thirteen absence kinds as settable int properties, one per name. None has an
 * initializer, so every value reads zero until code or data assigns it.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class eAbsenceType
    {
        
        /// <summary>
        /// Short names are used as they stand; because the class is partial, another declaration
        /// can add members.
        /// </summary>
        public int MED { get; set; }
        public int OOB { get; set; }
        public int BW { get; set; }
        public int FlTime { get; set; }
        public int AT { get; set; }
        public int ILL { get; set; }
        public int Break { get; set; }
        public int School { get; set; }
        public int TaTime { get; set; }
        public int HOL { get; set; }
        public int Time { get; set; }
        public int User { get; set; }
        public int PH { get; set; }
        
    }
}
