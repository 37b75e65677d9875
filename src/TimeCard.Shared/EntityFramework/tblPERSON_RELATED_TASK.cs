/*
 * Links a person to a scheduled task with a subject and text; it has no collections and no
 * constructor.
 */
namespace Brabenia.TimeCard.EntityFramework
{
public class tblPERSON_RELATED_TASK
{
    public int Id { get; set; }

    public int refPerson { get; set; }

    public string Text { get; set; }

    public string Subject { get; set; }

    public int refSCHEDULED_TASK { get; set; }



    public virtual tblPERSON tblPERSON { get; set; }

    public virtual tblSCHEDULED_TASK tblSCHEDULED_TASK { get; set; }

}

}
