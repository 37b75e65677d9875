/*
 * Request to change registration data: the tokens the change applies to, starting as an empty
 * list, and the new EnterpriseResult2 record.
 */
using Licence.Responses;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web;

namespace PublicActivationWebApi.Requests
{
    public class ChangeDataInput2
    {
        [DataMember]
        public List<Guid> tokens = new List<Guid>();
        [DataMember]
        public EnterpriseResult2 regData;
    }
}
