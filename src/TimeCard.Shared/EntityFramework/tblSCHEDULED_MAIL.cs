/*
 * Holds the subject and text of a mail for a message profile, tied to one scheduled task.
 */
namespace Brabenia.TimeCard.EntityFramework
{
public class tblSCHEDULED_MAIL
{
    public int Id { get; set; }

    public int refMESSAGEPROFILE { get; set; }

    public string Text { get; set; }

    public string Subject { get; set; }

    public int refSCHEDULED_TASK { get; set; }



    public virtual tblSCHEDULED_TASK tblSCHEDULED_TASK { get; set; }

}

}
