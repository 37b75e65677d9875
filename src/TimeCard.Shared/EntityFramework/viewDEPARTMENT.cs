/*
 * Holds one department-style group row with name, description, format, level and status flags.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewDEPARTMENT
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public string Format { get; set; }
            public bool Department { get; set; }
            /// <summary>
            /// Level is a byte, so it ranges from 0 to 255.
            /// </summary>
            public byte Level { get; set; }
            public bool Deleted { get; set; }
            public bool Generated { get; set; }
            public bool Active { get; set; }
        }
    
}
