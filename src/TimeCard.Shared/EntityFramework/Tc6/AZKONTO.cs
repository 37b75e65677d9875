/*
 * Entity class describing one row with name strings, many boolean switches and int values such as
 * LOHNART, RGB and PSCHWELLWERT; it carries an Id_Db_7 int like several other classes here.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class AZKONTO
    {
        public int PK_AZKONTO { get; set; }
        public int ID { get; set; }
        public string KEYKURZNAME { get; set; }
        public string KURZNAME { get; set; }
        public string ANZEIGENAME { get; set; }
        public string BESCHREIBUNG { get; set; }
        public bool DEFAULTAZKONTO { get; set; }
        public bool USERKONTO { get; set; }
        public bool ANWESEND { get; set; }
        public bool ABWESEND { get; set; }
        public bool DISABLED { get; set; }
        public bool TERMINAL { get; set; }
        /// <summary>
        /// Non-nullable, so a row built in code without this value holds DateTime.MinValue,
        /// 0001-01-01 00:00.
        /// </summary>
        public DateTime ERSATZZEIT { get; set; }
        public bool EZENABLED { get; set; }
        public bool SENDTERM { get; set; }
        public int LOHNART { get; set; }
        public bool EZSOLLZEIT { get; set; }
        public bool RUNDZUL { get; set; }
        public bool PROJEKTZEIT { get; set; }
        /// <summary>
        /// RGB is one int rather than separate colour components.
        /// </summary>
        public int RGB { get; set; }
        public bool LEGENDE { get; set; }
        public int PSCHWELLWERT { get; set; }
        public bool SENDANTRAGSWESEN { get; set; }
        public bool GZZZULASSEN { get; set; }
        public string NLZ { get; set; }
        public bool SENDWEBTERMINAL { get; set; }
        public int Id_Db_7 { get; set; }
    }
}
