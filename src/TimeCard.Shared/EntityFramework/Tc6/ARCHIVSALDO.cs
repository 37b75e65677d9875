/*
 * Entity class holding six int values per KEY_MITARBEITER and KEY_ARCHIV pair: three GLEITZEIT
 * variants, RESTURLAUB, MONATSBEGINN and KARENZKONTO.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class ARCHIVSALDO
    {
        public int PK_ARCHIVSALDO { get; set; }
        public int KEY_MITARBEITER { get; set; }
        public int KEY_ARCHIV { get; set; }
        public int GLEITZEIT { get; set; }
        public int RESTURLAUB { get; set; }
        public int GLEITZEITZWEI { get; set; }
        public int MONATSBEGINN { get; set; }
        public int KARENZKONTO { get; set; }
        public int GLEITZEITDREI { get; set; }
    }
}
