/*
 * Maps an ExcelColumn label to a Name with an int ColumnType, keyed by Id.
 */
using System.Web;

namespace eAU_Manager.Models
{
    public class ImportColumnsView
    {
        public int Id { get; set; }
        public string ExcelColumn { get; set; }
        public string Name { get; set; }
        public int ColumnType { get; set; }
    }
}
