/*
 * Holds one free-field value for a working profile; Value and Name may be null.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewFREEFIELD_WORKING
        {
            public int Id { get; set; }
            public int refFreeField { get; set; }
            public int refWorkingProfile { get; set; }
            public string Value { get; set; }
            public string Name { get; set; }
        }
    
}
