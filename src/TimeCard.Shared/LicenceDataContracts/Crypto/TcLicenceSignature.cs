/*
 * Builds the semicolon-joined strings that licence and token signatures are checked against,
 * verifies those signatures with a public certificate, and sweeps the database for records whose
 * signatures do not match. VerifyAllLics first checks every licence row, then every token together
 * with its licence's key. Each failed check deletes the token and licence rows, saves, logs and
 * sends a notice through a stored procedure. An error on one record is logged, and the sweep goes
 * on with the next.
 */
using LicenceDataContracts;
using LicenceDataContracts.Crypto;
using Newtonsoft.Json;
using NLog;
using Brabenia.TimeCard.EntityFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace LicenceDataContracts.Crypto
{
    public static class TcLicenceSignature
    {
        public static string GenerateSignatureStringForLicence(string Licencecode, string Name, int LicenceCount, DateTime ActivationDate, DateTime LicenceExpirationDate)
        {
            // Dates enter as Ticks so their full precision is covered. For example, code "A", name
            // "B" and count 5 give "A;B;5;<activation ticks>;<expiry ticks>". Field order and
            // separators must match the string that was signed, or every check fails.
            return Licencecode + ";" + Name + ";" + LicenceCount + ";" + ActivationDate.Ticks + ";" + LicenceExpirationDate.Ticks;
        }

        public static string GenerateSignatureStringForToken(string Licencecode, Guid Token, DateTime TokenExpiration)
        {
            // The Guid is written in its default hyphenated form, so the signed string must use
            // that same form.
            return Licencecode + ";" + Token + ";" + TokenExpiration.Ticks;
        }

        public static bool VerifyLic(string LicenceData, byte[] LicSignature, System.Security.Cryptography.X509Certificates.X509Certificate2 publicCert)
        {
            return ServerUtils.Signature.Verify(LicenceData, LicSignature, publicCert);
        }

        public static bool VerifyToken(string TokenData, byte[] TokenSignature, System.Security.Cryptography.X509Certificates.X509Certificate2 publicCert)
        {
            return ServerUtils.Signature.Verify(TokenData, TokenSignature, publicCert);
        }

        public static bool Verify(string LicenceData, byte[] LicSignature, string TokenData, byte[] TokenSignature, System.Security.Cryptography.X509Certificates.X509Certificate2 publicCert)
        {
            // The && short-circuits, so the token signature is not checked once the licence
            // signature fails.
            return VerifyLic(LicenceData, LicSignature, publicCert) && VerifyToken(TokenData, TokenSignature, publicCert);
        }

        private static NLog.Logger Log = LogManager.GetCurrentClassLogger();

        public static async System.Threading.Tasks.Task<int> VerifyAllLics(TIMECARDEntities ctx)
        {
            //Go through all licenses and check if they are done correctly in the database
            var all = ctx.tblLICENSE.Select(lic => lic).ToList();

            // The rows were materialised with ToList, so the removals made inside this loop do not
            // change what is being enumerated.
            foreach (var lic in all)
            {
                try
                {
                    if (!TcLicenceSignature.VerifyLic(TcLicenceSignature.GenerateSignatureStringForLicence(lic.Key, lic.NameType, lic.Count, lic.ActivationDate, lic.LicenseExpirationDate), lic.LicenceSignature, Brabenia.TimeCard.Core.Licence.Licence.cert))
                    {
                        Log.Debug($"Licence and tokens removing. { JsonConvert.SerializeObject(lic, Formatting.Indented, new JsonSerializerSettings() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }) }");

                        // The licence's tokens are queued for removal together with the licence,
                        // so no token row is left pointing at a deleted licence.
                        ctx.tblLICENSETOKEN.RemoveRange(ctx.tblLICENSETOKEN.Where(token => token.refLicense == lic.Id));

                        //Remove them
                        ctx.tblLICENSE.RemoveRange(ctx.tblLICENSE.Where(lic1 => lic1.Id == lic.Id));
                        
                        Log.Fatal($"Licence and tokens removed. { JsonConvert.SerializeObject(lic, Formatting.Indented, new JsonSerializerSettings() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }) }");

                        // Saving per record commits this deletion before the notice is sent, so a
                        // later failure in the sweep does not undo it.
                        await ctx.SaveChangesAsync();

                        // A failed notice is logged on its own and does not affect the deletion
                        // that was already saved.
                        try
                        {
                            SendMessage(ctx, lic.Key);
                        }
                        catch (Exception ex)
                        {
                            Log.Fatal(ex, $"Error sending message for deleted license.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Fatal(ex);                    
                }
            }
            // The token signature includes the licence key, so tokens are joined to their licence
            // to fetch it. Tokens without a matching licence row drop out of the join and are not
            // checked.
            var allTokens = ctx.tblLICENSETOKEN.Join(ctx.tblLICENSE, token => token.refLicense, lic => lic.Id, (token, lic) => new { token = token, Key = lic.Key }).ToList();
            foreach (var token in allTokens)
            {
                try
                {
                    if (!TcLicenceSignature.VerifyToken(TcLicenceSignature.GenerateSignatureStringForToken(token.Key, token.token.Token, token.token.TokenExpiration), token.token.TokenSignature, Brabenia.TimeCard.Core.Licence.Licence.cert))
                    {
                        Log.Debug($"Licence and tokens removing. { JsonConvert.SerializeObject(token, Formatting.Indented, new JsonSerializerSettings() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }) }");
                        //Remove them

                        ctx.tblLICENSETOKEN.Remove(token.token);
                        // This matches licences by Key rather than Id, so every licence sharing
                        // that key is removed.
                        ctx.tblLICENSE.RemoveRange(ctx.tblLICENSE.Where(lic1 => lic1.Key == token.Key));
                        Log.Fatal($"Licence and tokens removed. { JsonConvert.SerializeObject(token, Formatting.Indented, new JsonSerializerSettings() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }) }");
                        await ctx.SaveChangesAsync();

                        try
                        {
                            SendMessage(ctx, token.Key);
                        }
                        catch (Exception ex)
                        {
                            Log.Fatal(ex, $"Error sending message for deleted license.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Fatal(ex);
                }
            }

            // This commits anything still pending. The count it returns comes from this last save
            // only, not from the deletions already saved in the loops.
            return await ctx.SaveChangesAsync();
        }

        private static void SendMessage(TIMECARDEntities ctx, string license)
        {
            string subject = "Nicht autorisierte Änderung einer Lizenz";
            string body = string.Format("Nicht autorisierte Änderung einer Lizenz wurde erkannt. Die Lizenz {0} wurde gelöscht.", license);

            // The stored procedure receives the German subject and a body that names the deleted
            // licence key.
            ctx.uspSendLicenceExpiringMail(subject, body);
        }
    }
}
