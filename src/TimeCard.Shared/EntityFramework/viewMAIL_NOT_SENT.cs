/*
 * Holds a pair of non-nullable int ids for one mail row.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewMAIL_NOT_SENT
        {
            public int Id { get; set; }
            public int refMail { get; set; }
        }
    
}
