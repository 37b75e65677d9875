/*
 * Carries the outcome of a licence activation and signs or checks it. ActivationResult holds one
 * LicenceActivationResult per licence plus partner data. Each LicenceActivationResult builds two
 * strings through TcLicenceSignature, one from its licence fields and one from its token fields.
 * It signs each string with a private certificate into LicSignature and TokenSignature, and later
 * checks both against a public certificate. Set every field before signing, because the strings
 * are rebuilt from the current property values on each call.
 */
using LicenceDataContracts.Crypto;
using ServerUtils;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace LicenceDataContracts
{
    [DataContract]
    public class ActivationResult
    {
        [DataMember]
        public List<LicenceActivationResult> licenceResult { get; set; } = new List<LicenceActivationResult>();
        [DataMember]
        public PartnerData partnerData { get; set; }

    }

    [DataContract]
    public class LicenceActivationResult
    {
        [DataMember]
        public Guid Token { get; set; }
        [DataMember]
        public DateTime TokenExpiration { get; set; }
        [DataMember]
        public string Licencecode { get; set; }
        /// <summary>
        /// Activation date of the licence
        /// </summary>
        [DataMember]
        public DateTime ActivationDate { get; set; }
        [DataMember]
        public DateTime LicenceExpirationDate { get; set; }
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// Number of maximum registrations in licence
        /// </summary>
        [DataMember]
        public int LicenceCount { get; set; }
        [DataMember]
        public int ErrorCode { get; set; }
        [DataMember]
        public byte[] LicSignature { get; set; }
        [DataMember]
        public byte[] TokenSignature { get; set; }

        /// <summary>
        /// Covers only Licencecode, Name, LicenceCount, ActivationDate and LicenceExpirationDate.
        /// Token, ErrorCode and the two signature arrays do not enter this string.
        /// </summary>
        public string GenerateLicenceDataForSignature()
        {
            return TcLicenceSignature.GenerateSignatureStringForLicence(Licencecode, Name, LicenceCount, ActivationDate, LicenceExpirationDate);
        }

        /// <summary>
        /// Includes Licencecode next to the token and its expiry, so the same token under another
        /// licence code yields a different string.
        /// </summary>
        public string GenerateTokenDataForSignature()
        {
            return TcLicenceSignature.GenerateSignatureStringForToken(Licencecode, Token, TokenExpiration);
        }

        /// <summary>
        /// Overwrites any earlier LicSignature. Call it again after changing any licence field, or
        /// the stored bytes will belong to an older string.
        /// </summary>
        public void GenerateLicenceSignature(X509Certificate2 privateCert)
        {
            LicSignature = Signature.Sign(GenerateLicenceDataForSignature(), privateCert);
        }

        public void GenerateTokenSignature(X509Certificate2 privateCert)
        {
            TokenSignature = Signature.Sign(GenerateTokenDataForSignature(), privateCert);
        }

        /// <summary>
        /// Checks the signature of the licence data.
        /// </summary>
        /// <param name="publicCert">The signing cert.</param>
        /// <returns>True if signature valid, otherwise false.</returns>
        public bool CheckSignature(X509Certificate2 publicCert)
        {
            // Rebuilds both strings and passes both signatures in one call, so
            // GenerateLicenceSignature and GenerateTokenSignature must both have run on the same
            // field values before this check.
            return TcLicenceSignature.Verify(GenerateLicenceDataForSignature(), LicSignature, GenerateTokenDataForSignature(), TokenSignature, publicCert);
        }
    }

    [DataContract]
    public class PartnerData
    {
        [DataMember]
        public string Name;
        [DataMember]
        public string Surname;
        [DataMember]
        public string Firstname;
        [DataMember]
        public string Street;
        [DataMember]
        public string PostalCode;
        [DataMember]
        public string Country;
        [DataMember]
        public string Email;
        [DataMember]
        public string PartnerCode;
        [DataMember]
        public string WebsiteURL;
        [DataMember]
        public string City;

    }
}
