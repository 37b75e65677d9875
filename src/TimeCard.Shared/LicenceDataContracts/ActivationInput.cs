/*
 * Describes the data a client sends to activate licences, plus a per-licence error shape.
 * ActivationInput4 combines a registrant record (EnterpriseResult2 from Licence.Responses), an
 * intermediary's address block and a partner code. It also carries a list of licence codes, each
 * with an optional date, and machine-name and program-version strings.
 */
using Licence.Responses;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LicenceDataContracts
{
    [DataContract]
    public class ActivationInput4
    {
        [DataMember]
        public EnterpriseResult2 Client;

        [DataMember]
        public IntermediaryResult Intermediary;

        [DataMember]
        public string pPartnerCode;

        /// <summary>
        /// Each entry pairs one licence code with its own nullable date. No default list is
        /// created, so this field stays null unless the sender sets it.
        /// </summary>
        [DataMember]
        public List<LicenceCodeAndDate> pLicences;

        [DataMember]
        public bool pInforming;

        [DataMember]
        public string maschineName = null;

        [DataMember]
        public string tcVersion = null;
    }

    [DataContract]
    public class LicenceCodeAndDate
    {
        [DataMember]
        public string pLicenceCode;

        [DataMember]
        public DateTime? pDate;
    }

    [DataContract]
    public class LicenceError
    {
        [DataMember]
        public string pLicenceCode;
        [DataMember]
        public int errorCode;
    }

    [DataContract]
    public class IntermediaryResult
    {
        [DataMember]
        public string pName;
        [DataMember]
        public string pSurname;
        [DataMember]
        public string pFirstname;
        [DataMember]
        public string pStreet;
        [DataMember]
        public string pPostalCode;
        [DataMember]
        public string pCity;
        [DataMember]
        public string pCountry;
        [DataMember]
        public string pEmail;
    }
}
