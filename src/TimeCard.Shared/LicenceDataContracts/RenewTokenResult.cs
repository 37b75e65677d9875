/*
 * Holds the per-licence result of a token renewal and signs or checks it like the activation
 * result. TcLicenceSignature turns the licence fields and the token fields each into a string.
 * Each string is signed with a private certificate, and both are verified together against a
 * public one. The file also defines a shared date-time format string.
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
    public static class Constants
    {
        /// <summary>
        /// Four-digit year, 24-hour clock and whole seconds, with no fraction and no time-zone
        /// part.
        /// </summary>
        public static readonly string TCDateTimeFomat = "yyyy-MM-dd HH:mm:ss";
    }

    [DataContract]
    public class RenewTokenResult
    {
        [DataMember]
        public string Licencecode { get; set; }
        [DataMember]
        public Guid NewToken { get; set; }
        [DataMember]
        public Guid OldToken { get; set; } 
        [DataMember]
        public DateTime TokenExpiration { get; set; }
        [DataMember]
        public DateTime ActivationDate { get; set; }
        /// <summary>
        /// Nullable here, unlike in LicenceActivationResult; see below for how nulls enter the
        /// signed string.
        /// </summary>
        [DataMember]
        public DateTime? LicenceExpirationDate { get; set; }
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// Number of maximum registrations in licence
        /// </summary>
        [DataMember]
        public int? LicenceCount { get; set; }
        [DataMember]
        public int ErrorCode { get; set; }
        [DataMember]
        public byte[] LicSignature { get; set; }
        [DataMember]
        public byte[] TokenSignature { get; set; }

        public string GenerateLicenceDataForSignature()
        {
            // Null LicenceCount and LicenceExpirationDate are replaced by 0 and DateTime.MinValue.
            // A null count therefore signs exactly like a count of 0, and a missing expiry signs
            // like the minimum date.
            string sigdata = TcLicenceSignature.GenerateSignatureStringForLicence(Licencecode, Name, LicenceCount.GetValueOrDefault(), ActivationDate, LicenceExpirationDate.GetValueOrDefault());
            return sigdata;
        }

        public string GenerateTokenDataForSignature()
        {
            // Only NewToken is signed; OldToken travels unsigned.
            string sigdata = TcLicenceSignature.GenerateSignatureStringForToken(Licencecode, NewToken, TokenExpiration);
            return sigdata;
        }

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
            return TcLicenceSignature.Verify(GenerateLicenceDataForSignature(), LicSignature, GenerateTokenDataForSignature(), TokenSignature, publicCert);
        }
    }
}
