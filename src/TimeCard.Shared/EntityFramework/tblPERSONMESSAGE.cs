/*
 * Stores one message addressed to a person, with its date, subject, text and type, plus related
 * tblABSAPP_HISTORY rows; the constructor starts that collection empty.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    
public class tblPERSONMESSAGE
{

    public tblPERSONMESSAGE()
    {

        this.tblABSAPP_HISTORY = new HashSet<tblABSAPP_HISTORY>();

    }


    public int Id { get; set; }

    public int refPerson { get; set; }

    public System.DateTime Date { get; set; }

    public string Text { get; set; }

    public string Subject { get; set; }

    /// <summary>
    /// Nullable; null while the message has no read date.
    /// </summary>
    public Nullable<System.DateTime> ReadDate { get; set; }

    public string Typ { get; set; }

    public Nullable<int> ObjectTypId { get; set; }



    public virtual tblPERSON tblPERSON { get; set; }

    public virtual ICollection<tblABSAPP_HISTORY> tblABSAPP_HISTORY { get; set; }

}

}
