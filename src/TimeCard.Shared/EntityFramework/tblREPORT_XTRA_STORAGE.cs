/*
 * Stores a named report template with default, system and encrypted flags, along with its report
 * permissions and the scheduled reports that use it; both collections start empty.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System.Collections.Generic;
    
public class tblREPORT_XTRA_STORAGE
{

    public tblREPORT_XTRA_STORAGE()
    {

        this.ltblREPORTPERMISSION = new HashSet<ltblREPORTPERMISSION>();

        this.tblSCHEDULED_REPORT = new HashSet<tblSCHEDULED_REPORT>();

    }


    public int Id { get; set; }

    public string Name { get; set; }

    public string ReportTemplate { get; set; }

    public bool DefaultReport { get; set; }

    public bool SystemReport { get; set; }

    public bool Encrypted { get; set; }



    public virtual ICollection<ltblREPORTPERMISSION> ltblREPORTPERMISSION { get; set; }

    public virtual ICollection<tblSCHEDULED_REPORT> tblSCHEDULED_REPORT { get; set; }

}

}
