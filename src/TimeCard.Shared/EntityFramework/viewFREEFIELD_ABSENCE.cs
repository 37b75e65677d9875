/*
 * Holds one free-field value for an absence; Value and Name are strings that may be null.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewFREEFIELD_ABSENCE
        {
            public int Id { get; set; }
            public int refFreeField { get; set; }
            public int refAbsence { get; set; }
            public string Value { get; set; }
            public string Name { get; set; }
        }
    
}
