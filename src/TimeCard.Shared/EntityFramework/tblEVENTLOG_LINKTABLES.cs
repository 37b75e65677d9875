/*
 * Logs one change to a table that pairs two columns. Each side has a column name, a value and a
 * table name string, alongside an action code, user and time.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public partial class tblEVENTLOG_LINKTABLES
    {
        public int Id { get; set; }
        public int eAction { get; set; }
        public string User { get; set; }
        public System.DateTime ActionTime { get; set; }
        public string TableName { get; set; }
        public string ColName1 { get; set; }
        public string ColName2 { get; set; }
        public string Value1 { get; set; }
        public string Value2 { get; set; }
        public string Value1Tbl { get; set; }
        public string Value2Tbl { get; set; }
    }
}
