/*
 * Holds one row from EntitiesModel.fctCreateMaskDayCal: a refAbsApp id and a tag date.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public class fctCreateMaskDayCal_Result
    {
        public Nullable<int> refAbsApp { get; set; }
        public Nullable<System.DateTime> tag { get; set; }
    }
}
