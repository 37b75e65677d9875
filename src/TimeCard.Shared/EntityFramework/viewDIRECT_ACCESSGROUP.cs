/*
 * Holds a pair of non-nullable int references linking two records.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewDIRECT_ACCESSGROUP
        {
            public int refAcPerson { get; set; }
            public int refAcDirectAccessGroup { get; set; }
        }
}
