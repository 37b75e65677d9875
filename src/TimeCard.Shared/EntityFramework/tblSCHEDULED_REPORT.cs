/*
 * Links a scheduled task to a stored report and, optionally, to a message profile;
 * refMESSAGEPROFILE is nullable, while the other two keys are not.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
public class tblSCHEDULED_REPORT
{
    public int Id { get; set; }

    public int refSCHEDULED_TASK { get; set; }

    public Nullable<int> refMESSAGEPROFILE { get; set; }

    public int refREPORT { get; set; }



    public virtual tblMESSAGEPROFILE tblMESSAGEPROFILE { get; set; }

    public virtual tblREPORT_XTRA_STORAGE tblREPORT_XTRA_STORAGE { get; set; }

    public virtual tblSCHEDULED_TASK tblSCHEDULED_TASK { get; set; }

}

}
