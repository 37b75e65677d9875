/*
 * Holds one row from EntitiesModel.fctGetAbscences: a refPerson and calendarDate with name, token,
 * eType, color, factor and isTemp. Every property is nullable, so NULL columns load as null.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public class fctGetAbscences_Result
    {
        public Nullable<int> refPerson { get; set; }
        public Nullable<System.DateTime> calendarDate { get; set; }
        public string name { get; set; }
        public string token { get; set; }
        public Nullable<int> eType { get; set; }
        public Nullable<int> color { get; set; }
        public Nullable<int> factor { get; set; }
        public Nullable<bool> isTemp { get; set; }
    }
}
