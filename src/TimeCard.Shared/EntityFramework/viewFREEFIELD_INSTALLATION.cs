/*
 * Holds one free-field value with no owner reference; Value and Name may be null.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewFREEFIELD_INSTALLATION
        {
            public int Id { get; set; }
            public int refFreeField { get; set; }
            public string Value { get; set; }
            public string Name { get; set; }
        }
    
}
