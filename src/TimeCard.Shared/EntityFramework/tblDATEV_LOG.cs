/*
 * Holds one timestamped log text, with the person stored as a string rather than as a key.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public partial class tblDATEV_LOG
    {
        public int Id { get; set; }
        public System.DateTime ActionTime { get; set; }
        public string Person { get; set; }
        public string Text { get; set; }
    }
}
