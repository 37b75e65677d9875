/*
 * Holds one group record as plain get/set properties with no behaviour.
 */
namespace Brabenia.TimeCard.EntityFramework {
    public partial class uspGetLoggedUsersGroup_Result {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Format { get; set; }
        public bool Department { get; set; }
        /// <summary>
        /// Level is a byte, so it holds only 0 to 255; assigning a larger int needs an explicit
        /// cast, which wraps when unchecked and throws when checked.
        /// </summary>
        public byte Level { get; set; }
        public bool Deleted { get; set; }
        public bool Generated { get; set; }
        public bool Active { get; set; }
    }
}
