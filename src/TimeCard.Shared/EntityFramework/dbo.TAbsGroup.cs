/*
 * Plain entity class for TAbsGroup rows: an integer id plus name and description strings.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class TAbsGroup
    {
        public int id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
    }
}
