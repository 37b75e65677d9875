/*
 * Holds one free-field value for a work operation; Value and Name may be null.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewFREEFIELD_WORKOPERATION
        {
            public int Id { get; set; }
            public int refFreeField { get; set; }
            public int refWorkOperation { get; set; }
            public string Value { get; set; }
            public string Name { get; set; }
        }
}
