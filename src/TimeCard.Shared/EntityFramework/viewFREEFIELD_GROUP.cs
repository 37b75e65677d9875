/*
 * Holds one free-field value for a group; Value and Name are strings that may be null.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewFREEFIELD_GROUP
        {
            public int Id { get; set; }
            public int refFreeField { get; set; }
            public int refGroup { get; set; }
            public string Value { get; set; }
            public string Name { get; set; }
        }
    
}
