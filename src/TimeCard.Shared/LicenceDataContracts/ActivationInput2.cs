/*
 * Repeats the registration fields of EnterpriseResult and adds the licences to activate plus the
 * machine name and version, all in one serializable contract.
 */
using Licence.Responses;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web;

namespace LicenceDataContracts
{
    [DataContract]
    public class ActivationInput2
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

        /// <summary>
        /// It has no initializer, so it may be null; check for null before iterating.
        /// </summary>
        [DataMember]
        public List<LicenceCodeAndDate> pLicences;

        [DataMember]
        public bool pInforming;

        /// <summary>
        /// maschineName and tcVersion are null unless a sender sets them.
        /// </summary>
        [DataMember]
        public string maschineName = null;

        [DataMember]
        public string tcVersion = null;

    }
}
