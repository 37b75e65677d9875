/*
 * Carries the token GUIDs to renew, plus machine, version and enterprise details, as a data
 * contract serialized under the exact field names.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LicenceDataContracts
{
    [DataContract]
    public class RenewTokenInput4
    {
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
