/*
 * Describes a region with its name, LCID, date-format and week-start settings and an active flag,
 * and lists the persons assigned to it; the constructor starts that list empty.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System.Collections.Generic;
    
public class tblREGION
{

    public tblREGION()
    {

        this.tblPERSON = new HashSet<tblPERSON>();

    }


    public int Id { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public int LCID { get; set; }

    public int eDateFormat { get; set; }

    public bool AmPm { get; set; }

    public int eStartOfWeek { get; set; }

    public bool Active { get; set; }



    public virtual ICollection<tblPERSON> tblPERSON { get; set; }

}

}
