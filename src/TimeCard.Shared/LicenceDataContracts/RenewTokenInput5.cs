/*
 * Carries a token-renewal request: the tokens to renew, starting as an empty list, with an
 * intermediary address block, machine name, program version and enterprise number, each null
 * unless set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LicenceDataContracts
{
    [DataContract]
    public class RenewTokenInput5
    {
        [DataMember]
        public IntermediaryResult Intermediary;

        [DataMember]
        public List<Guid> tokens = new List<Guid>();

        [DataMember]
        public string maschineName = null;

        [DataMember]
        public string tcVersion = null;

        [DataMember]
        public string EnterpriseNumber = null;

    }
}
