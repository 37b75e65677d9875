/*
 * Holds registration details: company name, address, contact name, email, an informing flag and an
 * optional type, plus related partner rows that start as an empty collection.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    
public class tblREGISTRATIONDATA
{

    public tblREGISTRATIONDATA()
    {

        this.tblPARTNER = new HashSet<tblPARTNER>();

    }


    public int Id { get; set; }

    public string CompanyName { get; set; }

    public string Street { get; set; }

    public string PostCode { get; set; }

    public string City { get; set; }

    public string Country { get; set; }

    public string Firstname { get; set; }

    public string Surname { get; set; }

    public string Email { get; set; }

    public bool Informing { get; set; }

    /// <summary>
    /// Nullable, so a row may carry no registration data type.
    /// </summary>
    public Nullable<int> eRegistrationDataType { get; set; }



    public virtual ICollection<tblPARTNER> tblPARTNER { get; set; }

}

}
