/*
 * Holds a post code with its city and country, and the addresses that refer to it; the constructor
 * starts that address collection empty.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System.Collections.Generic;
    
public class tblPOSTCODE
{

    public tblPOSTCODE()
    {

        this.tblADDRESS = new HashSet<tblADDRESS>();

    }


    public int Id { get; set; }

    public string PostCode { get; set; }

    public string City { get; set; }

    public string Country { get; set; }



    public virtual ICollection<tblADDRESS> tblADDRESS { get; set; }

}

}
