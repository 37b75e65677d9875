/*
 * Plain entity class for TViewTableSelection rows: the id, refViewTable and orderno integers, plus
 * the columnName and columnAlias strings.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class TViewTableSelection
    {
        public int id { get; set; }
        public int refViewTable { get; set; }
        public int orderno { get; set; }
        public string columnName { get; set; }
        public string columnAlias { get; set; }
    }
}
