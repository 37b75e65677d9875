/*
 * Records one transfer entry with its header-level fields and an error text in FehlerText,
 * optionally linked through refEAU_RequestHeader to a request header; the navigation is null when
 * the reference is.
 */
namespace eAU_Entity.EntityFramework
{
    using System;
    
    public class tblEAU_TRANSFER
    {
        public int Id { get; set; }
        public System.DateTime Created { get; set; }
        public string Verfahrensmerkmal { get; set; }
        public string Versionsnummer { get; set; }
        public string Absendernummer { get; set; }
        public string Empfaengernummer { get; set; }
        public System.DateTime Datum_Erstellung { get; set; }
        public string Dateifolgenummer { get; set; }
        public string Response_ID { get; set; }
        public string Dateifolgenummer_Original { get; set; }
        public string FehlerText { get; set; }
        public Nullable<int> refEAU_RequestHeader { get; set; }

        public virtual tblEAU_REQUEST_HEADER tblEAU_REQUEST_HEADER { get; set; }
    }
}
