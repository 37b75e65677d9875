/*
 * Entity class made only of settable properties; when a row is built in code, unset ints hold 0
 * and ERSTELLDATUM holds DateTime.MinValue.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class ABTEILUNG
    {
        public int PK_ABTEILUNG { get; set; }
        public int ORDNNR { get; set; }
        public string NAME { get; set; }
        public DateTime ERSTELLDATUM { get; set; }
        public string BEMERKUNG { get; set; }
        public bool DISABLED { get; set; }
        public int KEY_ABTEILUNG { get; set; }
        public int Id_Db_7 { get; set; }
        public string NewName { get; set; }
    }
}
