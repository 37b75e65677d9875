/*
 * Runs the periodic license checks as a fixed sequence of stages, each on its own context. The
 * stages are: verifying license signatures, the ExchangeSync license import, syncing the contact
 * person with the registration, renewing tokens and warning about old ones, and finally a stored
 * procedure whose result is returned. Each stage disposes its context, so the caller must pass
 * separate instances and must not use them afterwards. Errors in most stages are logged, and the
 * next stage still runs.
 */
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.Core.Licence;
using Brabenia.TimeCard.Core.Registration;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TcCore.Licence.Task
{
    public class LicenceCheck
    {
        private static NLog.ILogger Log = NLog.LogManager.GetLogger("LicenceCheck");

        /// <summary>
        /// Returns the value of uspCheckLics, or -1 when that procedure or its task fails; failures
        /// in earlier stages are only logged and do not change the result.
        /// </summary>
        public static async System.Threading.Tasks.Task<int> Check(TIMECARDEntities ctx, TIMECARDEntities ctx1, TIMECARDEntities ctx2, TIMECARDEntities ctx4, bool pAlllics,
            eAU_Entity.EntityFramework.eAU_TIMECARDEntities eauCtx, TIMECARDEntities ctx3)
        {
            Log.Debug("Licensechecks started");
            try
            {
                using (ctx)
                {
                    await LicenceDataContracts.Crypto.TcLicenceSignature.VerifyAllLics(ctx);
                }
            }
            catch (Exception ex)
            {
                Log.Fatal(ex, "Error VerifyAllLics");
            }
            Log.Debug("Licensechecks ES Cal started");
            try
            {
                // Synchronous work is pushed onto a thread-pool task and awaited, so the stages
                // still run one after another; the inner catch logs errors thrown inside the task.
                await System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        using (ctx3)
                        {
                            TcCore.ExchangeSync.ExchangeSyncLicence.ImportAndGetTotalExchCalLicenses(ctx3);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Fatal(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                Log.Fatal(ex);
            }
            // No catch surrounds this call because SyncContactPerson catches its own exceptions
            // and returns null.
            using (ctx4)
            {
                await SyncContactPerson(ctx4);
            }
            using (ctx1)
            {
                // The eAU context is needed only for token renewal and is disposed right after it,
                // while ctx1 stays open for the old-token warning below.
                using (eauCtx)
                {
                    try
                    {
                        Log.Debug("Checking licenses...");
                        await ctx1.RenewAllTokensAsync(pAlllics, eauCtx);
                    }
                    catch (Exception ex)
                    {
                        Log.Fatal(ex, "Error Renew Token");
                    }
                }
                try
                {
                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        try
                        {
                            ctx1.AnnoyAdminWithOldToken();
                        }
                        catch (Exception ex)
                        {
                            Log.Fatal(ex);
                        }
                    });
                }
                catch (Exception ex)
                {
                    Log.Fatal(ex);
                }
            }
            try
            {
                // The procedure result is carried out of the task as tt; an exception inside the
                // task maps to -1.
                var tt = await System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        using (ctx2)
                        {
                            var r = ctx2.uspCheckLics();
                            return r;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Fatal(ex, "Error uspCheckLics");
                        return -1;
                    }
                });

                Log.Fatal("Licenses checked.");
                return tt;
            }
            catch (Exception ex)
            {
                Log.Fatal(ex, "Error checking license");
                return -1;
            }
        }

        /// <summary>
        /// Sends the contact person's current names and email to the registration when they differ
        /// from the stored registration data. Returns the update result when an update was
        /// attempted, and null in every other case, including errors.
        /// </summary>
        public static async System.Threading.Tasks.Task<ErrorResultViewCore> SyncContactPerson(TIMECARDEntities ctx4)
        {
            try
            {
                var regData = ctx4.GetClientRegistrationData();
                if (regData != null)
                {
                    string firstName = regData.Firstname;
                    string lastName = regData.Surname;
                    string customerEMail = regData.Email;
                    // The contact person's Id is stored in a settings row whose key comes from
                    // viewSettingsKeyname; a missing row or an empty IntValue means no contact
                    // person is set.
                    var keyContactPersonId = ctx4.viewSettingsKeyname.Select((t) => t.KeyContactPersonId).FirstOrDefault();
                    var contactPersonIdSettings = ctx4.tblSETTINGS.Where((t) => t.Key == keyContactPersonId).FirstOrDefault();
                    int contactPersonId = -1;
                    if (contactPersonIdSettings != null && contactPersonIdSettings.IntValue.HasValue)
                    {
                        contactPersonId = contactPersonIdSettings.IntValue.Value;
                        var person = ctx4.tblPERSON.Where((t) => t.Id == contactPersonId).FirstOrDefault();
                        if (person != null)
                        {
                            // Only the email of type 1 is compared; for a person without one, the
                            // method logs and sends nothing.
                            var email = ctx4.tblEMAIL.Where((t) => t.refPerson == contactPersonId && t.eMailAddressType == 1).FirstOrDefault();//1 = PrivatEmail
                            if (email != null)
                            {
                                if (!(person.Firstname.Equals(firstName) && person.Surname.Equals(lastName)) || !email.Email.ToLower().Equals(customerEMail.ToLower()))
                                {
                                    // The update carries the person's names and email, and keeps
                                    // the company and address from the registration data.
                                    var regDataView = new RegistrationDataViewCore()
                                    {
                                        CompanyName = regData.CompanyName,
                                        FirstName = person.Firstname,
                                        LastName = person.Surname,
                                        Street = regData.Street,
                                        PostalCode = regData.PostCode,
                                        City = regData.City,
                                        Country = regData.Country,
                                        CustomerEMail = email.Email,
                                        ContactPersonId = contactPersonId
                                    };
                                    var result = await RegistrationData.UpdateRegistrationDataInternal(regDataView, ctx4);
                                    // A non-zero code means the transmission failed. The server
                                    // text has its line-break tags turned into newlines and is
                                    // stored as an unread error message for the application.
                                    if (result.Code != 0)
                                    {
                                        if (result.Text != null)
                                        {
                                            var text = result.Text.Replace("<br />", "\n").Replace("<br/>", "\n");
                                            Log.Fatal("Transmission to license server failed.");
                                            ctx4.tblAPPLICATIONMESSAGE.Add(new tblAPPLICATIONMESSAGE()
                                            {
                                                Date = DateTime.Now,
                                                eType = (int)tblAPPLICATIONMESSAGE.MessageEType.Error,
                                                Subject = "Übertragung an Lizenzserver fehlgeschlagen",
                                                eState = (int)tblAPPLICATIONMESSAGE.MessageEState.NotRead,
                                                Text = text
                                            });
                                            await ctx4.SaveChangesAsync();
                                        }
                                        else
                                        {
                                            Log.Fatal("text null or empty. code: " + result.Code.ToString());
                                        }
                                    }
                                    return result;
                                }
                                else
                                {
                                    Log.Debug("No changes found.");
                                }
                            }
                            else
                            {
                                Log.Fatal("No email for contactperson found.");
                            }
                        }
                        else
                        {
                            Log.Fatal("Cotanctperson not found.");
                        }
                    }
                    else
                    {
                        Log.Info("No contactperson saved.");
                    }
                }
                else
                {
                    Log.Info("No Regdata saved");
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.Fatal("Error syncing regdata in licencecheck: " + Newtonsoft.Json.JsonConvert.SerializeObject(ex));
                return null;
            }
        }
    }
}
