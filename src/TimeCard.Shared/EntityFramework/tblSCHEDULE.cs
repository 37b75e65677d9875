/*
 * Represents one schedule of a tblTREC_PROFILE, valid from ValidFrom and optionally until ValidTo.
 * It carries a task number and collections of typed values (bit, decimal, int, string, leave),
 * plus multiple-schedule, holiday-profile and working-profile rows. The constructor starts all
 * eight collections empty; the tblTREC_PROFILE reference stays null until it is set.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    
public class tblSCHEDULE
{

    public tblSCHEDULE()
    {

        this.ltblSCHEDULE_BIT = new HashSet<ltblSCHEDULE_BIT>();

        this.ltblSCHEDULE_DECIMAL = new HashSet<ltblSCHEDULE_DECIMAL>();

        this.ltblSCHEDULE_INT = new HashSet<ltblSCHEDULE_INT>();

        this.ltblSCHEDULE_LEAVE = new HashSet<ltblSCHEDULE_LEAVE>();

        this.ltblSCHEDULE_STRING = new HashSet<ltblSCHEDULE_STRING>();

        this.tblSCHEDULE_MULTIPLE = new HashSet<tblSCHEDULE_MULTIPLE>();

        this.tblHOLIDAY_PROFILE = new HashSet<tblHOLIDAY_PROFILE>();

        this.tblWORKING_PROFILE = new HashSet<tblWORKING_PROFILE>();

    }


    public int Id { get; set; }

    public int refTRecProfile { get; set; }

    public System.DateTime Created { get; set; }

    public System.DateTime ValidFrom { get; set; }

    /// <summary>
    /// Nullable end of validity, whereas ValidFrom always has a value.
    /// </summary>
    public Nullable<System.DateTime> ValidTo { get; set; }

    /// <summary>
    /// eScheduleTask is a plain int, with no navigation attached.
    /// </summary>
    public int eScheduleTask { get; set; }



    public virtual ICollection<ltblSCHEDULE_BIT> ltblSCHEDULE_BIT { get; set; }

    public virtual ICollection<ltblSCHEDULE_DECIMAL> ltblSCHEDULE_DECIMAL { get; set; }

    public virtual ICollection<ltblSCHEDULE_INT> ltblSCHEDULE_INT { get; set; }

    public virtual ICollection<ltblSCHEDULE_LEAVE> ltblSCHEDULE_LEAVE { get; set; }

    public virtual ICollection<ltblSCHEDULE_STRING> ltblSCHEDULE_STRING { get; set; }

    public virtual tblTREC_PROFILE tblTREC_PROFILE { get; set; }

    public virtual ICollection<tblSCHEDULE_MULTIPLE> tblSCHEDULE_MULTIPLE { get; set; }

    public virtual ICollection<tblHOLIDAY_PROFILE> tblHOLIDAY_PROFILE { get; set; }

    public virtual ICollection<tblWORKING_PROFILE> tblWORKING_PROFILE { get; set; }

}

}
