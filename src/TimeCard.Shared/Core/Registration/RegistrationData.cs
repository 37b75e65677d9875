/*
 * Saves the client's registration data and either stores it locally or sends it to the licence
 * server, depending on whether any licence exists. UpdateRegistrationDataInternal first copies the
 * view model into the registration record and reads the contact person's consent settings. It then
 * checks the partner code and either saves locally or hands everything to CommitRegDataOnline.
 * CommitRegDataOnline posts the data together with every licence token and, once the server
 * accepts it, stores the registration and any partner data the server returns. After a successful
 * save that includes user name, password and licence, RegisterRMM runs an external agent
 * executable, using EscapeChars to clean each quoted argument.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Licence;
using Licence.Responses;
using Newtonsoft.Json;
using NLog;
using PublicActivationWebApi.Requests;
using PublicActivationWebApi.Responses;
using Brabenia.TimeCard.Core.Licence;
using Brabenia.TimeCard.EntityFramework;

namespace Brabenia.TimeCard.Core.Registration
{
	public class RegistrationData
	{
		private static ILogger log = LogManager.GetCurrentClassLogger();

		public static async Task<ErrorResultViewCore> UpdateRegistrationDataInternal(RegistrationDataViewCore regData, TIMECARDEntities ctx)
		{
			bool newpartner = false;
			bool success = false;
			// Success is the default; each error path overwrites Code and Text and returns early.
			var result = new ErrorResultViewCore() { Code = 0, Text = "Die Einstellungen wurde erfolgreich geändert." };
			var onlineSave = false;

			// This is the existing client registration record, or null if none has been stored
			// yet.
			var data = ctx.GetClientRegistrationData();

			// With no licences nothing can be sent online, so the record is attached to the
			// context now and written by the SaveChangesAsync in the local path. Otherwise the
			// record is attached only by CommitRegDataOnline, after the server accepts it or when
			// no tokens are found.
			if (!ctx.viewAllLicences.Any())
			{
				onlineSave = false;
				if (data == null)
				{
					data = new tblREGISTRATIONDATA();
				}
				ctx.SetRegistrationData(data);
			}
			else
			{
				if(data == null)
				{
					data = new tblREGISTRATIONDATA();
				}
				onlineSave = true;
			}

			// This is read after the branch above. It is used only to keep the previous Informing
			// flag when no contact person is given.
			var oldRegdata = ctx.GetClientRegistrationData();

			// Null inputs become empty strings. Informing is reset here and set again only from
			// the contact person's consent or from the previous record.
			data.CompanyName = regData.CompanyName ?? string.Empty;
			data.Firstname = regData.FirstName ?? string.Empty;
			data.Surname = regData.LastName ?? string.Empty;
			data.Street = regData.Street ?? string.Empty;
			data.PostCode = regData.PostalCode ?? string.Empty;
			data.Country = regData.Country ?? string.Empty;
			data.City = regData.City ?? string.Empty;
			data.Email = regData.CustomerEMail ?? string.Empty;
			data.Informing = false;

			var generalinformation = false;
			var hasGivenConsent = false;

			// A ContactPersonId of -1 means no contact person was chosen.
			if (regData.ContactPersonId != -1)
			{
				// The contact person id is stored in the settings row named by
				// viewSettingsKeyname. First throws if either lookup finds no row.
				var keyContactPersonId = ctx.viewSettingsKeyname.Select(t => t.KeyContactPersonId).First();
				var contactPersonIdSettings = ctx.tblSETTINGS.Where(t => t.Key == keyContactPersonId).First();
				if (contactPersonIdSettings != null)
				{
					contactPersonIdSettings.IntValue = regData.ContactPersonId;
				}

				// SingleOrDefault throws if the person has more than one row for this key.
				// Whenever a consent row exists, whatever its value, hasGivenConsent becomes true
				// unless ResendEMail is set. For example, a row with BooleanValue false and
				// ResendEMail false gives Informing false and hasGivenConsent true.
				var settingImportant = ctx.tblUSERSETTINGS.SingleOrDefault(x => (x.refPerson == regData.ContactPersonId) && (x.Key == tblUSERSETTINGS.USER_HAS_GIVEN_CONSENT_FOR_IMPORTANT_INFORMATION));
				if (settingImportant != null)
				{
					data.Informing = settingImportant.BooleanValue.GetValueOrDefault(false);

					if (!regData.ResendEMail)
						hasGivenConsent = true;
				}

				// This is the general-information consent. It is sent to the server as pMarketing,
				// while the important-information consent becomes Informing.
				var settingOptional = ctx.tblUSERSETTINGS.SingleOrDefault(x => (x.refPerson == regData.ContactPersonId) && (x.Key == tblUSERSETTINGS.USER_HAS_GIVEN_CONSENT_FOR_GENERAL_INFORMATION));
				if (settingOptional != null)
				{
					generalinformation = settingOptional.BooleanValue.GetValueOrDefault(false);

					if (!regData.ResendEMail)
						hasGivenConsent = true;
				}
			}
			else
			{
				data.Informing = oldRegdata != null ? oldRegdata.Informing : false;
			}

			string serverurl = string.Empty;
			// The server URL stays empty when no domain-name setting row exists.
			// FirstOrDefault().KeyDomainName throws if the key view is empty.
			var keyDomainName = ctx.viewSettingsKeyname.FirstOrDefault().KeyDomainName;

			var domainNameSettings = ctx.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(keyDomainName));
			if(domainNameSettings != null)
			{
				serverurl = domainNameSettings.StringValue;
			}

			var partner = ctx.GetPartner();
			// The partner code is required, and must pass CheckToken with a result of 0, only
			// while no partner exists or the partner is not yet linked to registration data. Both
			// failures return Code 11.
			if (partner == null || partner.refRegistrationData == null)
			{
				if(string.IsNullOrWhiteSpace(regData.PartnerCode))
				{
					result.Code = 11;
					result.Text = "Die timeCard Partner Nummer ist ein Pflichtfeld.";
					return result;
				}

				if(Partner.CheckToken(regData.PartnerCode) != 0)
				{
					result.Code = 11;
					result.Text = "Die timeCard Partner Nummer ist nicht gültig.";
					return result;
				}
			}

			// A new partner is added to the context only in the local path below. The online path
			// builds or replaces the partner itself.
			if (partner == null)
			{
				partner = new tblPARTNER();
				newpartner = true;
			}

			// Once the partner is linked to registration data, its token is kept even if a
			// different PartnerCode is entered.
			if(partner.refRegistrationData == null)
			{
				partner.PartnerToken = regData.PartnerCode;
			}

			// Credentials and licence change only when all three are given; otherwise the stored
			// values remain.
			if(!string.IsNullOrWhiteSpace(regData.UserName) && !string.IsNullOrWhiteSpace(regData.Password) && !string.IsNullOrWhiteSpace(regData.License))
			{
				partner.UserName = regData.UserName;
				partner.Password = regData.Password;
				partner.License = regData.License;
			}

			if (!onlineSave)
			{
				if (newpartner)
				{
					ctx.tblPARTNER.Add(partner);
				}

				// This one save writes the registration record attached earlier and any partner
				// changes.
				await ctx.SaveChangesAsync();

				result.Code = 0;

				// Without consent, the text also tells the user that a consent e-mail will go to
				// data.Email on the first activation.
				if (hasGivenConsent)
				{
					result.Text = "Die Registrierungsdaten wurden lokal gespeichert und werden bei der ersten Aktivierung einer Lizenz an den Lizenzserver übertragen.";
				}
				else
				{
					result.Text = "Die Registrierungsdaten wurden lokal gespeichert und werden bei der ersten Aktivierung einer Lizenz an den Lizenzserver übertragen.<br /><br />Zusätzlich wird bei der ersten Aktivierung eine E-Mail an die Kontaktperson an folgende Adresse gesendet, um den Registrierungsprozess mit ihrer Einwilligung abzuschließen:<br />" + data.Email;
				}

				success = true;
			}
			else
			{
				// A null return means success, and a non-null return holds the server's errors.
				// Partner is never null at this point.
				var errors = await CommitRegDataOnline(ctx, data, partner?.PartnerToken, partner?.UserName, partner?.Password, partner?.License, hasGivenConsent, generalinformation, serverurl);
				if (errors != null)
				{
					result.Code = -10;
					result.Text = "Beim Übertragen der Registrierungsdaten zum Lizenzserver ist einer oder mehrere Fehler aufgetreten:<br />";

					// Each known server error code appends its German message. Unknown codes
					// append nothing, so Text can end right after the heading.
					foreach (var error in errors)
					{
						if (error.ErrorCode == 50001)
						{
							result.Text += "Token existiert nicht oder zugehörige Lizenz wurde zurückgesetzt.<br />";
						}
						else if (error.ErrorCode == 50002)
						{
							result.Text += "Lizenz abgelaufen oder nicht aktiviert.<br />";
						}
						else if (error.ErrorCode == 50003)
						{
							result.Text += "Kein aktueller Token.<br />";
						}
						else if (error.ErrorCode == 50010)
						{
							result.Text += "Email schon vergeben.<br />";
						}
						else if (error.ErrorCode == 50011)
						{
							result.Text += "Der Partner konnte nicht gespeichert werden, da kein gültiges Partnerkürzel eingegeben wurde!<br />";
						}
						else if (error.ErrorCode == 50012)
						{
							result.Text += "Daten können nicht geändert werden, weil dieser Eintrag ein Partner ist!";
						}
						else if (error.ErrorCode == 10928)
						{
							result.Text += "Lizenzserver ist derzeit ausgelastet. Bitte versuche Sie es in einigen Minuten nochmal.<br />";
						}
					}
				}
				else
				{
					// This appends to the default success text from the start of the method. When
					// consent was already given, Text stays the default message.
					if (!hasGivenConsent)
					{
						result.Text += "Die Registrierungsdaten wurden erfolgreich an den Lizenzserver übertragen. Die angegebene Kontaktperson erhält in den nächsten Minuten eine E-Mail.<br /><br />Diese E-Mail wird an folgende Adresse gesendet, damit die Kontaktperson den Registrierungsprozess mit ihrer Einwilligung abschließen kann:<br />" + data.Email;
					}
					success = true;
				}
			}

			// The agent is set up only after a successful save with all three credentials.
			// RegisterRMM catches its own exceptions, so it cannot change result, but it blocks
			// while its three processes run.
			if (success && !String.IsNullOrWhiteSpace(regData.UserName) && !String.IsNullOrWhiteSpace(regData.Password) && !String.IsNullOrWhiteSpace(regData.License))
			{
				RegisterRMM(data.CompanyName, regData.UserName, regData.Password, regData.License);
			}

			return result;
		}

		/// <summary>
		/// Sends the registration data to the licence server when licence tokens exist; otherwise
		/// stores it locally only. Returns the server's error list, or null when the data was
		/// stored or no response came back.
		/// </summary>
		public static async Task<List<TokenAndCode>> CommitRegDataOnline(TIMECARDEntities ctx
			, tblREGISTRATIONDATA data
			, string partnertoken
			, string partnerUserName
			, string partnerPassword
			, string partnerLicense
			, bool hasGivenConsent
			, bool generalInformation
			, string serverUrl)
		{
			try
			{
				var tokenlistfull = Licence.Licence.GetTokens(ctx, true);
				List<Guid> tokenList = tokenlistfull.Select(g => g.Token).ToList();

				// ToList never returns null, so this branch is chosen only by whether any tokens
				// were found.
				if (tokenList != null && tokenList.Count() > 0)
				{
					log.Fatal("tokenList Count: " + tokenList.Count().ToString());

					// Null strings become empty, but serverUrl is passed unchanged and may be
					// empty.
					var result = await LicenceHttpClient.ChangeDataAsync(new ChangeDataInput2() { regData = new EnterpriseResult2()
					{
						pCity = data.City ?? string.Empty,
						pCountry = data.Country ?? string.Empty,
						pEmail = data.Email ?? string.Empty,
						pFirstname = data.Firstname ?? string.Empty,
						pInforming = data.Informing, 
						pName = data.CompanyName ?? string.Empty, 
						pPartnerCode = partnertoken ?? string.Empty, 
						pPostalCode = data.PostCode ?? string.Empty, 
						pStreet = data.Street ?? string.Empty ,
						pSurname = data.Surname ?? string.Empty, 
						pMarketing = generalInformation,
						pServerURL = serverUrl,
						pHasGivenConsent = hasGivenConsent
					}, tokens = tokenList });

					// A null response skips saving and ends at the final return null, which the
					// caller treats as success.
					if (result != null)
					{
						// When the server reports errors they are returned and nothing is saved.
						if (result.Errors != null && result.Errors.Count() > 0)
						{
							log.Fatal("Result CommitRegDataOnline:" + JsonConvert.SerializeObject(result));
							return result.Errors;
						}
						else
						{
							// Set Registration Data
							ctx.SetRegistrationData(data);

							// Set Partner Data
							if (result.pPData != null)
								ctx.SetPartner(new tblPARTNER() { PartnerToken = result.pPData.PartnerCode ?? string.Empty, UserName = partnerUserName, Password = partnerPassword, License = partnerLicense, Website = result.pPData.WebsiteURL ?? string.Empty },
								new tblREGISTRATIONDATA() { CompanyName = result.pPData.Name ?? string.Empty, Firstname = result.pPData.Firstname ?? string.Empty, Surname = result.pPData.Surname ?? string.Empty, Street = result.pPData.Street ?? string.Empty, City = result.pPData.City ?? string.Empty, Country = result.pPData.Country ?? string.Empty, Email = result.pPData.Email ?? string.Empty, PostCode = result.pPData.PostalCode ?? string.Empty, eRegistrationDataType = (int)RegistrationDataType.Partner });

							// This save commits the registration record attached above. When the
							// server returned pPData, it also saves the partner and a registration
							// record of type Partner built from that data.
							log.Fatal("Registrierungsdaten erfolgreich übertragen");
							await ctx.SaveChangesAsync();

							return null;
						}
					}
				}
				else
				{
					// Set Registration Data
					ctx.SetRegistrationData(data);

					// With no tokens, the data and partner values are stored locally without any
					// server call. A partner is created if none exists.
					tblPARTNER partner = ctx.GetPartner();

					if(partner == null)
					{
						partner = new tblPARTNER();
						ctx.tblPARTNER.Add(partner);
					}

					partner.PartnerToken = partnertoken;
					partner.UserName = partnerUserName;
					// An empty password keeps the stored one. The token, user name and licence are
					// overwritten even with null.
					if (!String.IsNullOrEmpty(partnerPassword))
						partner.Password = partnerPassword;
					partner.License = partnerLicense;

					log.Fatal("Registrierungsdaten erfolgreich übertragen");
					await ctx.SaveChangesAsync();

					return null;
				}
			}
			catch (Exception e)
			{
				// The exception is logged and rethrown. UpdateRegistrationDataInternal does not
				// catch it, so it reaches that method's caller.
				log.Error("Error CommitingRegDataOnline", e);
				throw e;
			}
			return null;
		}

		/// <summary>
		/// Runs the agent executable three times, one after another: with the customer id, with the
		/// backend credentials, then with the path of a licence file written in between. Each run
		/// is awaited, and its output, errors and non-zero exit code are only logged. Any
		/// exception, such as a missing executable, is logged at Debug level and swallowed.
		/// </summary>
		static void RegisterRMM(string company, string user, string password, string license)
		{
			// If any value is empty, nothing is run and nothing is logged.
			if (String.IsNullOrEmpty(company) || String.IsNullOrEmpty(user) || String.IsNullOrEmpty(password) || String.IsNullOrEmpty(license)) return;
			try
			{
				// The executable is looked up under the Program Files folder.
				string rmmPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"Welrodex", @"Remote Management Agent für timeCard 10", "Welrodex.Tc10RemoteManagementAgent.Server.exe");

				log.Error("Aufruf RMM Agent " + rmmPath);

				using (System.Diagnostics.Process process = new System.Diagnostics.Process())
				{
					process.StartInfo.FileName = rmmPath;
					process.StartInfo.Arguments = "--customer-id \"" + EscapeChars(company) + "\"";

					process.StartInfo.CreateNoWindow = false;
					process.StartInfo.RedirectStandardOutput = true;
					process.StartInfo.RedirectStandardError = true;
					process.StartInfo.UseShellExecute = false;
					process.Start();

					// Both streams are read to the end before WaitForExit, so the call blocks
					// until the process closes them.
					var output = process.StandardOutput.ReadToEnd();
					var err = process.StandardError.ReadToEnd();

					process.WaitForExit();

					var exitCode = process.ExitCode;

					if (!String.IsNullOrEmpty(output))
						log.Error("StandardOutput (CustomerId) : " + output);

					if (!String.IsNullOrEmpty(err))
						log.Error("StandardError (CustomerId) : " + err);

					if (exitCode != 0)
						log.Error("ExitCode (CustomerId) : " + exitCode);
				}

				using (Process process = new System.Diagnostics.Process())
				{
					process.StartInfo.FileName = rmmPath;
					process.StartInfo.Arguments = "--username-backend \"" + EscapeChars(user) + "\" --password-backend \"" + EscapeChars(password) + "\"";

					process.StartInfo.CreateNoWindow = false;
					process.StartInfo.RedirectStandardOutput = true;
					process.StartInfo.RedirectStandardError = true;
					process.StartInfo.UseShellExecute = false;
					process.Start();

					var output = process.StandardOutput.ReadToEnd();
					var err = process.StandardError.ReadToEnd();
					process.WaitForExit();

					var exitCode = process.ExitCode;

					if (!String.IsNullOrEmpty(output))
						log.Error("StandardOutput (UserId/Pasword) : " + output);

					if (!String.IsNullOrEmpty(err))
						log.Error("StandardError (UserId/Pasword) : " + err);

					if (exitCode != 0)
						log.Error("ExitCode (UserId/Pasword) : " + exitCode);
				}

				// The licence text is written to license.xml in nested folders under the common
				// application data folder, creating each level if missing. The StreamWriter
				// replaces any existing file.
				string pathLicense = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

				pathLicense = Path.Combine(pathLicense, "DALTAVIK SCT");
				if (!Directory.Exists(pathLicense)) Directory.CreateDirectory(pathLicense);

				pathLicense = Path.Combine(pathLicense, "timeCard 10");
				if (!Directory.Exists(pathLicense)) Directory.CreateDirectory(pathLicense);

				pathLicense = Path.Combine(pathLicense, "RMM");
				if (!Directory.Exists(pathLicense)) Directory.CreateDirectory(pathLicense);

				string pathLicenseFilename = Path.Combine(pathLicense, "license.xml");

				using (StreamWriter writer = new StreamWriter(pathLicenseFilename))
				{
					writer.WriteLine(license);
				}

				using (Process process = new System.Diagnostics.Process())
				{
					process.StartInfo.FileName = rmmPath;
					// This file path is quoted but not passed through EscapeChars.
					process.StartInfo.Arguments = "--licence-file \"" + pathLicenseFilename + "\"";

					process.StartInfo.CreateNoWindow = false;
					process.StartInfo.RedirectStandardOutput = true;
					process.StartInfo.RedirectStandardError = true;
					process.StartInfo.UseShellExecute = false;
					process.Start();

					var output = process.StandardOutput.ReadToEnd();
					var err = process.StandardError.ReadToEnd();

					process.WaitForExit();

					var exitCode = process.ExitCode;

					if (!String.IsNullOrEmpty(output))
						log.Error("StandardOutput (LicenceFile) : " + output);

					if (!String.IsNullOrEmpty(err))
						log.Error("StandardError (LicenceFile) : " + err);

					if (exitCode != 0)
						log.Error("ExitCode (LicenceFile) : " + exitCode);
				}
			}
			catch (Exception ex)
			{
				// The whole exception is serialized to JSON for the log.
				log.Debug("Error initialing rmm: " + JsonConvert.SerializeObject(ex));
			}
		}

		/// <summary>
		/// Prepares a value for use inside a double-quoted command-line argument. It trims the
		/// value, drops characters below 32 and from 127 up except German umlauts and ß, and
		/// escapes quotes and backslashes. For example, "Café" becomes "Caf" and "A\tB" becomes
		/// "AB".
		/// </summary>
		static string EscapeChars(string s)
		{
			if (String.IsNullOrEmpty(s))
				return string.Empty;

			s = s.Trim();

			var result = string.Empty;

			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];

				int v = (int)c;

				// Values below 32 are control characters. Values of 127 and above are DEL or
				// non-ASCII.
				if ((v < 32 || v >= 127) && c != 'ä' && c != 'ö' && c != 'ü' && c != 'Ä' && c != 'Ö' && c != 'Ü' && c != 'ß')
				{
					continue;
				}

				result += c.ToString();
			}

			// Quotes and the backslashes before them, trailing backslashes
			result = Regex.Replace(result, @"(\\*)""", @"$1$1\""");
			// Backslashes that precede a quote are doubled and the quote is escaped, so a\"b
			// becomes a\\\"b. Trailing backslashes are doubled so the closing quote the caller
			// adds is not escaped, for example dir\ becomes dir\\.
			result = Regex.Replace(result, @"(\\+)$", "$1$1");

			return result;
		}
	}

	/// <summary>
	/// Code is 0 on success, 11 for a missing or invalid partner code, and -10 when the server
	/// reports errors.
	/// </summary>
	public class ErrorResultViewCore
	{
		public int Code { get; set; }
		public string Text { get; set; }
		public int Id { get; set; }
	}

	public class RegistrationDataViewCore
	{
		public string CompanyName { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Street { get; set; }
		public string PostalCode { get; set; }
		public string City { get; set; }
		public string Country { get; set; }
		public string CustomerEMail { get; set; }

		public string PartnerCode { get; set; }
		/// <summary>
		/// When true, hasGivenConsent stays false even if consent rows exist, so the consent e-mail
		/// notice appears again.
		/// </summary>
		public bool ResendEMail { get; set; }
		public string UserName { get; set; }
		public string Password { get; set; }
		public string License { get; set; }
		/// <summary>
		/// A value of -1 means no contact person. Any other value must match a person and a
		/// settings row.
		/// </summary>
		public int ContactPersonId { get; set; }
		public string ManualServerURL { get; set; }
		public bool IsEmailVerified { get; set; }
		public bool IsRMMInit { get; set; }
	}
}
