/*
 * Renews the stored licence tokens with the licence server and warns administrators about tokens
 * that have lapsed while their licence still runs. RenewAllTokensAsync sends the tokens from
 * LicenceStore.GetTokens, together with the machine name, the version, and any company number and
 * intermediary data. It changes those token entities and their licences in place for each answer
 * that matches a sent token, has error code 0 and passes the signature check, then saves once.
 * AnnoyAdminWithOldToken needs no prior call: it reads the expiry dates straight from the
 * database.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Brabenia.TimeCard.Core.Licence;
using LicenceStore = Brabenia.TimeCard.Core.Licence.Licence;
using LicenceDataContracts;

namespace Brabenia.TimeCard.EntityFramework
{
    /// <summary>
    /// The licence token renewal of the daily licence check.
    /// </summary>
    public partial class TIMECARDEntities
    {
        private static readonly NLog.ILogger LicenceLog = NLog.LogManager.GetLogger("LicenceCheck");

        /// <summary>
        /// Asks the licence server for new tokens of the stored licences (alllics: of every
        /// licence, otherwise of those not expired) and takes each answer whose licence and token
        /// signature hold. The company number of the eAU settings goes along when there is one.
        /// </summary>
        public async Task RenewAllTokensAsync(bool alllics, eAU_Entity.EntityFramework.eAU_TIMECARDEntities eauCtx)
        {
            // An empty list returns before any server call or save.
            var tokens = LicenceStore.GetTokens(this, alllics);
            if (tokens.Count == 0)
            {
                LicenceLog.Info("No licence tokens to renew.");
                return;
            }

            string enterpriseNumber = null;
            if (eauCtx != null)
                enterpriseNumber = eauCtx.tblSETTINGS.Select(s => s.Betriebsnummer).FirstOrDefault();

            IntermediaryResult intermediary = null;
            var intermediaryData = GetIntermediaryRegistrationData();
            if (intermediaryData != null)
            {
                intermediary = new IntermediaryResult
                {
                    pName = intermediaryData.CompanyName,
                    pSurname = intermediaryData.Surname,
                    pFirstname = intermediaryData.Firstname,
                    pStreet = intermediaryData.Street,
                    pPostalCode = intermediaryData.PostCode,
                    pCity = intermediaryData.City,
                    pCountry = intermediaryData.Country,
                    pEmail = intermediaryData.Email,
                };
            }

            // Only the token strings are sent, so each answer is matched back to its entity
            // through OldToken.
            var result = await LicenceHttpClient.RenewTokenAsync(new RenewTokenInput5
            {
                Intermediary = intermediary,
                tokens = tokens.Select(t => t.Token).ToList(),
                maschineName = Environment.MachineName,
                tcVersion = TcCore.utils.Versioning.Version,
                EnterpriseNumber = enterpriseNumber,
            });
            // A missing answer throws before anything is changed, whereas a failure for a single
            // token only skips that token.
            if (result == null || result.tokens == null)
                throw new InvalidOperationException("Der Lizenzserver hat keine Token geliefert.");

            foreach (RenewTokenResult renewed in result.tokens)
            {
                // Answers for tokens that were not sent are ignored; if two stored tokens share a
                // string, only the first is updated.
                tblLICENSETOKEN token = tokens.FirstOrDefault(t => t.Token == renewed.OldToken);
                if (token == null)
                    continue;
                if (renewed.ErrorCode != 0)
                {
                    LicenceLog.Warn("Token of licence {0} not renewed, error {1}.", renewed.Licencecode, renewed.ErrorCode);
                    continue;
                }
                // A token whose answer fails the signature check keeps its old value, expiration
                // and signature.
                if (!renewed.CheckSignature(LicenceStore.cert))
                {
                    LicenceLog.Fatal("Renewed token of licence {0} has no valid signature; it is not taken.", renewed.Licencecode);
                    continue;
                }

                token.Token = renewed.NewToken;
                token.TokenExpiration = renewed.TokenExpiration;
                token.TokenSignature = renewed.TokenSignature;

                tblLICENSE licence = token.tblLICENSE;
                licence.ActivationDate = renewed.ActivationDate;
                // Null optional fields keep the stored value; ActivationDate and LicenceSignature
                // are overwritten on every accepted answer.
                if (renewed.LicenceExpirationDate.HasValue)
                    licence.LicenseExpirationDate = renewed.LicenceExpirationDate.Value;
                if (renewed.LicenceCount.HasValue)
                    licence.Count = renewed.LicenceCount.Value;
                if (renewed.Name != null)
                    licence.NameType = renewed.Name;
                licence.LicenceSignature = renewed.LicSignature;
            }
            // One save covers all accepted answers, so an exception before this line leaves none
            // of them stored by this call.
            await SaveChangesAsync();
        }

        /// <summary>
        /// Tells the administrators (application message and mail) of the licences whose token
        /// has expired although the licence itself still runs: their renewal has failed.
        /// </summary>
        public void AnnoyAdminWithOldToken()
        {
            // now is read once, so the query and the message's Date use the same moment.
            DateTime now = DateTime.Now;
            // Distinct lists each licence once: if two tokens of licence K have expired, the text
            // names K a single time.
            var keys = tblLICENSETOKEN
                .Where(t => t.TokenExpiration < now && t.tblLICENSE.LicenseExpirationDate >= now)
                .Select(t => t.tblLICENSE.Key)
                .Distinct()
                .ToList();
            if (keys.Count == 0)
                return;

            string subject = "Lizenz-Token abgelaufen";
            string text = "Die Token folgender Lizenzen konnten nicht erneuert werden: " + string.Join(", ", keys)
                + ". Bitte prüfen Sie die Verbindung zum Lizenzserver.";
            tblAPPLICATIONMESSAGE.Add(new tblAPPLICATIONMESSAGE
            {
                Date = now,
                eType = (int)EntityFramework.tblAPPLICATIONMESSAGE.MessageEType.Error,
                eState = (int)EntityFramework.tblAPPLICATIONMESSAGE.MessageEState.NotRead,
                Subject = subject,
                Text = text,
            });
            // The message is saved before the mail call, so a failing mail still leaves the
            // message stored.
            SaveChanges();
            uspSendLicenceExpiringMail(subject, text);
        }
    }
}
