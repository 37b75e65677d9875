/*
 * Pairs registration details with a list of Guid tokens; tokens starts empty rather than null.
 */
using Licence.Responses;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PublicActivationWebApi.Requests
{
    public class ChangeDataInput
    {
        [DataMember]
        public EnterpriseResult regData;
        [DataMember]
        public List<Guid> tokens =new List<Guid>();
    }
}
