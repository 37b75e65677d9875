/*
 * Holds one partner row with company and postal address, contact name and email, an informing
 * flag, registration data references, a partner token and a website.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewPartner
        {
            public int Id { get; set; }
            public string CompanyName { get; set; }
            public string Street { get; set; }
            public string PostCode { get; set; }
            public string City { get; set; }
            public string Country { get; set; }
            public string Firstname { get; set; }
            public string Surname { get; set; }
            public string Email { get; set; }
            /// <summary>
            /// Informing is a non-nullable bool defaulting to false.
            /// </summary>
            public bool Informing { get; set; }
            /// <summary>
            /// eRegistrationDataType and refRegistrationData are nullable, so a partner may have no
            /// registration data.
            /// </summary>
            public Nullable<int> eRegistrationDataType { get; set; }
            /// <summary>
            /// pId is a separate int from Id and is not derived from it.
            /// </summary>
            public int pId { get; set; }
            public string PartnerToken { get; set; }
            public string Website { get; set; }
            public Nullable<int> refRegistrationData { get; set; }
        }
    
}
