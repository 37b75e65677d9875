/*
 * Response to a registration-data change: partner data plus a list of errors, each pairing a token
 * with an integer error code. The error list starts empty, and each token defaults to Guid.Empty.
 */
using LicenceDataContracts;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web;

namespace PublicActivationWebApi.Responses
{
    [DataContract]
    public class ChangeDataResult
    {
        [DataMember]
        public PartnerData pPData;

        [DataMember]
        public List<TokenAndCode> Errors = new List<TokenAndCode>();
    }

    [DataContract]
    public class TokenAndCode
    {
        [DataMember]
        public Guid Token = Guid.Empty;

        [DataMember]
        public int ErrorCode;
    }

}
