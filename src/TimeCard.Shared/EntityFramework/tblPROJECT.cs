/*
 * Describes one project with its number, token, name, dates and status flags, and its links to
 * devices, subsystems, groups, work operations, free fields and project bookings. The constructor
 * gives each of the ten collections an empty HashSet.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    
public class tblPROJECT
{

    public tblPROJECT()
    {

        this.lltblPROJECT_DEVICES = new HashSet<lltblPROJECT_DEVICES>();

        this.lltblPROJECT_SUBSYSTEMS = new HashSet<lltblPROJECT_SUBSYSTEMS>();

        this.ltblCALC_EXT_PROJECT = new HashSet<ltblCALC_EXT_PROJECT>();

        this.ltblDAILY_PROJECTS = new HashSet<ltblDAILY_PROJECTS>();

        this.ltblSCHEDULE_HOURLYRATE = new HashSet<ltblSCHEDULE_HOURLYRATE>();

        this.tblFREEFIELD_PROJECT = new HashSet<tblFREEFIELD_PROJECT>();

        this.tblPROJECT_BOOKING = new HashSet<tblPROJECT_BOOKING>();

        this.tblGROUP = new HashSet<tblGROUP>();

        this.tblDEVICE = new HashSet<tblDEVICE>();

        this.tblWORK_OPERATIONS = new HashSet<tblWORK_OPERATIONS>();

    }


    public int Id { get; set; }

    /// <summary>
    /// Nullable; tblPERSON.GetProjectNumber reports a null Number as 0, and it also returns 0 for
    /// any value above 9999999.
    /// </summary>
    public Nullable<int> Number { get; set; }

    public string Token { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public System.DateTime Create { get; set; }

    /// <summary>
    /// Enddate may be null, unlike Create, which as a non-nullable DateTime always holds a value.
    /// </summary>
    public Nullable<System.DateTime> Enddate { get; set; }

    public bool WorkingTimeDependent { get; set; }

    public bool Active { get; set; }

    public bool Deleted { get; set; }



    public virtual ICollection<lltblPROJECT_DEVICES> lltblPROJECT_DEVICES { get; set; }

    public virtual ICollection<lltblPROJECT_SUBSYSTEMS> lltblPROJECT_SUBSYSTEMS { get; set; }

    public virtual ICollection<ltblCALC_EXT_PROJECT> ltblCALC_EXT_PROJECT { get; set; }

    public virtual ICollection<ltblDAILY_PROJECTS> ltblDAILY_PROJECTS { get; set; }

    public virtual ICollection<ltblSCHEDULE_HOURLYRATE> ltblSCHEDULE_HOURLYRATE { get; set; }

    public virtual ICollection<tblFREEFIELD_PROJECT> tblFREEFIELD_PROJECT { get; set; }

    /// <summary>
    /// GetProjectNumber reaches a project from the booking side of this relation: a booking, then
    /// its project bookings with Begin set, then tblPROJECT.
    /// </summary>
    public virtual ICollection<tblPROJECT_BOOKING> tblPROJECT_BOOKING { get; set; }

    public virtual ICollection<tblGROUP> tblGROUP { get; set; }

    public virtual ICollection<tblDEVICE> tblDEVICE { get; set; }

    public virtual ICollection<tblWORK_OPERATIONS> tblWORK_OPERATIONS { get; set; }

}

}
