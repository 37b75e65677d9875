/*
 * Entity class holding AN and VON ints, BETREFF and TEXT strings, an ERSTELLZEIT, a STATUS code
 * and a nullable ABWANTRAGNUMMER.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class BENUTZERNACHRICHT
    {
        public int PK_BENUTZERNACHRICHT { get; set; }
        public int AN { get; set; }
        public int VON { get; set; }
        public string BETREFF { get; set; }
        public string TEXT { get; set; }
        public DateTime ERSTELLZEIT { get; set; }
        public int STATUS { get; set; }
        public int? ABWANTRAGNUMMER { get; set; }
    }
}
