/*
 * Holds the department-style group columns of viewDEPARTMENT plus one profile reference.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewGROUP_WITH_PROFILE
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public string Format { get; set; }
            public bool Department { get; set; }
            public byte Level { get; set; }
            public bool Deleted { get; set; }
            public bool Generated { get; set; }
            public bool Active { get; set; }
            /// <summary>
            /// TREC_PROFILE_ID is non-nullable, so an unset value reads as 0, not null.
            /// </summary>
            public int TREC_PROFILE_ID { get; set; }
        }
    
}
