/*
 * Holds one filter row: its filter text, name, description and flags, plus navigations to related
 * schedules, devices, a person and other filters. The constructor gives every collection an empty
 * HashSet, so code can add related rows at once; the two single references, tblFILTER2 and
 * tblPERSON, start null.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    
public partial class tblFILTER
{

    public tblFILTER()
    {

        this.tblSCHEDULE_MULTIPLE = new HashSet<tblSCHEDULE_MULTIPLE>();

        this.tblSCHEDULE_ANALYSIS = new HashSet<tblSCHEDULE_ANALYSIS>();

        this.tblDEVICE_COLLECTIVE = new HashSet<tblDEVICE_COLLECTIVE>();

        // tblFILTER1 holds other tblFILTER rows, so filters can point to rows of their own type;
        // it starts empty like the other collections.
        this.tblFILTER1 = new HashSet<tblFILTER>();

    }


    public int Id { get; set; }

    public string Filter { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public bool SystemFilter { get; set; }

    public Nullable<int> eType { get; set; }

    public bool Encrypted { get; set; }

    public Nullable<int> eCalculationTask { get; set; }

    public Nullable<int> refParent { get; set; }



    public virtual ICollection<tblSCHEDULE_MULTIPLE> tblSCHEDULE_MULTIPLE { get; set; }

    public virtual tblFILTER tblFILTER2 { get; set; }

    public virtual ICollection<tblSCHEDULE_ANALYSIS> tblSCHEDULE_ANALYSIS { get; set; }

    public virtual tblPERSON tblPERSON { get; set; }

    public virtual ICollection<tblDEVICE_COLLECTIVE> tblDEVICE_COLLECTIVE { get; set; }

    public virtual ICollection<tblFILTER> tblFILTER1 { get; set; }

}

}
