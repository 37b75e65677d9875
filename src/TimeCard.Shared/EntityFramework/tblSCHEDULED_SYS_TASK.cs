/*
 * Holds a system task text attached to one scheduled task.
 */
namespace Brabenia.TimeCard.EntityFramework
{
public class tblSCHEDULED_SYS_TASK
{
    public int Id { get; set; }

    public string Task { get; set; }

    public int refSCHEDULED_TASK { get; set; }



    public virtual tblSCHEDULED_TASK tblSCHEDULED_TASK { get; set; }

}

}
