/*
 * Holds a customer's registration details (name, address, email, partner code and an informing
 * flag) as a data contract; each public field marked DataMember is serialized under its own name.
 */
using LicenceDataContracts;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Licence.Responses
{
    [DataContract]
    public class EnterpriseResult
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
        /// Treat a false value as either an explicit no or an omitted value, since false is also
        /// the default.
        /// </summary>
        [DataMember]
        public bool pInforming;
    }
}
