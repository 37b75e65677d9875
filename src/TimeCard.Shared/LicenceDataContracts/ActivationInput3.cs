/*
 * Carries the personal, address, partner and licence details of an activation request as a data
 * contract, where each [DataMember] field is serialized under its own field name, so renaming a
 * field changes the wire format.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LicenceDataContracts
{
    [DataContract]
    public class ActivationInput3
    {
        [DataMember]
        public String pName;
        [DataMember]
        public String pSurname;
        [DataMember]
        public String pFirstname;
        [DataMember]
        public String pStreet;
        [DataMember]
        public String pPostalCode;
        [DataMember]
        public String pCity;
        [DataMember]
        public String pCountry;
        [DataMember]
        public String pEmail;
        [DataMember]
        public String pPartnerCode;
        /// <summary>
        /// No initializer, so this list stays null until the caller assigns one.
        /// </summary>
        [DataMember]
        public List<LicenceCodeAndDate> pLicences;
        [DataMember]
        public bool pInforming;
        [DataMember]
        public bool pMarketing;
        [DataMember]
        public string pServerURL;

        [DataMember]
        public string maschineName = null;
        [DataMember]
        public string tcVersion = null;
    }
}
