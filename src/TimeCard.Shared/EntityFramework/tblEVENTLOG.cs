/*
 * Logs one change as an action code, time, user and value. It names the table and column and gives
 * the row's int key instead of using navigation properties.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public partial class tblEVENTLOG
    {
        public int Id { get; set; }
        public int eAction { get; set; }
        public System.DateTime ActionTime { get; set; }
        public string TableName { get; set; }
        public string ColumnName { get; set; }
        public int TablePk { get; set; }
        public string User { get; set; }
        public string Value { get; set; }
    }
}
