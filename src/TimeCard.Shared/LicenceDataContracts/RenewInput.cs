/*
 * Defines two forms of the registration data sent when activating a test licence.
 * ActivationTestLicenceInput2 carries the same address, partner and consent-flag fields as
 * ActivationTestLicenceInput, plus a machine name and a program version. Both constructors give
 * uuid a non-null default.
 */
using System;
using System.Runtime.Serialization;

namespace LicenceDataContracts
{
    [DataContract]
    public class ActivationTestLicenceInput2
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

        public ActivationTestLicenceInput2()
        {
            // Defaults uuid to the string form of Guid.Empty, so a sender that never sets it still
            // sends a well-formed GUID string rather than null.
            uuid = Guid.Empty.ToString();

            // Machine name and version stay null until the caller fills them.
            maschineName = null;
            tcVersion = null;
        }

        [DataMember]
        public string uuid;
        [DataMember]
        public string maschineName;
        [DataMember]
        public string tcVersion;
    }


    [DataContract]
    public class ActivationTestLicenceInput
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

        public ActivationTestLicenceInput()
        {
            uuid = Guid.Empty.ToString();
        }

        [DataMember]
        public string uuid;
    }
}
