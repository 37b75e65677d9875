/*
 * Defines the serialized shapes of registration data. EnterpriseResult2 holds a registrant's
 * address, contact email, partner code, consent flags and a server URL.
 * RenewTokenResultWithRegdata bundles a list of renewed-token results with partner data and that
 * registration record in one response.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Licence.Responses
{
    [DataContract]
    public class EnterpriseResult2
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
        [DataMember]
        public string pPartnerCode;
        [DataMember]
        public bool pInforming;
        [DataMember]
        public bool pMarketing;
        [DataMember]
        public string pServerURL;
        [DataMember]
        public bool pHasGivenConsent;
    }

    [DataContract]
    public class RenewTokenResultWithRegdata
    {
        /// <summary>
        /// Starts as an empty list for objects built in code, so callers can add results without a
        /// null check first.
        /// </summary>
        [DataMember]
        public List<LicenceDataContracts.RenewTokenResult> tokens = new List<LicenceDataContracts.RenewTokenResult>();

        [DataMember]
        public LicenceDataContracts.PartnerData PData;
        [DataMember]
        public EnterpriseResult2 regData;
    }


}
