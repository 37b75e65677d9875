/*
 * Plain settable data for one import column: an integer id and column type, plus Excel column and
 * name strings; the empty regions add no constructors.
 */
namespace Brabenia.TimeCard.WebServer.Models
{
    public class ImportColumnsView
    {
        #region Constructor
        #region Constructor Functions

        #endregion
        #region Public Functions

        #endregion
        #endregion
        #region Properties
        public int Id { get; set; }
        public string ExcelColumn { get; set; }
        public string Name { get; set; }
        public int ColumnType { get; set; }
        #endregion
    }
}
