/*
 * Four plain int properties with no initial values, so each is 0 until set.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class SuperiorSubordinateRuleType
    {
        public int UnknownApplicationGroupSuperior { get; set; }
        public int KnownApplicationGroupSuperior { get; set; }
        public int Personal { get; set; }
        public int Group { get; set; }
    }
}
