/*
 * Ties one booking to one project and, optionally, to a work operation.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
public class tblPROJECT_BOOKING
{
    public int Id { get; set; }

    public int refBooking { get; set; }

    public int refProject { get; set; }

    public Nullable<int> refWorkOperations { get; set; }

    /// <summary>
    /// GetProjectNumber only considers entries with Begin set to true.
    /// </summary>
    public bool Begin { get; set; }



    public virtual tblBOOKING tblBOOKING { get; set; }

    public virtual tblPROJECT tblPROJECT { get; set; }

    public virtual tblWORK_OPERATIONS tblWORK_OPERATIONS { get; set; }

}

}
