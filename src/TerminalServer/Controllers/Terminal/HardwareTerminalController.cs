/*
 * Answers the HTTP calls of time-recording terminals and the terminal app: pairing, polling for
 * configuration and queued commands, come, go, project and alarm bookings, and personal views such
 * as balances, mails, absence applications and presence lists. Pairing runs RequestChallenge and
 * then InitializingRequest. After that, most POST actions first pass CheckSignature, which matches
 * a SHA-256 token of the request timestamp plus the device PIN. They then call GetPerson, which
 * turns a card or personnel number into a current, licensed employee. Actions that touch the
 * database open their own ContextTIMECARD and mostly return failures inside the response body with
 * Success false. Booking actions save synchronously and then recalculate balances on a background
 * task.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Cors;
using static MoreLinq.Extensions.DistinctByExtension;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.Agent;
using Brabenia.TimeCard.Core.Contracts.Models;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.TcTerminalServer;
using Brabenia.TimeCard.TcTerminalServer.Data;
using Brabenia.TimeCard.TcTerminalServer.Reqests;
using Brabenia.TimeCard.TcTerminalServer.Responses;
using Brabenia.TimeCard.WebServer;
using Brabenia.TimeCard.WebServer.Models;
using Brabenia.TimeCard.WebServer.Security;
using TcCore.terminal;
using TcCore.terminal.terminal3;
using TcCore.utils;
using Microsoft.Web.Administration;
using Brabenia.TimeCard.WebServer.Data.Models;
using Brabenia.TimeCard.Core.Terminal.Terminal3;
using Brabenia.TimeCard.EntityFramework.other;
using Brabenia.TimeCard.TerminalServer.Models.Terminal.Reqests;
using Brabenia.TimeCard.TerminalServer.Models.Terminal.Data;
using DeviceType = Brabenia.TimeCard.TerminalServer.Models.Terminal.Data.DeviceType;
using Brabenia.TimeCard.TerminalServer.Models.Terminal.Responses;
using Brabenia.TimeCard.TerminalServer.Filter;
using Brabenia.TimeCard.TerminalServer.Models.Terminal;

namespace Brabenia.TimeCard.TerminalServer.Controllers.Terminal
{
    /// <summary>
    /// Every action below shares these attributes. Responses follow one shape: Success, Exception
    /// and ErrorCode. Actions that set ErrorCode leave it at -1, except for the pairing codes in
    /// RequestChallenge and InitializingRequest and the card number echoed by IsAccessAllowed. Most
    /// actions catch their exceptions and return them in the body, so a terminal has to inspect
    /// Success rather than rely on the HTTP status.
    /// </summary>
    [EnableCors(origins: "*", headers: "*", methods: "*")]
    [AddCustomHeaderFilter()]
    [PerformanceTest()]
    public class HardwareTerminalController : ApiController
    {
        /// <summary>
        /// Primary pattern for the terminal's AlternativeTime, the time a booking was made while
        /// offline. It also formats the current-time fallback in GetDateStringFromRequestData, so
        /// shadow bookings carry the same layout whether or not the terminal sent a time.
        /// </summary>
        public static string dateFormatter { get; } = "dd.MM.yyyy HH:mm:ss.fff";

        /// <summary>
        /// Second pattern. It differs from dateFormatter only by a colon instead of a dot before
        /// the milliseconds. Both are handed together to RequestData.GetDateTime, which holds the
        /// parsing rules.
        /// </summary>
        private static string dateFormatter2 { get; } = "dd.MM.yyyy HH:mm:ss:fff";

        /// <summary>
        /// User-facing exception texts. GetPerson throws the person-related ones,
        /// CheckLicenseForTerminalApp the device licence one, and the endpoints the supervisor,
        /// user and permission ones. They reach the terminal through the Exception field of the
        /// response.
        /// </summary>
        static readonly string NOVALIDEMPLOYEE = "Diese Person ist (derzeit) kein gültiger Mitarbeiter. Bitte melden Sie sich bei Ihrem Administrator.";
        /// <summary>
        /// GetPerson throws this text with the person's name in front of it, so the booking
        /// endpoints test for it with Contains. A match diverts the booking into the offline shadow
        /// table instead of failing the request.
        /// </summary>
        static readonly string NOLICEXC = "Für diese Person wurde keine Lizenz hinterlegt. Bitte melden Sie sich bei Ihrem Administrator.";
        /// <summary>
        /// Raised by CheckLicenseForTerminalApp. Its text does not contain NOLICEXC, so a device
        /// without a licence makes the booking endpoints fail with Success false instead of taking
        /// the shadow-booking route.
        /// </summary>
        static readonly string NODEVICELICEXC = "Für dieses Terminal wurde keine Lizenz hinterlegt. Bitte melden Sie sich bei Ihrem Administrator.";
        /// <summary>
        /// The booking endpoints compare this text with ==. A card or number that resolves to no
        /// visible person is answered with Success true, and no booking is written.
        /// </summary>
        static readonly string NOPERSON = "Karte wurde keiner Person zugeordnet.";
        static readonly string CARDLOCKED = "Karte ist (derzeit) nicht gültig.";
        static readonly string NOSUPPERIOR = "Kein Vorgesetzter hinterlegt. Bitte melden Sie sich bei ihrem Administrator.";
        static readonly string NOUSER = "Die Person verfügt über kein Benutzerprofil. Bitte wenden Sie sich an ihren Administrator.";
        static readonly string NOPERMISSION = "Nicht genügend Rechte. Bitte wenden Sie sich an ihren Administrator.";


        /// <summary>
        /// Returns the access file for the calling device for the coming week. CheckSignature
        /// supplies the device, so an unknown or unpaired terminal ends in the catch with Success
        /// false and the exception attached.
        /// </summary>
        [HttpPost()]
        public AccessDataResponse GetAccessData(RequestData autData)
        {
            try
            {
                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {
                    tblDEVICE device;
                    CheckSignature(autData, Entities, out device, true);
                    var t3device = device.tblDEVICE_TSERVER.FirstOrDefault();
                    if (device == null)
                    {
                        throw new Exception("T3 has no device");
                    }

                    // AccessFileGenerator builds the data from today up to today plus seven days,
                    // using the device Id resolved from the signed request.
                    var accdata = TcCore.terminal.terminal3.AccessFileGenerator.GenerateAccessFile(Entities, device.Id, DateTime.Today, DateTime.Today.AddDays(7));

                    var response = new AccessDataResponse()
                    {
                        Exception = null,
                        Success = true,
                        ErrorCode = -1,
                        AccessData = accdata
                    };
                    return response;
                }
            }
            catch (Exception e)
            {
                TerminalServerApp.Log.Debug("Getting accessdata error: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                return new AccessDataResponse()
                {
                    Exception = e,
                    Success = false,
                    ErrorCode = -1
                };
            }
        }

        /// <summary>
        /// Changes an existing absence application on behalf of the card holder. The person's user
        /// record becomes the context's current user before CreateChangeAbsApp runs. A non-zero
        /// error code from that call is turned into an exception whose text reaches the terminal.
        /// </summary>
        [HttpPost()]
        public AbsenseApplicationResponse ChangeAbsenseApplication(ChangeAbsenseApplicationRequest request)
        {
            try
            {
                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {
                    tblDEVICE realdevice = null;
                    CheckSignature(request, Entities, out realdevice, true);
                    var person = GetPerson(Entities, request);
                    // Single requires exactly one user record for the person. No record and
                    // several records both end in the no-profile message, and the original
                    // exception is not passed on.
                    try
                    {
                        ((TIMECARDEntities)Entities).SetCurrentUser(((TIMECARDEntities)Entities).tblUSER.Single(x => x.refPerson == person.Id));
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Die Person verfügt über kein Benutzerprofil. Bitte wenden Sie sich an ihren Administrator.");
                    }
                    var error = request.AbsenseApplication.CreateChangeAbsApp((TIMECARDEntities)Entities, person.Id, request.AbsenseApplication.AbsenceId, request.AbsenseApplication.HalfDay);
                    if (error.Code != 0)
                        throw new Exception(error.Text);
                }
            }
            catch (Exception e)
            {
                return new AbsenseApplicationResponse()
                {
                    AbsenseApplication = null,
                    Exception = e,
                    Success = false,
                    ErrorCode = -1
                };
            }
            // On success the request's application object is sent back as it arrived.
            return new AbsenseApplicationResponse()
            {
                AbsenseApplication = request.AbsenseApplication,
                Exception = null,
                Success = true,
                ErrorCode = -1
            };
        }

        /// <summary>
        /// Creates a new project with the requested name, marked active and working-time dependent,
        /// with the current time as creation time. The person lookup runs only when a card or user
        /// number is given. A failed lookup is swallowed, so project creation continues without a
        /// person.
        /// </summary>
        [HttpPost()]
        public ProjectResponse CreateProject(GenerateNewProjectRequest request)
        {
            Exception ex = null;
            try
            {
                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {
                    tblDEVICE realdevice;
                    CheckSignature(request, Entities, out realdevice, true);
                    tblPERSON person = null;
                    try
                    {
                        if (request.UserID > 0 || request.CardID > 0)
                            person = GetPerson(Entities, request, true);
                    }
                    catch (Exception e)
                    {
                        Newtonsoft.Json.JsonConvert.SerializeObject(Newtonsoft.Json.JsonConvert.SerializeObject(e));
                    }

                    int personId = 0;
                    if (person != null)
                    {
                        personId = person.Id;
                    }

                    var project = new tblPROJECT() { Name = request.Name };
                    project.WorkingTimeDependent = true;
                    project.Active = true;
                    project.Create = DateTime.Now;
                    Entities.tblPROJECT.Add(project);
                    // The first save assigns the identity Id. The project number is then set to
                    // that Id and saved again; for example, a row that receives Id 57 gets Number
                    // 57.
                    Entities.SaveChangesWithoutNotify();
                    project.Number = project.Id;
                    Entities.SaveChangesWithoutNotify();
                    try
                    {
                        var subsystem = (int)SubSystem.Timecard;
                        // The project is linked to the Timecard subsystem only when the link table
                        // already holds at least one Timecard link. Any failure in this block is
                        // logged as fatal, but the project, already saved, is still returned as
                        // created.
                        if (Entities.lltblPROJECT_SUBSYSTEMS.Where(s => s.eSubSystem == subsystem).Any())
                        {
                            Entities.lltblPROJECT_SUBSYSTEMS.Add(new lltblPROJECT_SUBSYSTEMS { eSubSystem = subsystem, tblPROJECT = project });
                        }
                        Entities.SaveChangesWithoutNotify();
                    }
                    catch (Exception e)
                    {
                        TerminalServerApp.Log.Fatal("Error adding project to subsystem: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                    }
                    return new ProjectResponse(project) { Success = true, Exception = null, ErrorCode = -1 };
                }

            }
            catch (Exception e)
            {
                TerminalServerApp.Log.Debug("Create Project failed: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                ex = e;
            }

            return new ProjectResponse() { Success = false, Exception = ex, ErrorCode = -1 };
        }

        /// <summary>
        /// Ends the person's running project. It adds a Work booking at the current local time with
        /// Begin false and copies the project and work operation from the latest begin entry.
        /// </summary>
        [HttpPost()]
        public Response EndProject(EndProjectRequest autData)
        {
            Exception ex = null;
            try
            {
                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {
                    tblDEVICE realdevice;
                    CheckSignature(autData, Entities, out realdevice, true);
                    var realperson = GetPerson(Entities, autData);

                    // Picks the latest booking of type 3 or 4 in tick order. Last throws when the
                    // person has none, which fails the request before anything is written.
                    var latestbooking = realperson.tblBOOKING.Where(x => (x.eType == 3 || x.eType == 4)).OrderBy(x => x.BookingTime.Ticks).Last();
                    // Takes the last begin entry attached to that booking; a booking without one
                    // also throws here.
                    var latestprojectbooking = latestbooking.tblPROJECT_BOOKING.Where(x => x.Begin).Last();

                    // Local current time as a DateTimeOffset. Only its Ticks are kept, which gives
                    // a local DateTime without an offset.
                    var localnow = (DateTimeOffset)DateTimeOffset.Now.ToLocalTime();

                    var booking = new tblBOOKING() { BookingTime = new DateTime(localnow.Ticks), eType = (int)EBookingType.Work, refPerson = realperson.Id, eSubSystem = (int)SubSystem.Timecard };
                    Entities.tblBOOKING.Add(booking);
                    // Saved first so that booking.Id exists for the project booking's refBooking.
                    Entities.SaveChangesWithoutNotify();
                    var prjbooking = new tblPROJECT_BOOKING() { Begin = false, refBooking = booking.Id, refProject = latestprojectbooking.refProject, refWorkOperations = latestprojectbooking.refWorkOperations };
                    booking.tblPROJECT_BOOKING.Add(prjbooking);
                    
                    Entities.SaveChangesWithoutNotify();

                    // Fire-and-forget: the response returns before this finishes. The task needs
                    // its own context because the request context is disposed when the using block
                    // ends. It recalculates yesterday and today for the person and then notifies
                    // clients; errors are only logged.
                    Task.Run(() =>
                    {
                        using (ContextTIMECARD taskEntities = TerminalServerApp.Entities)
                        {
                            try
                            {
                                taskEntities.uspCalculateDailyBalance(realperson.Id, DateTime.Today.AddDays(-1), DateTime.Today, false);
                                taskEntities.NotifyClients(typeof(tblBOOKING), realperson.Id);
                            }
                            catch (Exception e)
                            {
                                TerminalServerApp.Log.Fatal("uspCalculateDailyBalance failed: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                            }
                        }
                    });
                    return new Response() { Success = true, ErrorCode = -1, Exception = null };
                }
            }
            catch (Exception e)
            {
                TerminalServerApp.Log.Debug("End Project failed: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                ex = e;
            }
            return new ProjectResponse() { Success = false, Exception = ex, ErrorCode = -1 };
        }

        /// <summary>
        /// Public wrapper. Any failure from GetAbsenceAccountsInternal, including a signature
        /// failure, becomes Success false with the exception attached.
        /// </summary>
        [HttpPost()]
        public AbsenceAccountResponse GetAbsenceAccounts(RequestData autData)
        {
            Exception ex = null;
            List<AbsenceAccount> absenceAccounts;
            try
            {
                absenceAccounts = GetAbsenceAccountsInternal(autData);
                return new AbsenceAccountResponse() { AbsenceAccounts = absenceAccounts, Success = true, ErrorCode = -1, Exception = null };
            }
            catch (Exception e)
            {
                TerminalServerApp.Log.Debug("Get absence accounts failed: ", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                ex = e;
            }
            return new AbsenceAccountResponse() { Success = false, Exception = ex, ErrorCode = -1 };
        }

        /// <summary>
        /// Builds the absence account list for a terminal. With an identified person, it returns
        /// the accounts that fctGetAllowedAbsences allows for that person, each tagged with a
        /// timeType. Without a person, it returns the allowed set for personId 0 and adds every
        /// other absence as a disabled entry. The result is sorted by Id.
        /// </summary>
        private List<AbsenceAccount> GetAbsenceAccountsInternal(RequestData autData)
        {
            using (ContextTIMECARD Entities = TerminalServerApp.Entities)
            {
                tblDEVICE realdevice;
                CheckSignature(autData, Entities, out realdevice, true);

                tblPERSON person = null;
                // A failed lookup is ignored, and the method continues as if no person had been
                // sent.
                try
                {
                    if (autData.UserID > 0 || autData.CardID > 0)
                        person = GetPerson(Entities, autData);
                }
                catch (Exception e)
                {
                    Newtonsoft.Json.JsonConvert.SerializeObject(Newtonsoft.Json.JsonConvert.SerializeObject(e));
                }

                int personId = 0;
                if (person != null)
                {
                    personId = person.Id;
                }
                var results = Entities.fctGetAllowedAbsences(personId, (int)SubSystem.Timecard, null);
                List<AbsenceAccount> returnValue = new List<AbsenceAccount>();
                foreach (var r in results.ToList())
                {
                    returnValue.Add(new AbsenceAccount(r, 0));
                }
                if (person == null)
                {
                    var ids = returnValue.Select(x => x.Id).ToList();

                    // The Ids are copied to a local list so that Contains becomes part of the
                    // database query. The added entries have every flag off and timeType 0.
                    returnValue.AddRange(Entities.tblABSENCE.Where(x => !ids.Contains(x.Id)).Select(x => new AbsenceAccount()
                    {
                        timeType = 0,
                        Id = x.Id,
                        Name = x.Name,
                        ShortName = x.Token,
                        AbsenceEnabled = false,
                        IsForApplication = false,
                        SendTerminalEnabled = false
                    }).ToList());
                }
                else
                {
                    foreach (var account in returnValue)
                    {
                        var timeType = 0;
                        try
                        {
                            // Takes the first value that uspIsAbsenceAccountInHours returns; a
                            // null value gives 0. An empty result or an error is logged and also
                            // leaves 0.
                            var timeTypes = Entities.uspIsAbsenceAccountInHours(personId, account.Id);
                            timeType = timeTypes.First().GetValueOrDefault(0);
                        }
                        catch (Exception ex)
                        {
                            TerminalServerApp.Log.Debug("Error gettings timetype: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(ex));
                        }
                        account.timeType = timeType;
                    }
                }

                return returnValue.OrderBy(x => x.Id).ToList();
            }
        }

        /// <summary>
        /// Stores a Base64 picture as the person's personnel picture through
        /// UselessimageConversion, with the person's Id as the file name. A conversion failure is
        /// rethrown there for personnel pictures and ends here as Success false.
        /// </summary>
        [HttpPost()]
        public Response AddPersonalPicture(PersonalPictureRequest request)
        {
            Exception ex = null;
            try
            {
                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {
                    tblDEVICE device = null;
                    CheckSignature(request, Entities, out device, true);

                    var person = GetPerson(Entities, request);
                    // Unlike booking images, the returned path is not stored anywhere; the file
                    // location alone ties the picture to the person.
                    this.UselessimageConversion(request.FileStream, false, person.Id);
                    Entities.SaveChangesWithoutNotify();
                    return new Response() { Success = true, Exception = null, ErrorCode = -1 };
                }
            }
            catch (Exception e)
            {
                TerminalServerApp.Log.Debug("Create personal image failed: ", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                ex = e;
            }

            return new Response() { Success = false, Exception = ex, ErrorCode = -1 };
        }

        /// <summary>
        /// Lists the person's absence applications, using a start two years back, together with
        /// their detail history and current balance. The person must be allowed on this device,
        /// have a supervisor and own exactly one user record. Each of these checks throws a message
        /// the terminal shows.
        /// </summary>
        [HttpPost()]
        public AbsenseApplicationListResponse GetAbsenseApplications(RequestData autData)
        {
            Exception ex = null;
            try
            {
                List<AbsenceApplicationDetailsView> absdetailsView = null;
                List<AbsenceApplicationViewForT3> absperiodView = new List<AbsenceApplicationViewForT3>();
                List<BalanceNameUnitValue> balance = null;

                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {
                    tblDEVICE realdevice;
                    CheckSignature(autData, Entities, out realdevice, true);

                    tblPERSON person = GetPerson(Entities, autData);
                    CheckAllowed(Entities, realdevice.Id, person.Id);

                    try
                    {
                        if (DbHelper.HasNoSupervisor(Entities, person))
                        {
                            throw new Exception(NOSUPPERIOR);
                        }

                        // The data layer calls below run under the person's user. The finally
                        // block resets the context to the standard user on every path, including
                        // thrown errors.
                        try
                        {
                            ((TIMECARDEntities)Entities).SetCurrentUser(((TIMECARDEntities)Entities).tblUSER.Single(x => x.refPerson == person.Id));
                        }
                        catch (Exception subex)
                        {
                            throw new Exception(NOUSER);
                        }

                        // The key name of the closing-date setting is read from
                        // viewSettingsKeyname, and then its DateValue from tblSETTINGS. First
                        // throws if either row is missing.
                        var latestCloseDateKey = ((TIMECARDEntities)Entities).viewSettingsKeyname.Select((arg) => arg.KeyCloseDate).First();
                        DateTime? latestCloseDate = (from set in ((TIMECARDEntities)Entities).tblSETTINGS
                                                     where set.Key == latestCloseDateKey
                                                     select set.DateValue).First();

                        var absappsview = AbsenceApplicationView.GetAbsAppsToDisplay((TIMECARDEntities)Entities, person.Id, new List<int>(), true, DateTime.Now.AddYears(-2));
                        foreach (var absapp in absappsview)
                        {
                            var newelem = new AbsenceApplicationViewForT3();
                            newelem.absenceApplicationView = absapp;
                            newelem.CanBeChangedByCloseDate = true;
                            // An application whose From lies on or before the closing date is
                            // marked as no longer changeable. Without a closing date every
                            // application stays changeable.
                            if (latestCloseDate != null)
                            {
                                if (latestCloseDate >= newelem.absenceApplicationView.From)
                                {
                                    newelem.CanBeChangedByCloseDate = false;
                                }
                            }
                            absperiodView.Add(newelem);
                        }
                        absdetailsView = new List<AbsenceApplicationDetailsView>();
                        try
                        {
                            // A balance failure is only logged. CalcAccoutns then stays null in
                            // the response, and the list is still returned.
                            balance = GetBalance(Entities, person, null);

                        }
                        catch (Exception calcBalanceException)
                        {
                            TerminalServerApp.Log.Debug("Getting ballance failed: ", Newtonsoft.Json.JsonConvert.SerializeObject(calcBalanceException));
                        }
                        // The detail history is rebuilt for exactly the application Ids collected
                        // above.
                        absdetailsView.AddRange(AbsenceApplicationDetailsView.RecreateLastUpdateData(Entities, absperiodView.Select(a => a.absenceApplicationView.AppId).AsQueryable()));

                    }
                    catch (Exception x)
                    {
                        throw x;
                    }
                    finally
                    {
                        ((TIMECARDEntities)Entities).SetStandartUser();
                    }
                    // Display name in the form surname, comma, first name.
                    var userName = person.Surname + ", " + person.Firstname;
                    return new AbsenseApplicationListResponse() { UserName = userName, AbsenseApplications = absperiodView, AbsenseApplicationsDetials = absdetailsView, CalcAccoutns = balance, Success = true, ErrorCode = -1, Exception = null };
                }
            }
            catch (Exception e)
            {
                TerminalServerApp.Log.Debug("Get absenceapplication failed: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                ex = e;
            }

            return new AbsenseApplicationListResponse() { Success = false, ErrorCode = -1, Exception = ex };
        }

        /// <summary>
        /// Returns the person, the configured domain URL and the login name for the app. GetPerson
        /// is called with HaveToBeValidEmployee false, so former or unlicensed employees still get
        /// their data as long as the person is neither deleted nor hidden.
        /// </summary>
        [HttpPost()]
        public AppDataResponse GetAppData(RequestData autData)
        {
            Exception ex = null;
            try
            {
                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {

                    tblDEVICE realdevice;
                    CheckSignature(autData, Entities, out realdevice, true);

                    tblPERSON person = GetPerson(Entities, autData, false);

                    var appData = new AppData();
                    appData.Person = new Person(person, autData.CardID);

                    viewSettingsKeyname keyData = new viewSettingsKeyname();

                    // The domain setting key comes from the first viewSettingsKeyname row. When no
                    // setting row matches, Url stays unset and no error is raised.
                    var keyset = Entities.tblSETTINGS.Where(sett => sett.Key.Equals(Entities.viewSettingsKeyname.FirstOrDefault().KeyDomainName)).FirstOrDefault();
                    if (keyset != null)
                    {
                        appData.Url = keyset.StringValue;
                    }
                    // Only the first user record is used; a person without one gets no Username
                    // and no error.
                    var user = person.tblUSER.FirstOrDefault();
                    if (user != null)
                    {
                        appData.Username = user.UserName;
                    }


                    return new AppDataResponse() { AppData = appData, Success = true, ErrorCode = -1, Exception = null };
                }
            }
            catch (Exception e)
            {
                TerminalServerApp.Log.Debug("Get AppData failed: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                ex = e;
            }
            return new AppDataResponse() { Success = false, Exception = ex, ErrorCode = -1 };
        }

        /// <summary>
        /// Returns the presence list the person may see. The rights manager is loaded for the
        /// person's first user name. Without view permission on the absence overview the call fails
        /// with NOPERMISSION. The all and group flags decide how wide
        /// uspGetAbsencePresenceForPerson reaches.
        /// </summary>
        [HttpPost()]
        public AbsencePresenceResponse GetAbsencePresenceList(RequestData autData)
        {
            Exception ex = null;
            try
            {
                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {
                    tblDEVICE realdevice = null;
                    CheckSignature(autData, Entities, out realdevice, true);

                    var person = GetPerson(Entities, autData);
                    CheckAllowed(Entities, realdevice.Id, person.Id);

                    UserRightsManager userManager = new UserRightsManager();
                    string userName = null;
                    // Any failure while reading the user name, such as no user row, leaves
                    // userName null and is reported as NOUSER below.
                    try
                    {
                        userName = person.tblUSER.First().UserName;
                    }
                    catch (Exception)
                    {
                    }
                    if (userName == null)
                    {
                        throw new Exception(NOUSER);
                    }

                    UserRightsManager.InitRightsManagerForPerson(Entities, userManager, userName, person.Id, false);

                    bool view = false, viewAll = false, viewGroup = false;
                    view = userManager.IsFunctionAllowed(Function.AbwesenheitsUebersicht, Operation.Ansehen);
                    viewAll = userManager.IsFunctionAllowed(Function.AbwesenheitsUebersicht, Operation.AnsehenAlle);
                    viewGroup = userManager.IsFunctionAllowed(Function.AbwesenheitsUebersicht, Operation.AnsehenGruppe);

                    var listItems = new List<Worker>();

                    if (!view)
                    {
                        throw new Exception(NOPERMISSION);
                    }

                    var result = Entities.uspGetAbsencePresenceForPerson(person.Id, viewAll, viewGroup, false, null)
                        .ToList();
                    foreach (var res in result)
                    {
                        try
                        {
                            // Null values get display defaults: missing presence becomes false, a
                            // missing personnel number an empty string, and a missing department
                            // 0. LastBooking is formatted with
                            // CustomDateTimeConverter.Converterformat in German culture and stays
                            // null when absent.
                            listItems.Add(new Worker()
                            {
                                DateBookingTime = res.LastBooking?.ToString(CustomDateTimeConverter.Converterformat, CultureInfo.GetCultureInfo("de-DE")),
                                IsAttending = res.Present.HasValue ? res.Present.Value : false,
                                Firstname = res.Firstname,
                                Surename = res.Surename,
                                Id = res.personID,
                                WorkerNumber = res.PersonalNo.HasValue ? res.PersonalNo.Value.ToString() : "",
                                DepartmentId = res.DepartmentId.HasValue ? res.DepartmentId.Value : 0,
                                DepartmentName = res.DepartmentName
                            });
                        }
                        catch (Exception e)
                        {
                            // A row that cannot be mapped is logged together with its raw data and
                            // left out. The rest of the list is still returned.
                            TerminalServerApp.Log.Debug(e, string.Format(CultureInfo.InvariantCulture, "Build Worker failed: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e)));
                            TerminalServerApp.Log.Debug(Newtonsoft.Json.JsonConvert.SerializeObject(res));
                        }
                    }



                    return new AbsencePresenceResponse() { Workers = listItems, Success = true, ErrorCode = -1, Exception = null };
                }
            }
            catch (Exception e)
            {
                TerminalServerApp.Log.Debug("Get GetAbsencePresenceList: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                ex = e;
            }
            return new AbsencePresenceResponse() { Success = false, Exception = ex, ErrorCode = -1 };
        }

        /// <summary>
        /// Returns up to request.Count of the person's messages, with a read flag taken from
        /// whether ReadDate is set.
        /// </summary>
        [HttpPost()]
        public MailListResponse GetMails(GetMailsRequest request)
        {
            Exception ex = null;
            try
            {
                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {
                    tblDEVICE realdevice;
                    CheckSignature(request, Entities, out realdevice, true);

                    tblPERSON person = GetPerson(Entities, request);

                    var appData = new AppData();
                    appData.Person = new Person(person, request.CardID);

                    // Sorted by Date ascending before Take, so the oldest messages are the ones
                    // returned.
                    var localizedMessages = person.tblPERSONMESSAGE.OrderBy(tblPERSON_MESSAGE => tblPERSON_MESSAGE.Date).Where(tblPERSON_MESSAGE => tblPERSON_MESSAGE.refPerson == person.Id);

                    // Count is also the list's initial capacity, so a negative Count throws here
                    // and ends as Success false.
                    var returnCollection = new List<Brabenia.TimeCard.TcTerminalServer.Data.Mail>(request.Count);
                    foreach (var message in localizedMessages.Take(request.Count))
                    {
                        returnCollection.Add(new Brabenia.TimeCard.TcTerminalServer.Data.Mail() { Header = message.Subject, Id = message.Id, Read = message.ReadDate.HasValue, Text = message.Text, TimeStamp = message.Date.ToString("dd.MM.yyyy hh:mm") });
                    }
                    return new MailListResponse() { Mails = returnCollection, Success = true, ErrorCode = -1, Exception = null };
                }
            }
            catch (Exception e)
            {
                TerminalServerApp.Log.Debug("Get mails failed: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                ex = e;
            }

            return new MailListResponse() { Success = false, Exception = ex, ErrorCode = -1 };
        }

        /// <summary>
        /// Returns active projects with their work operations for the person. When no person is
        /// sent or the lookup fails, it uses personId 0. fctGetAllowedWorkoperationsAndProjects
        /// yields one flat row per project and operation pair, and the code groups them back into
        /// projects.
        /// </summary>
        [HttpPost()]
        public GetProjektsAndActivitysResponse GetProjectsAndActivitys(ProjectAndActivitiesRequest request)
        {
            Exception ex = null;
            try
            {
                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {
                    tblPERSON person = null;
                    try
                    {
                        if (request.UserID > 0 || request.CardID > 0)
                            person = GetPerson(Entities, request);
                    }
                    catch(Exception e)
                    {
                        Newtonsoft.Json.JsonConvert.SerializeObject(Newtonsoft.Json.JsonConvert.SerializeObject(e));
                    }

                    int personId = 0;
                    if (person != null)
                    {
                        personId = person.Id;
                    }

                    var projects = new List<Project>();


                    // Null database columns get defaults here: project Id 0, not deleted, active
                    // and created now; operation Id 0. ToList runs the function once, and both
                    // loops below work on this in-memory copy.
                    var projectslayer1 = Entities.fctGetAllowedWorkoperationsAndProjects(personId, (int)SubSystem.Timecard, DateTime.Now)
                        .Select(x => new
                        {
                            project = new
                            {
                                Id = x.pId ?? 0,
                                Deleted = x.pDeleted ?? false,
                                Create = x.pCreate ?? DateTime.Now,
                                Active = x.pActive ?? true,
                                Enddate = x.pEnddate,
                                Name = x.pName,
                                Number = x.pNumber,
                                ShortName = x.pToken,
                            },
                            WorkOperation = new
                            {
                                Number = x.wNumber,
                                Deleted = x.wDeleted,
                                Active = x.wActive,
                                Id = x.wId ?? 0,
                                Name = x.wName,
                            }
                        }).ToList();


                    // Deleted or inactive projects are dropped, and DistinctBy from MoreLinq keeps
                    // the first row per project Id. Example: rows (P1,W1), (P1,W2) and (P2, no
                    // operation) give P1 and P2.
                    var projectslayer2 = projectslayer1.Where(x => !x.project.Deleted && x.project.Active)
                        .DistinctBy(x => x.project.Id)
                        .ToList();

                    foreach (var project in projectslayer2)
                    {
                        var activities = new List<Activity>();
                        // Activities come from every row of the project, not only from the row
                        // DistinctBy kept, and a null Deleted counts as not deleted. In the
                        // example, P1 gets W1 and W2, and P2 gets one activity with Id 0 and no
                        // name.
                        foreach (var activity in projectslayer1.Where(x => x.project.Id==project.project.Id && !x.WorkOperation.Deleted.GetValueOrDefault()).ToList())
                        {
                            activities.Add(new Activity()
                            {
                                Id = activity.WorkOperation.Id,
                                Name = activity.WorkOperation.Name,
                                IsActiv = activity.WorkOperation.Active.GetValueOrDefault(true),
                                Number = activity.WorkOperation.Number.GetValueOrDefault(),
                            });
                        }
                        projects.Add(new Project() {
                            Id = project.project.Id,
                            Create = project.project.Create, 
                            Enddate = project.project.Enddate,
                            IsActiv = project.project.Active,
                            Name = project.project.Name,
                            Number = project.project.Number.GetValueOrDefault(),
                            ShortName = project.project.ShortName,
                            Activities = activities });
                    }



                    return new GetProjektsAndActivitysResponse() { Projects = projects, Success = true, ErrorCode = -1, Exception = null };
                }
            }
            catch (Exception e)
            {
                TerminalServerApp.Log.Debug("End Project failed: ", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                ex = e;
            }

            return new GetProjektsAndActivitysResponse() { Success = false, Exception = ex, ErrorCode = -1 };
        }

        /// <summary>
        /// Gathers what the terminal shows after a card is read: current project and activity,
        /// whether the next booking is come or go, application count, unread mails, the person and
        /// the balance. The licence, device permission and person checks can fail the whole call.
        /// The project, next-booking, person and balance lookups only log their failures and fall
        /// back to defaults.
        /// </summary>
        [HttpPost()]
        public UserInformationResponse GetUserInfo(RequestData autData)
        {
            Exception ex = null;
            try
            {
                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {

                    tblDEVICE realdevice;
                    CheckSignature(autData, Entities, out realdevice, true);

                    CheckLicenseForTerminalApp(CheckHeader(), realdevice.tblDEVICE_TSERVER.FirstOrDefault());

                    var person = GetPerson(Entities, autData);
                    CheckAllowed(Entities, realdevice.Id, person.Id);
                    tblWORK_OPERATIONS activity = null;
                    tblPROJECT Project = null;

                    //Calculate if to come or to go booking should show in button
                    string newUserBooking = "Come";
                    try
                    {
                        bool useProjectEnd = false;
                        var keyautoend = Entities.viewSettingsKeyname.Select((arg) => arg.KeyPrjAutoend).First();
                        bool? setting = Entities.tblSETTINGS.Where((t) => t.Key == keyautoend).Select((t) => t.BooleanValue).FirstOrDefault();
                        if (setting.HasValue)
                        {
                            useProjectEnd = setting.Value;
                        }
                        var currentTime = DateTime.Now.Date;
                        // Latest booking of type 3, 4 or PSMark before now. The later
                        // OrderByDescending replaces the OrderBy, so FirstOrDefault picks the
                        // newest.
                        var latestBooking = Entities.tblBOOKING.Include("tblPROJECT_BOOKING").Include("tblPROJECT_BOOKING.tblPROJECT").Include("tblPROJECT_BOOKING.tblWORK_OPERATIONS").Where(x => (x.eType == 3 || x.eType == 4 || x.eType == (int)EBookingType.PSMark) && x.BookingTime < DateTime.Now && x.refPerson == person.Id).OrderBy(x => x.BookingTime).OrderByDescending(x => x.BookingTime).FirstOrDefault();

                        if (latestBooking != null)
                        {
                            var latestProjekt = latestBooking.tblPROJECT_BOOKING.OrderByDescending(x => x.Id).FirstOrDefault();
                            if (latestProjekt != null)
                            {
                                // The project is shown when its last entry is a begin. It is also
                                // shown when the booking is a PSMark and the automatic project-end
                                // setting is off or missing.
                                if ((latestBooking.eType == (int)EBookingType.PSMark && !useProjectEnd) || latestProjekt.Begin)
                                {
                                    Project = latestProjekt.tblPROJECT;
                                    activity = latestProjekt.tblWORK_OPERATIONS;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        TerminalServerApp.Log.Debug("Get last project failed: " + Newtonsoft.Json.JsonConvert.SerializeObject(e));
                    }
                    try
                    {
                        var Nowminus12 = DateTime.Now.AddHours(-12);
                        // Only Coming, Going, AbsenceMark and type 9 bookings from the last 12
                        // hours count. If the newest is Coming, the button offers Go; anything
                        // else, or nothing in the window, offers Come. Example: a Coming booking 3
                        // hours ago gives Go; one 13 hours ago with nothing since gives Come.
                        var latestBooking = Entities.tblBOOKING.Where(x => (x.eType == (int)EBookingType.Coming || x.eType == (int)EBookingType.Going || x.eType == (int)EBookingType.AbsenceMark || x.eType == 9) && x.BookingTime < DateTime.Now && x.refPerson == person.Id && x.BookingTime >= Nowminus12).OrderBy(x => x.BookingTime).OrderByDescending(x => x.BookingTime).FirstOrDefault();
                        if (latestBooking != null)
                        {
                            if (latestBooking.eType == (int)EBookingType.Coming)
                                newUserBooking = "Go";
                            else
                                newUserBooking = "Come";
                        }
                    }
                    catch (Exception e)
                    {
                        TerminalServerApp.Log.Debug("Get last booking failed: " + Newtonsoft.Json.JsonConvert.SerializeObject(e));
                    }

                    Person responsePerson = null;
                    try
                    {
                        responsePerson = new Person(person, autData.CardID);
                    }
                    catch (Exception e)
                    {
                        TerminalServerApp.Log.Debug("Get responseperson failed: " + Newtonsoft.Json.JsonConvert.SerializeObject(e));
                    }

                    var usins = new UserInformation();
                    // Counts every absence application of the person, whatever its state.
                    usins.ApplicationsCount = person.tblABSAPP.Count();
                    usins.CurrentActivity = activity != null ? new Activity()
                    {
                        Id = activity.Id,
                        Number = activity.Number ?? -1,
                        Name = activity.Name,
                        IsActiv = activity.Active,
                    } : null;
                    usins.CurrentProject = Project != null ? new Project(Project) : null;
                    usins.UnreadMailsCount = person.tblPERSONMESSAGE.Where(x => x.ReadDate == null).Count();
                    usins.NextBooking = newUserBooking != null ? newUserBooking : "Come";
                    usins.Person = responsePerson;
                    usins.Ballance = new List<BalanceNameUnitValue>();
                    // GetBalance appends to the list it is given. An empty list is passed so that
                    // only balance entries come back, and a failure leaves the list empty.
                    try
                    {
                        usins.Ballance = GetBalance(Entities, person, usins.Ballance.ToList());
                    }
                    catch (Exception calcBalanceException)
                    {
                        TerminalServerApp.Log.Debug("Getting ballance failed: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(calcBalanceException));
                    }
                    return new UserInformationResponse() { Success = true, ErrorCode = -1, Exception = null, UserInformation = usins };
                }
            }
            catch (Exception e)
            {
                TerminalServerApp.Log.Debug("Get Userinfo failed: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                ex = e;
            }
            return new UserInformationResponse() { Success = false, Exception = ex, ErrorCode = -1 };
        }

        /// <summary>
        /// Asks the database whether the card may pass at this device's access point now. The card
        /// number is echoed in ErrorCode for both allowed and denied answers. A device without a
        /// configured access point reports ErrorCode -1 with the exception.
        /// </summary>
        [HttpPost()]
        public Response IsAccessAllowed(RequestData autData)
        {
            Exception ex = null;
            try
            {
                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {
                    tblDEVICE device = null;
                    CheckSignature(autData, Entities, out device, true);
                    var access = Entities.tblAC_ACCESS.Where(acg => acg.refDevice == device.Id).FirstOrDefault();
                    if (access != null)
                    {
                        int accessgroup = access.Id;
                        // The stored procedure writes its verdict into this output parameter; only
                        // the value 1 means allowed. The access row's Id is passed as the access
                        // group.
                        ObjectParameter accessAllowed = new ObjectParameter("accessAllowed", typeof(int));

                        var ret = Entities.uspHasAccessForCardNo(accessgroup, autData.CardID.ToString(), DateTime.Now, true, accessAllowed);
                        if ((int)accessAllowed.Value == 1)
                        {
                            TerminalServerApp.Log.Debug("Access allowed");
                            return new Response() { Success = true, ErrorCode = autData.CardID, Exception = null };
                        }

                        TerminalServerApp.Log.Warn("Access not allowed");
                        return new Response() { Success = false, ErrorCode = autData.CardID, Exception = null };
                    }

                    throw new NullReferenceException("No access for terminal configured");
                }
            }
            catch (Exception e)
            {
                TerminalServerApp.Log.Debug("Is Accessallowed failed: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                ex = e;

            }
            return new Response() { Success = false, ErrorCode = -1, Exception = ex };
        }

        /// <summary>
        /// Marks one of the person's messages as read with the current time. Single throws when the
        /// Id is not among the person's messages, which becomes Success false. A message already
        /// read gets a new ReadDate. This save uses SaveChanges rather than
        /// SaveChangesWithoutNotify.
        /// </summary>
        [HttpPost()]
        public Response MarkMailAsRead(SetMailAsReadRequest request)
        {
            Exception ex = null;
            try
            {
                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {
                    tblDEVICE realdevice;
                    CheckSignature(request, Entities, out realdevice, true);

                    tblPERSON person = GetPerson(Entities, request);

                    var appData = new AppData();
                    appData.Person = new Person(person, request.CardID);

                    ICollection<tblPERSONMESSAGE> MessageCollection = person.tblPERSONMESSAGE;
                    var message = MessageCollection.Single(x => x.Id == request.Id);
                    if (message != null)
                        message.ReadDate = DateTime.Now;
                    Entities.SaveChanges();
                    return new Response() { Success = true, ErrorCode = -1, Exception = null };
                }
            }
            catch (Exception e)
            {
                TerminalServerApp.Log.Debug("Mail mark as read failed: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                ex = e;
            }

            return new Response() { Success = false, Exception = ex, ErrorCode = -1 };
        }

        /// <summary>
        /// Previews an absence application. It fills in the flags and the factor, runs
        /// AbsenceApplicationView to compute the expected day count and returns it in
        /// PredictedDayCount. This method calls no SaveChanges.
        /// </summary>
        [HttpPost()]
        public AbsenseApplicationResponse CheckAbsenseApplication (AbsenseApplicationRequest request)
        {
            Exception ex = null;
            try
            {
                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {
                    try
                    {
                        var person = GetPerson(Entities, request);
                        try
                        {
                            ((TIMECARDEntities)Entities).SetCurrentUser(((TIMECARDEntities)Entities).tblUSER.Single(x => x.refPerson == person.Id));
                        }
                        catch (Exception e)
                        {
                            throw new Exception("Die Person verfügt über kein Benutzerprofil. Bitte wenden Sie sich an ihren Administrator.");
                        }

                        // No mode set means full day. Full day alone gives Factor 100 and half day
                        // alone gives 50; with Manual set, the Factor sent by the terminal is
                        // kept. Example: FullDay false, HalfDay true and Manual false yield Factor
                        // 50.
                        if (request.AbsenseApplication.FullDay == false && request.AbsenseApplication.HalfDay == false && request.AbsenseApplication.Manual == false)
                            request.AbsenseApplication.FullDay = true;

                        if (request.AbsenseApplication.FullDay == true && request.AbsenseApplication.HalfDay == false && request.AbsenseApplication.Manual == false)
                            request.AbsenseApplication.Factor = 100;

                        if (request.AbsenseApplication.FullDay == false && request.AbsenseApplication.HalfDay == true && request.AbsenseApplication.Manual == false)
                            request.AbsenseApplication.Factor = 50;

                        request.AbsenseApplication.PersonId = person.Id;

                        // The view is built while the person's user is current, and its CalcTime
                        // becomes the predicted day count sent back.
                        var absappview = new AbsenceApplicationView((Brabenia.TimeCard.EntityFramework.TIMECARDEntities)Entities, request.AbsenseApplication);

                        request.AbsenseApplication.PredictedDayCount = absappview.CalcTime;
                    }
                    finally
                    {
                        ((TIMECARDEntities)Entities).SetStandartUser();
                    }
                }
            }
            catch (Exception e)
            {
                TerminalServerApp.Log.Debug("Error creating Absense preview: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                return new AbsenseApplicationResponse()
                {
                    AbsenseApplication = null,
                    Exception = e,
                    Success = false,
                    ErrorCode = -1
                };
            }
            return new AbsenseApplicationResponse()
            {
                AbsenseApplication = request.AbsenseApplication,
                Exception = null,
                Success = true,
                ErrorCode = -1
            };
        }

        /// <summary>
        /// Creates a new absence application, or changes the existing one when AbsAppId is greater
        /// than 0. It applies the same flag and factor rules as CheckAbsenseApplication first. A
        /// non-zero error code from the data layer is thrown with its text; otherwise the changes
        /// are saved and the request's application is echoed.
        /// </summary>
        [HttpPost()]
        public AbsenseApplicationResponse RequestAbsenseApplication(AbsenseApplicationRequest request)
        {
            try
            {
                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {
                    try
                    {
                        tblDEVICE realdevice;
                        CheckSignature(request, Entities, out realdevice, true);
                        var person = GetPerson(Entities, request);
                        try
                        {
                            var usr = ((TIMECARDEntities)Entities).tblUSER.Single(x => x.refPerson == person.Id);
                            ((TIMECARDEntities)Entities).SetCurrentUser(usr);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Die Person verfügt über kein Benutzerprofil. Bitte wenden Sie sich an ihren Administrator.");
                        }

                        if (request.AbsenseApplication.FullDay == false && request.AbsenseApplication.HalfDay == false && request.AbsenseApplication.Manual == false)
                            request.AbsenseApplication.FullDay = true;

                        if (request.AbsenseApplication.FullDay == true && request.AbsenseApplication.HalfDay == false && request.AbsenseApplication.Manual == false)
                            request.AbsenseApplication.Factor = 100;

                        if (request.AbsenseApplication.FullDay == false && request.AbsenseApplication.HalfDay == true && request.AbsenseApplication.Manual == false)
                            request.AbsenseApplication.Factor = 50;

                        request.AbsenseApplication.PersonId = person.Id;

                        ErrorResultView error = null;
                        if (request.AbsenseApplication.AbsAppId > 0)
                        {
                            error = request.AbsenseApplication.CreateChangeAbsApp((TIMECARDEntities)Entities, person.Id, request.AbsenseApplication.AbsenceId, request.AbsenseApplication.HalfDay);
                        }
                        else
                        {
                            error = request.AbsenseApplication.CreateAbsApp((TIMECARDEntities)Entities);
                        }
                        if (error.Code != 0)
                            throw new Exception(error.Text);

                        Entities.SaveChanges();
                    }
                    finally
                    {
                        ((TIMECARDEntities)Entities).SetStandartUser();
                    }
                }
            }
            catch (Exception e)
            {
                TerminalServerApp.Log.Debug("Error creating Absense: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                return new AbsenseApplicationResponse()
                {
                    AbsenseApplication = null,
                    Exception = e,
                    Success = false,
                    ErrorCode = -1
                };
            }
            return new AbsenseApplicationResponse()
            {
                AbsenseApplication = request.AbsenseApplication,
                Exception = null,
                Success = true,
                ErrorCode = -1
            };
        }

        /// <summary>
        /// Cancels an absence application through its latest details entry, the one with the
        /// highest Id. The cancellation records a fixed note saying it was filed at the terminal.
        /// </summary>
        [HttpPost()]
        public AbsenseApplicationResponse RevokeAbsenseApplication(AbsenceApplicationDeleteView request)
        {
            Exception ex = null;
            try
            {
                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {
                    try
                    {
                        try
                        {
                            tblDEVICE realdevice;
                            CheckSignature(request, Entities, out realdevice, true);
                            var person = GetPerson(Entities, request);
                            try
                            {
                                ((TIMECARDEntities)Entities).SetCurrentUser(((TIMECARDEntities)Entities).tblUSER.Single(x => x.refPerson == person.Id));
                            }
                            catch (Exception e)
                            {
                                throw new Exception("Die Person verfügt über kein Benutzerprofil. Bitte wenden Sie sich an ihren Administrator.");
                            }
                            // If the application has no details entry, the null result makes the
                            // next call throw, and the request returns Success false.
                            var absenceappdetails = Entities.tblABSAPP_DETAILS.Where(x => x.refAbsApp == request.Id).OrderByDescending(a => a.Id).FirstOrDefault();

                            ErrorResultView error = AbsenceApplicationDetailsView.CreateCancelAbsApp((TIMECARDEntities)Entities, absenceappdetails.Id, person.Id, "Gestellt am Terminal");
                            if (error.Code != 0)
                            {
                                throw new Exception(error.Text);
                            }
                        }
                        catch (Exception e)
                        {
                            // Returning from inside the try still runs the finally, so the
                            // standard user is restored before the response leaves.
                            ex = e;
                            return new AbsenseApplicationResponse()
                            {
                                AbsenseApplication = null,
                                Exception = e,
                                Success = false,
                                ErrorCode = -1
                            };
                        }
                    }
                    finally
                    {
                        ((TIMECARDEntities)Entities).SetStandartUser();
                    }
                }
            }
            catch (Exception e)
            {
                ex = e;
                return new AbsenseApplicationResponse()
                {
                    AbsenseApplication = null,
                    Exception = e,
                    Success = false,
                    ErrorCode = -1
                };
            }
            return new AbsenseApplicationResponse()
            {
                AbsenseApplication = null,
                Exception = null,
                Success = true,
                ErrorCode = -1
            };
        }




        /// <summary>
        /// Records an access-control event from a door terminal and raises the matching alarm. A
        /// device without an access point only logs a warning and still answers Success true.
        /// </summary>
        [HttpPost()]
        public Response RequestAlertBooking(AlertBooking booking)
        {
            Exception ex = null;
            try
            {
                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {
                    tblDEVICE device = null;
                    CheckSignature(booking.Authentication, Entities, out device, true);

                    var bookingTime = new DateTime();

                    TerminalServerApp.Log.Debug("booking:" + Newtonsoft.Json.JsonConvert.SerializeObject(booking));

                    var access = Entities.tblAC_ACCESS.Where(acg => acg.refDevice == device.Id).FirstOrDefault();
                    if (access != null)
                    {
                        try
                        {
                            // AlternativeTime is parsed on every call here; when GetDateTime
                            // yields null, the current time is used.
                            bookingTime = (booking.Authentication.GetDateTime(dateFormatter, dateFormatter2) ?? DateTime.Now).DateTime;
                        }
                        catch (Exception timeException)
                        {
                            TerminalServerApp.Log.Error("alert booking offline time parsing failed alertid: " + booking.Alert.ToString() + " " + booking.Authentication?.AlternativeTime + " " + Newtonsoft.Json.JsonConvert.SerializeObject(timeException));
                        }
                        var accessKey = booking.Authentication.CardID.ToString(CultureInfo.InvariantCulture);
                        // The local named refPerson is a copy of bookingTime and becomes the
                        // event's BookingTime.
                        var refPerson = new DateTime(bookingTime.Ticks);
                        // Looks up the person by a card key of type 1 with an exact
                        // invariant-culture match. DefaultIfEmpty turns no match into 0, and the
                        // next check turns 0 into null, so the event is stored without a person.
                        var personid = new int?(
                            Entities.tblACCESS_KEY
                                .Where(t => t.AccessKey.Equals(accessKey, StringComparison.InvariantCulture) && t.eType == 1)
                                .Select(t => t.refPerson).DefaultIfEmpty().First()
                            );
                        if (personid > 0)
                        { }
                        else
                            personid = null;
                        // The alert reason is stored as a byte in eReason, next to the raw card
                        // key text.
                        var bookingentry = new tblAC_BOOKING() { BookingTime = refPerson, refPerson = personid, refAcAccess = access.Id, eReason = (byte)booking.Alert, AccessKey = accessKey };
                        Entities.tblAC_BOOKING.Add(bookingentry);
                        Entities.SaveChanges();

                        try
                        {
                            // Only four reasons raise an alarm. Both allowed variants count as
                            // user recognition. Internal alarm and shutter closed are raised
                            // without a card. User alarm counts as no access and carries the
                            // person and card. Other reasons keep only the access booking, and
                            // alarm failures are logged without failing the request.
                            switch (booking.Alert)
                            {
                                case (int)Brabenia.TimeCard.TerminalServer.Models.Terminal.Data.AlertBookingReason.ACCESSCENTERALLOWED:
                                case (int)Brabenia.TimeCard.TerminalServer.Models.Terminal.Data.AlertBookingReason.ACCESSCENTERALLOWEDTEMP:
                                    Entities.uspGenerateACAlaram(access.Id, 0, accessKey, bookingTime, (int)ACAlaramReason.UserRecognize, 0);
                                    break;
                                case (int)Brabenia.TimeCard.TerminalServer.Models.Terminal.Data.AlertBookingReason.ACCESSCENTERINTERNALALARM:
                                    Entities.uspGenerateACAlaram(access.Id, 0, string.Empty, bookingTime, (int)ACAlaramReason.InternalAlaram, 0);
                                    break;
                                case (int)Brabenia.TimeCard.TerminalServer.Models.Terminal.Data.AlertBookingReason.ACCESSCENTERSHUTTERCLOSED:
                                    Entities.uspGenerateACAlaram(access.Id, 0, string.Empty, bookingTime, (int)ACAlaramReason.ShutterClosed, 0);
                                    break;
                                case (int)Brabenia.TimeCard.TerminalServer.Models.Terminal.Data.AlertBookingReason.ACCESSCENTERUSERALARM:
                                    Entities.uspGenerateACAlaram(access.Id, personid, accessKey, bookingTime, (int)ACAlaramReason.NoAccess, 0);
                                    break;
                                default:
                                    break;
                            }
                        }
                        catch (Exception alarmexc)
                        {
                            TerminalServerApp.Log.Fatal($"error for terminal {booking.Authentication.DeviceId}; reason: {Newtonsoft.Json.JsonConvert.SerializeObject(alarmexc)}");
                        }

                        // CardID -1 skips the check for repeated not-allowed bookings; every other
                        // value, including 0, runs it.
                        if (booking.Authentication.CardID != -1)
                        {
                            Entities.uspCheckACBookingForMultipleNotAllowed(access.Id, accessKey, bookingTime);
                        }
                    }
                    else
                    { TerminalServerApp.Log.Warn($"No access for terminal {booking.Authentication.DeviceId}. No booking created."); }
                }
            }
            catch (Exception e)
            {
                ex = e;
                TerminalServerApp.Log.Fatal("RequestAlertBooking: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                return new Response()
                {
                    Success = false,
                    Exception = ex,
                    ErrorCode = -1
                };
            }

            return new Response()
            { Success = true, Exception = null, ErrorCode = -1 };
        }

        /// <summary>
        /// Records a Coming booking. After the signature and device-licence checks, it resolves the
        /// person, uses the terminal's offline time if one is sent and saves the booking. Optional
        /// extras follow in separately guarded steps: location, image and terminal name, and a
        /// project start when the terminal runs in special mode 1 with a project assigned. If an
        /// extra fails, the failure is logged and the booking stays.
        /// </summary>
        [HttpPost()]
        public Response RequestComeBooking(ComeBooking booking)
        {
            tblPROJECT prj = null;
            Exception ex = null;
            tblDEVICE realdevice;
            DateTime bookingTime = new DateTime();
            try
            {
                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {
                    CheckSignature(booking.Authentication, Entities, out realdevice, true);
                    CheckLicenseForTerminalApp(CheckHeader(), realdevice.tblDEVICE_TSERVER.FirstOrDefault());
                    // Zero ticks mean no offline time; such a value is replaced with DateTime.Now
                    // when the row is built.
                    bookingTime = new DateTime(0);

                    TerminalServerApp.Log.Debug("booking:" + Newtonsoft.Json.JsonConvert.SerializeObject(booking));
                    try
                    {
                        // Only a non-empty AlternativeTime is parsed. A parse failure is logged,
                        // the ticks stay 0, and the booking falls back to now.
                        if (!string.IsNullOrEmpty(booking.Authentication.AlternativeTime))
                        {
                            bookingTime = (booking.Authentication.GetDateTime(dateFormatter, dateFormatter2) ?? DateTime.Now).DateTime;
                        }
                    }
                    catch (Exception timeException)
                    {
                        TerminalServerApp.Log.Error("come booking offline time parsing failed: {0} " + Newtonsoft.Json.JsonConvert.SerializeObject(booking), Newtonsoft.Json.JsonConvert.SerializeObject(timeException));
                    }
                    var person = GetPerson(Entities, booking.Authentication);
                    var newbooking = new tblBOOKING() { BookingTime = bookingTime.Ticks == 0 ? DateTime.Now : bookingTime, refPerson = person.Id, eType = (int)EBookingType.Coming, eSubSystem = (int)SubSystem.Timecard };
                    Entities.tblBOOKING.Add(newbooking);
                    // Saved before the extension row so that newbooking.Id is known; both the
                    // image file name and refBooking use it.
                    Entities.SaveChangesWithoutNotify();

                    try
                    {
                        var newbooking_ext = new tblBOOKING_EXT();
                        // Location is stored only when both coordinates are present; Accuracy is
                        // stored with them.
                        if (booking.LocationX.HasValue && booking.LocationY.HasValue)
                        {
                            newbooking_ext.LocationX = booking.LocationX;
                            newbooking_ext.LocationY = booking.LocationY;
                            newbooking_ext.Accuracy = booking.Accuracy;
                        }

                        // The global image setting must exist and have a value. If it is missing,
                        // Single or the cast throws, and the whole extension row is skipped, not
                        // just the image.
                        var useBookingImage = (bool)Entities.tblSETTINGS.Single(x => x.Key == "timecard.booking.Image").BooleanValue;
                        if (booking.ImageStream != null && useBookingImage)
                        {
                            bool createImage = true;
                            // A per-user setting decides the image. Only an explicit false keeps
                            // images on; true or a null value turns them off, and no setting row
                            // at all keeps them on.
                            tblUSERSETTINGS setting = Entities.tblUSERSETTINGS.SingleOrDefault(x => x.refPerson == person.Id && x.Key == tblUSERSETTINGS.USER_DOES_NOT_USE_BOOKING_IMAGES);
                            if (setting != null)
                            {
                                createImage = setting.BooleanValue == false;
                            }
                            if (createImage)
                            {
                                // Image becomes the stored file path, or null when the picture
                                // could not be processed.
                                newbooking_ext.Image = this.UselessimageConversion(booking.ImageStream, true, newbooking.Id);
                            }

                        }

                        newbooking_ext.refBooking = newbooking.Id;
                        // An offline booking is marked by appending a fixed suffix to the
                        // terminal's name.
                        if (!string.IsNullOrEmpty(booking.Authentication.AlternativeTime))
                        {
                            newbooking_ext.TerminalName = Entities.tblDEVICE_TSERVER.SingleOrDefault(x => x.SerialNumber == booking.Authentication.DeviceId).tblDEVICE.Name + " (Offline)";
                        }
                        else
                        {
                            newbooking_ext.TerminalName = Entities.tblDEVICE_TSERVER.SingleOrDefault(x => x.SerialNumber == booking.Authentication.DeviceId).tblDEVICE.Name;
                        }
                        Entities.tblBOOKING_EXT.Add(newbooking_ext);
                        Entities.SaveChangesWithoutNotify();
                    }
                    catch (Exception bookingext)
                    {
                        TerminalServerApp.Log.Fatal("come booking_ext failed for refperson {0} and booking {1} and {2}", person.Id, Newtonsoft.Json.JsonConvert.SerializeObject(booking), Newtonsoft.Json.JsonConvert.SerializeObject(bookingext));
                    }

                    try
                    {
                        tblDEVICE_TSERVER terminal = Entities.tblDEVICE_TSERVER.FirstOrDefault(y => y.SerialNumber == booking.Authentication.DeviceId);
                        // The terminal's device row supplies its first assigned project. In
                        // special mode 1 the booking also starts that project at the same time.
                        // The project start gets its own Work booking and extension row, saved in
                        // one call through the navigation properties.
                        prj = Entities.tblDEVICE.Where(d => d.Id == terminal.refDevice).FirstOrDefault().tblPROJECT.FirstOrDefault();
                        if (prj != null && booking.Specialmode == 1)
                        {
                            var newPrjbooking = new tblBOOKING() { BookingTime = bookingTime.Ticks == 0 ? DateTime.Now : bookingTime, refPerson = person.Id, eType = (int)EBookingType.Work, eSubSystem = (int)SubSystem.Timecard };
                            var projectbooking = new tblPROJECT_BOOKING() { refProject = prj.Id, Begin = true };
                            projectbooking.tblBOOKING = newPrjbooking;

                            var newPrjbooking_ext = new tblBOOKING_EXT();
                            newPrjbooking_ext.TerminalName = Entities.tblDEVICE_TSERVER.SingleOrDefault(x => x.SerialNumber == booking.Authentication.DeviceId).tblDEVICE.Name;
                            newPrjbooking.tblBOOKING_EXT.Add(newPrjbooking_ext);

                            Entities.tblPROJECT_BOOKING.Add(projectbooking);
                            Entities.SaveChangesWithoutNotify();
                        }
                    }
                    catch (Exception prjBookingException)
                    {
                        TerminalServerApp.Log.Fatal("project booking failed for refperson {0} and booking {1} and {2}", person.Id, Newtonsoft.Json.JsonConvert.SerializeObject(booking), Newtonsoft.Json.JsonConvert.SerializeObject(prjBookingException));
                    }


                    // The same background balance recalculation and client notification as in
                    // EndProject, for this person.
                    Task.Run(() =>
                    {

                        using (ContextTIMECARD taskEntities = TerminalServerApp.Entities)
                        {
                            try
                            {
                                taskEntities.uspCalculateDailyBalance(person.Id, DateTime.Today.AddDays(-1), DateTime.Today, false);
                                taskEntities.NotifyClients(typeof(tblBOOKING), person.Id);
                            }
                            catch (Exception e)
                            {
                                TerminalServerApp.Log.Fatal("uspCalculateDailyBalance failed: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                            }
                        }
                    });
                    return new Response()
                    { Success = true, ErrorCode = -1, Exception = null };
                }
            }
            catch (Exception e)
            {
                TerminalServerApp.Log.Fatal("come booking failed for booking {0} and {1}", Newtonsoft.Json.JsonConvert.SerializeObject(booking), Newtonsoft.Json.JsonConvert.SerializeObject(e));
                ex = e;
                // An unknown person is acknowledged as success, and no booking is written.
                if (e.Message == NOPERSON)
                {
                    return new Response()
                    { Success = true, Exception = null, ErrorCode = -1 };
                }
                else if (e.Message.Contains(NOLICEXC))
                {
                    // A missing person licence parks the booking in the shadow table through
                    // TerminalDreiOfflineUtils with a fixed source label. In special mode 1 a
                    // second entry, built from the same booking, is added. The terminal gets
                    // Success true even if the shadow insert fails; that failure is only logged.
                    try
                    {
                        using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                        {
                            var offlineBooking = ConvertBookingToOfflineBooking(booking);

                            TerminalDreiOfflineUtils.InsertIntoShadowBookings(Entities, offlineBooking, "Terminal 3");
                            if (booking.Specialmode == 1)
                            {
                                var offlineproject = ConvertBookingToOfflineBooking(booking);

                                TerminalDreiOfflineUtils.InsertIntoShadowBookings(Entities, offlineproject, "Terminal 3");
                            }
                        }
                    }
                    catch (Exception offlineException)
                    {
                        TerminalServerApp.Log.Fatal("Offline: " + Newtonsoft.Json.JsonConvert.SerializeObject(offlineException));
                    }
                    return new Response() { Success = true, Exception = null, ErrorCode = -1 };
                }
            }

            // Every other failure, including a missing device licence, ends here with Success
            // false.
            return new Response() { Success = false, Exception = ex, ErrorCode = -1 };

        }

        /// <summary>
        /// Maps a come or go request to a TerminalDreiOfflineBooking. SetAuthData supplies the
        /// identity, the runtime class decides the type, and a go booking also carries its absence
        /// account Id in pkAZkonto. Any other Booking subtype leaves type at its default.
        /// </summary>
        private static TerminalDreiOfflineBooking ConvertBookingToOfflineBooking(Booking booking)
        {
            var offlinebooking = new TerminalDreiOfflineBooking();
            SetAuthData(offlinebooking, booking.Authentication);
            if (booking is ComeBooking)
            {
                offlinebooking.type = TerminalDreiOfflineBooking.BookingType.Come;
            }
            else if (booking is GoBooking)
            {
                offlinebooking.type = TerminalDreiOfflineBooking.BookingType.Go;
                offlinebooking.pkAZkonto = ((GoBooking)booking).AbsenceAccount.Id;
            }
            // The shadow entry keeps the terminal's offline time text as sent, or the current time
            // formatted with dateFormatter.
            offlinebooking.date = GetDateStringFromRequestData(booking.Authentication);
            return offlinebooking;
        }

        /// <summary>
        /// Go variant that sets the type and date but does not copy an absence account.
        /// </summary>
        private static TerminalDreiOfflineBooking ConvertGoBookingToOfflineBooking(GoBooking booking)
        {
            var offlinebooking = new TerminalDreiOfflineBooking();
            SetAuthData(offlinebooking, booking.Authentication);
            offlinebooking.type = TerminalDreiOfflineBooking.BookingType.Go;
            offlinebooking.date = GetDateStringFromRequestData(booking.Authentication);

            return offlinebooking;
        }

        /// <summary>
        /// Returns AlternativeTime unparsed when present. Otherwise it returns the current local
        /// time formatted with dateFormatter in invariant culture, that is day.month.year
        /// hours:minutes:seconds.milliseconds.
        /// </summary>
        private static string GetDateStringFromRequestData(RequestData data)
        {
            if (!string.IsNullOrEmpty(data.AlternativeTime))
            {
                return data.AlternativeTime;
            }
            else
            {
                return DateTime.Now.ToString(dateFormatter, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Card numbers win over personal numbers: any CardID above -1 is used. So CardID 0 with
        /// UserID 42 gives isCardId true and userId 0. With both at -1 or below, neither field is
        /// set.
        /// </summary>
        private static void SetAuthData(TerminalDreiOfflineBooking offlinebooking, RequestData booking)
        {
            if (booking.CardID > -1)
            {
                offlinebooking.isCardId = true;
                offlinebooking.userId = booking.CardID;
            }
            else if (booking.UserID > -1)
            {
                offlinebooking.isCardId = false;
                offlinebooking.userId = booking.UserID;
            }
        }

        /// <summary>
        /// Records a Going booking. With an absence account other than -1 it records an AbsenceMark
        /// booking plus an absence detail row instead. The extension row, background recalculation
        /// and the NOPERSON and NOLICEXC handling work as in RequestComeBooking; there is no
        /// project step.
        /// </summary>
        [HttpPost()]
        public Response RequestGoBooking(GoBooking booking)
        {
            Exception ex = null;
            try
            {
                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {
                    tblDEVICE realdevice;
                    CheckSignature(booking.Authentication, Entities, out realdevice, true);
                    CheckLicenseForTerminalApp(CheckHeader(), realdevice.tblDEVICE_TSERVER.FirstOrDefault());
                    var person = GetPerson(Entities, booking.Authentication);
                    // Zero ticks mean no offline time, and DateTime.Now is used in the rows below.
                    var bookingTime = new DateTime(0);

                    TerminalServerApp.Log.Debug("booking: " + Newtonsoft.Json.JsonConvert.SerializeObject(booking));
                    try
                    {
                        if (!string.IsNullOrEmpty(booking.Authentication.AlternativeTime))
                        {
                            bookingTime = (booking.Authentication.GetDateTime(dateFormatter, dateFormatter2) ?? DateTime.Now).DateTime;
                        }
                    }
                    catch (Exception timeException)
                    {
                        TerminalServerApp.Log.Error("come booking offline time parsing failed " + person.Id.ToString() + " " + booking.Authentication?.AlternativeTime + " " + Newtonsoft.Json.JsonConvert.SerializeObject(timeException));
                    }

                    tblBOOKING newBooking = null;
                    // Absence account Id -1 is the plain going case.
                    if (booking.AbsenceAccount.Id == -1)
                    {
                        newBooking = new tblBOOKING() { BookingTime = bookingTime.Ticks == 0 ? DateTime.Now : bookingTime, refPerson = person.Id, eType = (int)EBookingType.Going, eSubSystem = (int)SubSystem.Timecard };
                        Entities.tblBOOKING.Add(newBooking);
                        Entities.SaveChangesWithoutNotify();
                    }
                    else
                    {
                        newBooking = new tblBOOKING() { BookingTime = bookingTime.Ticks == 0 ? DateTime.Now : bookingTime, refPerson = person.Id, eType = (int)EBookingType.AbsenceMark, eSubSystem = (int)SubSystem.Timecard };
                        Entities.tblBOOKING.Add(newBooking);
                        Entities.SaveChangesWithoutNotify();
                        // The absence detail starts with Duration 0 in the Working state and
                        // copies IsWorkingTime from the absence. Single requires exactly one
                        // absence with that Id.
                        var newDetailBooking = new tblABSENCE_BOOKING()
                        {
                            refBooking = newBooking.Id,
                            refAbsence = booking.AbsenceAccount.Id,
                            Duration = 0,
                            eDurationState = (int)BookingState.Working,
                            IsWorkingTime = Entities.tblABSENCE.Single(x => x.Id == booking.AbsenceAccount.Id).IsWorkingTime
                        };
                        Entities.tblABSENCE_BOOKING.Add(newDetailBooking);
                        Entities.SaveChangesWithoutNotify();
                    }

                    try
                    {
                        var newbooking_ext = new tblBOOKING_EXT();
                        if (booking.LocationX.HasValue && booking.LocationY.HasValue)
                        {
                            newbooking_ext.LocationX = booking.LocationX;
                            newbooking_ext.LocationY = booking.LocationY;
                            newbooking_ext.Accuracy = booking.Accuracy;
                        }


                        var useBookingImage = (bool)Entities.tblSETTINGS.Single(x => x.Key == "timecard.booking.Image").BooleanValue;
                        if (booking.ImageStream != null && useBookingImage)
                        {
                            bool createImage = true;
                            tblUSERSETTINGS setting = Entities.tblUSERSETTINGS.SingleOrDefault(x => x.refPerson == person.Id && x.Key == tblUSERSETTINGS.USER_DOES_NOT_USE_BOOKING_IMAGES);
                            if (setting != null)
                            {
                                createImage = setting.BooleanValue == false;
                            }
                            if (createImage)
                            {
                                newbooking_ext.Image = this.UselessimageConversion(booking.ImageStream, true, newBooking.Id);
                            }
                        }

                        newbooking_ext.refBooking = newBooking.Id;
                        if (!string.IsNullOrEmpty(booking.Authentication.AlternativeTime))
                        {
                            newbooking_ext.TerminalName = Entities.tblDEVICE_TSERVER.SingleOrDefault(x => x.SerialNumber == booking.Authentication.DeviceId).tblDEVICE.Name + " (Offline)";
                        }
                        else
                        {
                            newbooking_ext.TerminalName = Entities.tblDEVICE_TSERVER.SingleOrDefault(x => x.SerialNumber == booking.Authentication.DeviceId).tblDEVICE.Name;
                        }
                        Entities.tblBOOKING_EXT.Add(newbooking_ext);
                        Entities.SaveChangesWithoutNotify();
                    }
                    catch (Exception bookingext)
                    {
                        TerminalServerApp.Log.Fatal("go booking_ext failed for refperson {0} and booking {1} and {2}", person.Id, Newtonsoft.Json.JsonConvert.SerializeObject(booking), Newtonsoft.Json.JsonConvert.SerializeObject(bookingext));
                    }

                    Task.Run(() =>
                    {
                        using (ContextTIMECARD taskEntities = TerminalServerApp.Entities)
                        {
                            try
                            {
                                taskEntities.uspCalculateDailyBalance(person.Id, DateTime.Today.AddDays(-1), DateTime.Today, false);
                                taskEntities.NotifyClients(typeof(tblBOOKING), person.Id);
                            }
                            catch (Exception e)
                            {
                                TerminalServerApp.Log.Fatal("uspCalculateDailyBalance failed: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                            }
                        }
                    });
                    return new Response()
                    {
                        Success = true,
                        ErrorCode = -1,
                        Exception = null
                    };
                }
            }
            catch (Exception e)
            {
                TerminalServerApp.Log.Fatal("go booking failed for booking {0} and  Exception {1}", Newtonsoft.Json.JsonConvert.SerializeObject(booking), Newtonsoft.Json.JsonConvert.SerializeObject(e));
                ex = e;
                if (e.Message == NOPERSON)
                {
                    return new Response()
                    {
                        Success = true,
                        Exception = null,
                        ErrorCode = -1
                    };
                }
                else if (e.Message.Contains(NOLICEXC))
                {
                    try
                    {
                        using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                        {
                            // For a go booking the shadow entry also carries the absence account
                            // Id.
                            var offlineBooking = ConvertBookingToOfflineBooking(booking);

                            TerminalDreiOfflineUtils.InsertIntoShadowBookings(Entities, offlineBooking, "Terminal 3");
                        }
                    }
                    catch (Exception offlineException)
                    {
                        TerminalServerApp.Log.Fatal("Offline: " + Newtonsoft.Json.JsonConvert.SerializeObject(offlineException));
                    }
                    return new Response() { Success = true, Exception = null, ErrorCode = -1 };
                }
            }

            return new Response() { Success = false, Exception = ex, ErrorCode = -1 };
        }

        /// <summary>
        /// Starts a project, with an optional work operation, for the person. It saves a Work
        /// booking and then a begin project entry linked to it. Project and operation are looked up
        /// by Number, using the Ids the terminal sends.
        /// </summary>
        [HttpPost()]
        public ProjectResponse RequestProjectBooking(ProjectBooking booking)
        {
            Exception ex = null;
            try
            {
                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {
                    tblDEVICE realdevice;
                    CheckSignature(booking.Authentication, Entities, out realdevice, true);
                    CheckLicenseForTerminalApp(CheckHeader(), realdevice.tblDEVICE_TSERVER.FirstOrDefault());

                    var person = GetPerson(Entities, booking.Authentication);
                    var bookingTime = new DateTime();


                    TerminalServerApp.Log.Debug("booking:" + Newtonsoft.Json.JsonConvert.SerializeObject(booking));

                    try
                    {
                        // Unlike come and go, this parse runs even without an AlternativeTime; a
                        // null result from GetDateTime means now.
                        bookingTime = (booking.Authentication.GetDateTime(dateFormatter, dateFormatter2) ?? DateTime.Now).DateTime;
                    }
                    catch (Exception timeException)
                    {
                        TerminalServerApp.Log.Error("come booking offline time parsing failed " + person.Id.ToString() + " " + booking.Authentication?.AlternativeTime, timeException);
                    }

                    var newBooking = new tblBOOKING() { BookingTime = bookingTime, refPerson = person.Id, eType = (int)EBookingType.Work, eSubSystem = (int)SubSystem.Timecard };
                    Entities.tblBOOKING.Add(newBooking);
                    Entities.SaveChangesWithoutNotify();

                    // Single throws when no project, or more than one, carries that Number, and
                    // the call fails.
                    var project = Entities.tblPROJECT.Single(x => x.Number == booking.Project.Id);
                    tblWORK_OPERATIONS operation = null;
                    // An operation number that matches no row or several rows is ignored, and the
                    // project entry is saved without an operation.
                    if (booking?.Activity != null)
                    {
                        try
                        {
                            operation = Entities.tblWORK_OPERATIONS.Single(x => x.Number == booking.Activity.Id);
                        }
                        catch
                        { }
                    }
                    // Begin true marks this entry as a project start; EndProject and GetUserInfo
                    // look for such entries.
                    var projectbooking = new tblPROJECT_BOOKING() { refProject = project.Id, refWorkOperations = operation?.Id, refBooking = newBooking.Id, Begin = true };

                    Entities.tblPROJECT_BOOKING.Add(projectbooking);
                    Entities.SaveChangesWithoutNotify();

                    try
                    {
                        var newbooking_ext = new tblBOOKING_EXT();
                        newbooking_ext.refBooking = newBooking.Id;
                        newbooking_ext.TerminalName = Entities.tblDEVICE_TSERVER.SingleOrDefault(x => x.SerialNumber == booking.Authentication.DeviceId).tblDEVICE.Name;
                        Entities.tblBOOKING_EXT.Add(newbooking_ext);
                        Entities.SaveChangesWithoutNotify();
                    }
                    catch (Exception bookingext)
                    {
                        TerminalServerApp.Log.Fatal("go booking_ext failed for refperson {0} and booking {1} and {2}", person.Id, Newtonsoft.Json.JsonConvert.SerializeObject(booking), Newtonsoft.Json.JsonConvert.SerializeObject(bookingext));
                    }
                    Task.Run(() =>
                    {
                        using (ContextTIMECARD taskEntities = TerminalServerApp.Entities)
                        {
                            try
                            {
                                taskEntities.uspCalculateDailyBalance(person.Id, DateTime.Today.AddDays(-1), DateTime.Today, false);
                                taskEntities.NotifyClients(typeof(tblBOOKING), person.Id);
                            }
                            catch (Exception e)
                            {
                                TerminalServerApp.Log.Fatal("uspCalculateDailyBalance failed: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                            }
                        }
                    });
                    return new ProjectResponse()
                    {
                        Success = true,
                        ErrorCode = -1,
                        Exception = null
                    };
                }
            }
            catch (Exception e)
            {
                TerminalServerApp.Log.Debug("Book Project failed: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                ex = e;
                // Only NOPERSON is turned into success here; project bookings have no offline
                // fallback.
                if (e.Message == NOPERSON)
                {
                    return new ProjectResponse()
                    {
                        Success = true,
                        Exception = null,
                        ErrorCode = -1
                    };
                }
            }
            return new ProjectResponse()
            {
                Success = false,
                Exception = ex,
                ErrorCode = -1
            };
        }

        /// <summary>
        /// Returns the person's booking events for each day from StartDate up to but excluding
        /// EndtDate, both defaulting to today, plus the balance. Example: start Monday and end
        /// Wednesday covers Monday and Tuesday. With both missing, no day is covered and only the
        /// balance is returned.
        /// </summary>
        [HttpPost()]
        public DailyEventResponse GetDailyEvents(DailyEventsRequest autData)
        {
            Exception ex = null;
            List<Event> resultevents = new List<Event>();
            try
            {
                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {
                    tblDEVICE realdevice;
                    CheckSignature(autData, Entities, out realdevice, true);

                    tblPERSON person = null;
                    person = GetPerson(Entities, autData);
                    CheckAllowed(Entities, realdevice.Id, person.Id);


                    // Without an employee record the event list stays empty, but the balance is
                    // still computed.
                    var employee = person.tblEMPLOYEE.FirstOrDefault();
                    if (person != null && employee != null)
                    {
                        List<BookingView> bookings = new List<BookingView>();
                        for (var day = (autData.StartDate ?? DateTime.Now.Date).Date; day < (autData.EndtDate ?? DateTime.Now.Date).Date; day = day.AddDays(1))
                        {
                            bookings.Clear();
                            // Rows whose Info shows the placeholder -:--:-- are left out. Each
                            // remaining row becomes an Event; a row that fails to convert is
                            // logged and skipped.
                            bookings.AddRange(DbHelper.GetBookingsForUI(Entities, person.Id, day, "HH:mm:ss", false, false).Where(t => t.Info != "-:--:--"));


                            foreach (var book in bookings)
                            {
                                try
                                {
                                    var e = new Event();
                                    e.FromBooking(Entities, book, day);
                                    resultevents.Add(e);
                                }
                                catch (Exception createEvExc)
                                {
                                    TerminalServerApp.Log.Debug(createEvExc, "Creating event failed: " + Newtonsoft.Json.JsonConvert.SerializeObject(createEvExc));
                                }
                            }
                        }
                        // Events from all days are sorted together by BookingTime.
                        resultevents = resultevents.OrderBy(e => e.BookingTime).ToList();
                    }
                    List<BalanceNameUnitValue> balance = new List<BalanceNameUnitValue>();
                    try
                    {
                        balance = GetBalance(Entities, person, balance);
                    }
                    catch (Exception calcBalanceException)
                    {
                        TerminalServerApp.Log.Debug("Getting ballance failed: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(calcBalanceException));
                    }
                    return new DailyEventResponse()
                    {
                        Events = resultevents,
                        Ballance = balance,
                        Success = true,
                        ErrorCode = -1,
                        Exception = null
                    };


                }
            }
            catch (Exception e)
            {
                TerminalServerApp.Log.Debug("Get bookings failed: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                ex = e;
            }
            return new DailyEventResponse()
            {
                Success = false,
                Exception = ex,
                ErrorCode = -1
            };

        }

        /// <summary>
        /// Looks up the terminal row by serial number; Single throws when there is none or more
        /// than one.
        /// </summary>
        private static tblDEVICE_TSERVER GetDevice(Brabenia.TimeCard.EntityFramework.TIMECARDEntities Entities, RequestData autData)
        {
            tblDEVICE_TSERVER device = Entities.tblDEVICE_TSERVER.Single(x => x.SerialNumber == autData.DeviceId);
            return device;
        }

        /// <summary>
        /// Asks uspIsPersonAllowedOnDevice whether the person may use this device, and throws a
        /// user-facing message when the output flag is false.
        /// </summary>
        static private void CheckAllowed(Brabenia.TimeCard.EntityFramework.TIMECARDEntities Entities, int deviceId, int refPerson)
        {
            ObjectParameter allowed = new ObjectParameter("allowed", typeof(bool));
            Entities.uspIsPersonAllowedOnDevice(refPerson, deviceId, null, allowed);
            if (((bool)allowed.Value) == false)
            {
                throw new Exception("Diese Person darf nicht an diesem Terminal buchen.");
            }
        }

        /// <summary>
        /// Resolves the person behind a request. A CardID above 0 is checked first, then a UserID
        /// above 0 as personnel number; username and password are rejected. The person must be
        /// neither deleted nor hidden. Unless HaveToBeValidEmployee is false, the person must also
        /// be a current employee with an employee licence. Each failure throws one of the message
        /// constants, which callers compare or show.
        /// </summary>
        static private tblPERSON GetPerson(Brabenia.TimeCard.EntityFramework.TIMECARDEntities Entities, RequestData autData, bool HaveToBeValidEmployee = true)
        {
            tblPERSON person = null;

            if (autData.CardID > 0)
            {
                var accessKey = Entities.tblACCESS_KEY.Where(x => x.AccessKey.Equals(autData.CardID.ToString()) && x.eType == 1).FirstOrDefault();
                // The card key must be active: State 0, not deleted, ValidFrom in the past, and
                // ValidTo absent or in the future. Any failed condition, including an unknown
                // card, gives CARDLOCKED rather than NOPERSON.
                if (accessKey != null && accessKey.State == 0 && accessKey.Deleted == false && accessKey.ValidFrom < DateTime.Now && (!accessKey.ValidTo.HasValue || accessKey.ValidTo.Value > DateTime.Now))
                {
                    person = accessKey.tblPERSON;
                }
                else
                    throw new Exception(CARDLOCKED);
            }
            else if (autData.UserID > 0)
            {
                // The first person with that personnel number is used. When there is none, person
                // stays null and the method throws NOPERSON.
                person = Entities.tblPERSON.Where(x => x.PersonalNo == autData.UserID).FirstOrDefault();
            }
            else if (!string.IsNullOrEmpty(autData.USER) && !string.IsNullOrEmpty(autData.PWD))
            {
                throw new Exception("The username password authentication method is not implemented in this TerminalServerApp.");
            }

            if (person != null && person.Deleted == false && person.Hidden == false)
            {
                if (HaveToBeValidEmployee)
                {
                    var employee = Entities.tblEMPLOYEE.SingleOrDefault(x => x.refPerson == person.Id);
                    // Employment must have started by today and must not have ended before today;
                    // the termination day itself still counts. Example: a termination date of
                    // today passes, and one of yesterday fails with NOVALIDEMPLOYEE.
                    if (employee != null
                        && employee.RecordingBegin <= DateTime.Today
                        && (!employee.DateOfTermination.HasValue || employee.DateOfTermination.Value >= DateTime.Today))
                    {
                        if (employee.UseEmployeeLicense == true)
                        {
                            return person;
                        }
                        // The person's name goes in front of NOLICEXC, which is why callers match
                        // this message with Contains.
                        throw new Exception("Für den Benutzer " + person.Firstname + " " + person.Surname + " " + NOLICEXC);
                    }
                    throw new Exception(NOVALIDEMPLOYEE);
                }
                return person;
            }
            else
                throw new Exception(NOPERSON);
        }

        /// <summary>
        /// Polling call of a paired terminal. It records the update state.
        /// IsTerminalOnlineAnInizialized then refreshes the version, IP address and last-online
        /// time and builds the config. Due commands are handed out and deleted. Success mirrors
        /// that check and is false for an inactive device.
        /// </summary>
        [HttpPost()]
        public IsOnlineResponseObject IsOnline(RequestData autData)
        {
            // Runs before IsTerminalOnlineAnInizialized overwrites the stored version, so
            // UpdateUpdateState still compares the header version with the old one. It catches its
            // own errors, so this line never fails the poll.
            UpdateUpdateState(eScheduledUpdatesState.IdleOrCompleted, string.Empty);

            Exception ex = null;
            try
            {
                TerminalConfigData config = null;
                var commands = new List<tblDEVICE_COMMAND>();
                var t3commands = new List<DeviceCommando>();
                bool result;
                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {
                    tblDEVICE device;
                    result = IsTerminalOnlineAnInizialized(autData, Entities, out device, out config);
                    if (device != null)
                    {
                        var now = DateTime.Now;
                        var nowday = DateTime.Now.TimeOfDay;

                        // A command is due when its ExecuteTime has passed and its Validation,
                        // compared as a time of day, is still ahead.
                        commands = Entities.tblDEVICE_COMMAND.Where(com => com.refDevice == device.Id && com.ExecuteTime < now && com.Validation > nowday).ToList();
                        t3commands = new List<DeviceCommando>();
                        foreach (var tcommand in commands)
                        {
                            // Null arguments become a single zero byte so the Base64 parameter is
                            // never null; that parameter then reads AA==.
                            if (tcommand.Arguments == null)
                            {
                                tcommand.Arguments = new byte[1];
                            }
                            t3commands.Add(new DeviceCommando() { Command = (DeviceCommandos)tcommand.Command, Parameter = System.Convert.ToBase64String(tcommand.Arguments), Id = tcommand.Id });
                        }
                    }


                    // Each due command is deleted in the same request that hands it out. It is
                    // delivered once and is not queued again if the terminal never receives the
                    // response.
                    Entities.tblDEVICE_COMMAND.RemoveRange(commands);
                    Entities.SaveChangesWithoutNotify();
                    return new IsOnlineResponseObject()
                    {
                        config = config,
                        Success = result,
                        comandos = t3commands,
                        ErrorCode = -1,
                        Exception = null
                    };

                }
            }
            catch (Exception e)
            {
                TerminalServerApp.Log.Debug("isOnline failed: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                ex = e;
            }
            return new IsOnlineResponseObject()
            {
                Success = false,
                Exception = ex,
                ErrorCode = -1
            };
        }

        /// <summary>
        /// Plain reachability probe that touches neither authentication nor the database.
        /// </summary>
        [HttpGet()]
        public string IsReachable()
        {
            return "TerminalServer is reachable ";
        }

        /// <summary>
        /// Reports the server's Versioning.Version string.
        /// </summary>
        [HttpGet()]
        public string Version()
        {
            return Versioning.Version;
        }

        /// <summary>
        /// Authenticates a request. The terminal must be known by serial number, and its Token must
        /// equal the Base64 SHA-256 of TimeStamp followed by the device PIN. On success, device is
        /// the tblDEVICE behind the terminal row. On failure the method throws a user-facing
        /// message, or with throwException false returns false and a null device.
        /// </summary>
        private static bool CheckSignature(RequestData autData, Brabenia.TimeCard.EntityFramework.TIMECARDEntities Entities, out tblDEVICE device, bool throwException = false)
        {
            // SingleOrDefault throws if the serial number is stored more than once; that exception
            // also ends in the caller's catch.
            var dev = Entities.tblDEVICE_TSERVER.SingleOrDefault(x => x.SerialNumber == autData.DeviceId);

            if (dev == null)
            {
                if (throwException)
                {
                    throw new Exception("Das Terminal ist dem Server nicht bekannt.");
                }
                device = null;
                return false;
            }
            else
            {
                // Both sides are Base64 texts compared with ordinal string equality, so the
                // terminal must build the token the same way, with the same case.
                if (!Sha256(autData.TimeStamp + dev.PIN).Equals(autData.Token))
                {
                    if (throwException)
                    {
                        throw new Exception("Das Terminal ist nicht mit dem Server gekoppelt.");
                    }
                    device = null;
                    return false;
                }
                device = dev.tblDEVICE;
                return true;
            }

        }

        /// <summary>
        /// Hashes the UTF-8 bytes with SHA-256 and returns the 32-byte digest as a 44-character
        /// Base64 string.
        /// </summary>
        private static string Sha256(string randomString)
        {
            using (SHA256Managed crypt = new SHA256Managed())
            {
                StringBuilder hash = new StringBuilder();
                var crypto = crypt.ComputeHash(Encoding.UTF8.GetBytes(randomString));
                var result = System.Convert.ToBase64String(crypto);
                return result;
            }
        }

        /// <summary>
        /// Checks the signature and that the device is active, then fills config from the terminal
        /// row and display lines. Finally it records the firmware version, last-online time and
        /// client IP in one save. It returns false for an inactive device; signature failures throw
        /// because throwException is true.
        /// </summary>
        private bool IsTerminalOnlineAnInizialized(RequestData autData, Brabenia.TimeCard.DbMgr.ContextTIMECARD Entities, out tblDEVICE device, out TerminalConfigData config)
        {
            config = new TerminalConfigData();
            if (CheckSignature(autData, Entities, out device, true) == false)
                return false;

            if (device.Active == false)
                return false;

            tblDEVICE_TSERVER terminal = device.tblDEVICE_TSERVER.FirstOrDefault();
            config.IsLogLevelDetailed = terminal.IsLogLevelDetailed;

            // The restart time is cut to the first five characters of its text; for example, a
            // value printing as 06:30:00 becomes 06:30.
            config.restartTime = new string(terminal.Restart.ToString().Take(5).ToArray());

            var line1 = Entities.tblDEVICE_DISPLAYLINE.FirstOrDefault(x => x.refDevice == terminal.refDevice && x.LineNo == 1);
            if (line1 != null)
            {
                config.line1 = line1.TextLeft;
                config.line2 = line1.TextRight;
            }

            // Polling times of zero or less fall back to 3 seconds. The result is sent as
            // milliseconds text, so 5 becomes 5000 and 0 becomes 3000.
            int polling = device.PoolingTimeInSec;
            if (polling <= 0)
            {
                polling = 3;
            }
            config.pollingInterval = (polling * 1000).ToString();

            try
            {
                // The firmware version from the AppVersion header is stored cut to 10 characters.
                // If CheckHeader returned null, the access throws inside this try and only
                // produces a warning.
                string version = CheckHeader().TerminalFirmwareVersion;
                if(version != null)
                {
                    if(version.Length>10)
                    {
                        version = version.Substring(0, 10);
                    }
                    device.Version = version;
                }
            }
            catch (Exception)
            {
                TerminalServerApp.Log.Warn("Could not read firmware version of :" + terminal.SerialNumber);
            }

            // One save persists the version, last-online time and IP address together.
            device.LastOnlineTimeStamp = DateTime.Now;
            terminal.Ip = GetClientIp();
            Entities.SaveChangesWithoutNotify();

            return true;
        }

        /// <summary>
        /// Finds the caller's address from the hosting environment. It tries the IIS HttpContext
        /// entry first, then the WCF remote endpoint property, then HttpContext.Current, and
        /// otherwise returns null.
        /// </summary>
        private string GetClientIp()
        {
            if (Request.Properties.ContainsKey("MS_HttpContext"))
            {
                return ((HttpContextWrapper)Request.Properties["MS_HttpContext"]).Request.UserHostAddress;
            }
            else if (Request.Properties.ContainsKey(RemoteEndpointMessageProperty.Name))
            {
                RemoteEndpointMessageProperty prop = (RemoteEndpointMessageProperty)Request.Properties[RemoteEndpointMessageProperty.Name];
                return prop.Address;
            }
            else if (HttpContext.Current != null)
            {
                return HttpContext.Current.Request.UserHostAddress;
            }
            else
                return null;
        }

        /// <summary>
        /// Reads five required headers into a Terminal description. A missing header makes
        /// GetValues throw, and the method returns null. Callers that then read DeviceType or
        /// TerminalId from the result fail inside their own try. UserAgent Terminal3 maps to
        /// DeviceType.T3; other values go through Enum.Parse, and an unknown name is logged and
        /// gives null.
        /// </summary>
        private TcTerminalServer.Terminal CheckHeader()
        {
            try
            {
                var requestId = Request.Headers.GetValues("X-Request-Id").FirstOrDefault();
                var requestTime = Request.Headers.GetValues("X-Request-Time").FirstOrDefault();
                var appVersion = Request.Headers.GetValues("AppVersion").FirstOrDefault();
                var userAgent = Request.Headers.GetValues("UserAgent").FirstOrDefault();
                var terminalId = Request.Headers.GetValues("TerminalId").FirstOrDefault();
                var header = new TcTerminalServer.Terminal { TerminalId = terminalId, LastRequestId = requestId, LastConnection = DateTime.Now, TerminalFirmwareVersion = appVersion, TerminalVersion = "Terminal 3" };
                if (userAgent == "Terminal3")
                {
                    header.DeviceType = DeviceType.T3;
                    return header;
                }

                try
                {
                    // Enum.Parse matches member names exactly and also accepts numeric text; for
                    // example, TerminalApp maps to DeviceType.TerminalApp.
                    var type = (DeviceType)Enum.Parse(typeof(DeviceType), userAgent);
                    header.DeviceType = type;
                    return header;
                }
                catch (Exception e)
                {
                    TerminalServerApp.Log.Fatal("Error reading deviceheader: " + Newtonsoft.Json.JsonConvert.SerializeObject(e));
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Prefers the first comma-separated entry of the X-Forwarded-For server variable and
        /// otherwise falls back to REMOTE_ADDR. It needs HttpContext.Current to be set.
        /// </summary>
        private string GetIPAddress()
        {
            System.Web.HttpContext context = System.Web.HttpContext.Current;
            string ipAddress = context.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];

            if (!string.IsNullOrEmpty(ipAddress))
            {
                string[] addresses = ipAddress.Split(',');
                if (addresses.Length != 0)
                {
                    return addresses[0];
                }
            }

            return context.Request.ServerVariables["REMOTE_ADDR"];
        }

        /// <summary>
        /// First pairing step. It creates 16 random bytes, stores them Base64-encoded as
        /// Bondingmaterial on the terminal row and returns the same text as the challenge. An
        /// unknown serial number creates a new device row and terminal row. A terminal that is
        /// already initialized is refused with ErrorCode 200011. Repeating the call before
        /// initialization replaces the stored material, so only the latest challenge counts.
        /// </summary>
        [HttpPost()]
        public RequestChallengeResponse RequestChallenge(RequestData autData)
        {
            try
            {
                var header = CheckHeader();
                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {
                    var device = Entities.tblDEVICE_TSERVER.SingleOrDefault(x => x.SerialNumber == autData.DeviceId);
                    byte[] challengeBytes = new byte[16];
                    using (var rng = RandomNumberGenerator.Create())
                    {
                        rng.GetBytes(challengeBytes);
                    }
                    // A new device gets defaults: active, German language, TCP interface, 3-second
                    // polling and a 10-second interruption limit, with the firmware version from
                    // the header. When the headers are missing, header is null, and this branch
                    // throws into the catch.
                    if (device == null)
                    {
                        device = new tblDEVICE_TSERVER();
                        device.Ip = GetIPAddress();
                        device.Initialized = false;
                        device.Bondingmaterial = System.Convert.ToBase64String(challengeBytes);
                        device.SerialNumber = autData.DeviceId;
                        var tdevice = new tblDEVICE();
                        tdevice.Active = true;
                        tdevice.Deleted = false;
                        tdevice.Language = "de-DE";
                        tdevice.Version = header.TerminalFirmwareVersion;
                        tdevice.eInterface = (byte)DeviceInterface.Tcp;
                        tdevice.PoolingTimeInSec = 3;
                        tdevice.MaxInterruptionTimeInSec = 10;

                        // The header's device type picks the stored type and a default name. Any
                        // other type leaves eType and Name unset.
                        if (header.DeviceType == DeviceType.T3)
                        {
                            tdevice.eType = (byte)EntityFramework.DeviceType.Terminal3;
                            tdevice.Name = header.TerminalName == null ? "Terminal 3" : header.TerminalName;
                        }
                        else if (header.DeviceType == DeviceType.T3_LIGHT)
                        {
                            tdevice.eType = (byte)EntityFramework.DeviceType.T3Light;
                            tdevice.Name = header.TerminalName == null ? "Terminal 3 Mini" : header.TerminalName;
                        }
                        else if (header.DeviceType == DeviceType.T3Accessbox)
                        {
                            tdevice.eType = (byte)EntityFramework.DeviceType.T3Accessbox;
                            tdevice.Name = header.TerminalName == null ? "T3Accessbox" : header.TerminalName;
                        }
                        else if (header.DeviceType == DeviceType.TerminalApp)
                        {
                            tdevice.eType = (byte)EntityFramework.DeviceType.TerminalApp;
                            tdevice.Name = header.TerminalName == null ? "TerminalApp" : header.TerminalName;
                            // Terminal app devices start with an unlicensed licensing row, so
                            // CheckLicenseForTerminalApp rejects their bookings until that row is
                            // marked licensed.
                            tdevice.tblDEVICE_LICENSING.Add(new tblDEVICE_LICENSING { Licensed = false });
                        }
                        Entities.tblDEVICE.Add(tdevice);
                        // The device row is saved first so its Id can fill refDevice on the
                        // terminal row.
                        Entities.SaveChangesWithoutNotify();
                        device.refDevice = tdevice.Id;
                        device.Bondingmaterial = System.Convert.ToBase64String(challengeBytes);

                        Entities.tblDEVICE_TSERVER.Add(device);
                        Entities.SaveChangesWithoutNotify();
                    }
                    else
                    {
                        // Once InitializingRequest has succeeded, a new challenge is refused and
                        // the stored material stays as it is.
                        if (device.Initialized)
                        {
                            return new RequestChallengeResponse()
                            {
                                Challenge = null,
                                Success = false,
                                ErrorCode = 200011,
                                Exception = new Exception("INITIALIZED")
                            };
                        }
                        device.Bondingmaterial = System.Convert.ToBase64String(challengeBytes);
                        Entities.SaveChangesWithoutNotify();
                    }
                    return new RequestChallengeResponse()
                    {
                        Challenge = System.Convert.ToBase64String(challengeBytes),
                        Success = true,
                        ErrorCode = -1
                    };
                }
            }
            catch (Exception e)
            {
                TerminalServerApp.Log.Fatal("Error landing challenger: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                return new RequestChallengeResponse()
                {
                    Challenge = null,
                    Success = false,
                    ErrorCode = -1,
                    Exception = e
                };
            }

        }

        /// <summary>
        /// Second pairing step. The server passes its stored Bondingmaterial and the UTF-8 bytes of
        /// the device PIN to AES.BCEncrypt and compares the result with the terminal's
        /// ChallengeBytes. On a match it creates a 16-character admin password, stores it, marks
        /// the terminal initialized and returns the password with the device name. A mismatch
        /// returns 200073, and a missing PIN returns 200072.
        /// </summary>
        [HttpPost()]
        public Brabenia.TimeCard.TerminalServer.Responses.InitializingResponse InitializingRequest(Brabenia.TimeCard.TerminalServer.Reqests.InitializingRequest autData)
        {
            Brabenia.TimeCard.TerminalServer.Responses.InitializingResponse res = new Brabenia.TimeCard.TerminalServer.Responses.InitializingResponse();

            try
            {

                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {
                    var device = Entities.tblDEVICE_TSERVER.Single(x => x.SerialNumber == autData.DeviceId);
                    if (device != null)
                    {
                        string pin = string.Empty;
                        // Without stored Bondingmaterial, meaning no earlier RequestChallenge, the
                        // code falls through to the Unknown Error response.
                        if (device.Bondingmaterial != null)
                        {
                            if (device.PIN == null)
                            {
                                res.Success = false;
                                res.ErrorCode = 200072;
                                res.Exception = new Exception("PIN is not set at the Server");
                                return res;
                            }
                            pin = device.PIN;
                            var bcmaterial = System.Convert.FromBase64String(device.Bondingmaterial);
                            var encryptedBytes = AES.BCEncrypt(bcmaterial, Encoding.UTF8.GetBytes(pin));

                            var terminal_challenge_bytes = System.Convert.FromBase64String(autData.ChallengeBytes);


                            // SequenceEqual compares the lengths and every byte.
                            if (encryptedBytes.SequenceEqual(terminal_challenge_bytes))
                            {
                                string passwordconfig = RandomString(16);
                                res.ConfigData = new TerminalConfigData() { adminPassword = passwordconfig, domainName = device.tblDEVICE.Name };
                                device.Password = passwordconfig;
                                // Once Initialized is set, later RequestChallenge calls for this
                                // serial number answer INITIALIZED.
                                device.Initialized = true;
                                Entities.SaveChangesWithoutNotify();
                                return res;
                            }
                            else
                            {
                                return new Brabenia.TimeCard.TerminalServer.Responses.InitializingResponse { Success = false, Exception = new Exception("Wrong pin"), ErrorCode = 200073 };
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                TerminalServerApp.Log.Fatal("Error initialzing: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                return new Brabenia.TimeCard.TerminalServer.Responses.InitializingResponse { Success = false, Exception = e, ErrorCode = -1 };
            }

            return new Brabenia.TimeCard.TerminalServer.Responses.InitializingResponse { Success = false, Exception = new Exception("Unknown Error: "), ErrorCode = -1 };


        }
        /// <summary>
        /// Records a terminal's update progress through the context's UpdateUpdateState, keyed by
        /// the caller's IP address and the device. IdleOrCompleted is recorded only when the header
        /// firmware version and the stored version both parse as System.Version and the stored one
        /// is older. Other states are recorded whenever the device is found, with their error
        /// message. Errors, including a missing header, are logged and swallowed.
        /// </summary>
        private void UpdateUpdateState(eScheduledUpdatesState state, string errorMessage)
        {
            try
            {
                var terminalheader = CheckHeader();
                using (var Entities = TerminalServerApp.Entities)
                {
                    var device = Entities.tblDEVICE_TSERVER.FirstOrDefault(x => x.SerialNumber == terminalheader.TerminalId);

                    if (device != null)
                    {
                        if (state == eScheduledUpdatesState.IdleOrCompleted)
                        {
                            try
                            {
                                System.Version newVersion = new System.Version();
                                System.Version dbVersion = new System.Version();
                                // Example: a header version of 1.4.0 against a stored 1.3.9
                                // records completion, while equal versions or a version that does
                                // not parse record nothing.
                                if (System.Version.TryParse(terminalheader.TerminalFirmwareVersion, out newVersion) && System.Version.TryParse(device.tblDEVICE.Version, out dbVersion) && dbVersion < newVersion)
                                {
                                    Entities.UpdateUpdateState(GetIPAddress(), device.refDevice, state, string.Empty);
                                }
                            }
                            catch (Exception e)
                            {
                                TerminalServerApp.Log.Debug("Error updating state to success: " + Newtonsoft.Json.JsonConvert.SerializeObject(e));
                            }
                        }
                        else
                        {
                            Entities.UpdateUpdateState(GetIPAddress(), device.refDevice, state, errorMessage);
                        }
                    }
                }
            }
            catch (UpdateAbortedException updateAbortedEx)
            {
                TerminalServerApp.Log.Debug("UpdateAbortedException: " + Newtonsoft.Json.JsonConvert.SerializeObject(updateAbortedEx));
            }
            catch (Exception ex)
            {
                TerminalServerApp.Log.Fatal("Exception updating updatestate: " + Newtonsoft.Json.JsonConvert.SerializeObject(ex));
            }
        }

        /// <summary>
        /// Casts the incoming integer to eScheduledUpdatesState and records it. UpdateUpdateState
        /// handles its own failures, so Success is true whenever the request object can be read.
        /// </summary>
        [HttpPost()]
        public Response SetUpdateState(UpdateStateRequest request)
        {
            eScheduledUpdatesState state;

            try
            {
                state = (eScheduledUpdatesState)request.updateState;
                UpdateUpdateState(state, request.errorMessage);
                return new Response() { Success = true };
            }
            catch (Exception e)
            {
                TerminalServerApp.Log.Fatal("Error converting eScheduledUpdateState: " + Newtonsoft.Json.JsonConvert.SerializeObject(e));
            }

            return new Response() { Success = false };
        }

        /// <summary>
        /// Saves the raw request body as currentLogs.zip below the configured log root, in
        /// TerminalLogs, then the terminal id, then a folder named by the current time to the
        /// second. Without headers a fixed default id is used as the folder name.
        /// </summary>
        [HttpPost()]
        public async Task<Response> SendLogFiles()
        {
            try
            {
                var date = DateTime.Now;
                var terminalheader = CheckHeader();
                var terminalid = "000000000000000";
                if (terminalheader != null)
                {
                    terminalid = terminalheader.TerminalId;
                }
                var logRoot = Path.GetFullPath(Path.Combine(TerminalServerApp.Config.Get(Brabenia.TimeCard.Core.Settings.System_TerminalLogs), "TerminalLogs"));
                // Path.GetFullPath resolves relative segments. The prefix test below rejects any
                // terminal id that would resolve outside the TerminalLogs root, such as one made
                // of two dots.
                var path = Path.GetFullPath(Path.Combine(logRoot, terminalid, date.ToString("yyyyMMddHHmmss")));
                // A separator is appended so that a sibling folder whose name merely starts with
                // TerminalLogs does not pass the check.
                var logRootPrefix = logRoot.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!path.StartsWith(logRootPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    throw new ArgumentException("Invalid terminal id: " + terminalid);
                }
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // The body is read whole into memory and written in one call. A second upload from
                // the same terminal within the same second lands in the same folder and replaces
                // the file.
                var bytearraycontent = await Request.Content.ReadAsByteArrayAsync();
                File.WriteAllBytes(Path.Combine(path, "currentLogs.zip"), bytearraycontent);

                return new Response() { Success = true };

            }
            catch (Exception e)
            {
                TerminalServerApp.App.log.Fatal("Error saving logs: " + Newtonsoft.Json.JsonConvert.SerializeObject(e));
                return new Response() { Success = false, Exception = e };
            }
        }

        /// <summary>
        /// Records the Downloading state, then serves Terminal/appx.zip from the configured
        /// client-update folder as a binary attachment. The whole file is read into memory. When
        /// the file does not exist, the action returns null.
        /// </summary>
        [HttpGet()]
        public IHttpActionResult DownloadUpdate()
        {
            UpdateUpdateState(eScheduledUpdatesState.Downloading, string.Empty);
            var zipFilePath = Path.Combine(TerminalServerApp.Config.Get(Brabenia.TimeCard.Core.Settings.System_ClientUpdates), "Terminal", "appx.zip");
            if (File.Exists(zipFilePath))
            {
                HttpResponseMessage result = null;
                result = new HttpResponseMessage(HttpStatusCode.OK);
                result.Content = new ByteArrayContent(File.ReadAllBytes(zipFilePath));
                result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                {
                    FileName = "appx.zip"
                };
                result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

                return ResponseMessage(result);
            }
            return null;
        }

        /// <summary>
        /// Builds a random string from 36 upper-case letters and digits, one random byte per
        /// character mapped with modulo 36. Example: byte 40 gives index 4, which is the letter E.
        /// </summary>
        private static string RandomString(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            var randomBytes = new byte[length];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(randomBytes);
            }
            return new string(randomBytes.Select(b => chars[b % chars.Length]).ToArray());
        }

        /// <summary>
        /// Decodes a Base64 image, rotates it and writes it below the data directory: to
        /// Terminal\BookingImage for bookings, otherwise to PersonnelPictures. The id is the file
        /// name. It returns the written path. Failures are rethrown for personnel pictures and
        /// return null for booking images.
        /// </summary>
        private string UselessimageConversion(string FileStream, bool booking, int id)
        {
            string filepath = TerminalServerApp.Config.Get(Brabenia.TimeCard.Core.Settings.System_DataDirectory);
            try
            {
                var data = System.Convert.FromBase64String(FileStream);
                var stream = new MemoryStream(data);
                var img = Image.FromStream(stream);

                // Rotate270FlipNone turns the picture 270 degrees clockwise without flipping it.
                img.RotateFlip(RotateFlipType.Rotate270FlipNone);

                MemoryStream ms = new MemoryStream();
                img.Save(ms, ImageFormat.Jpeg);
                byte[] img_byte_array = ms.ToArray();

                ImageCodecInfo jpegImageCodec = GetEncoder(ImageFormat.Jpeg);
                int imageSize = img_byte_array.Count();
                long quality = 90;
                while (imageSize > 1400000000)
                {
                    System.Drawing.Imaging.Encoder enc = System.Drawing.Imaging.Encoder.Quality;
                    EncoderParameters encParams = new EncoderParameters(1);
                    EncoderParameter encParam = new EncoderParameter(enc, quality);
                    encParams.Param[0] = encParam;
                    using (MemoryStream flexibleStream = new MemoryStream())
                    {
                        img.Save(flexibleStream, jpegImageCodec, encParams);
                        img_byte_array = flexibleStream.ToArray();
                        quality -= 10;
                    }
                }

                if (booking == true)
                {
                    filepath += "\\Terminal\\BookingImage\\";
                }
                else
                {
                    filepath += "\\PersonnelPictures\\";
                }

                if (!File.Exists(filepath))
                    Directory.CreateDirectory(filepath);

                // The file name is just the id, without an extension, so a later picture for the
                // same id targets the same path.
                filepath += id.ToString();

                if (!File.Exists(filepath))
                    File.Delete(filepath);

                img.Save(filepath);
                stream.Close();
            }
            catch (Exception e)
            {
                if (booking == false)
                    throw;
                // A booking is kept without its picture.
                TerminalServerApp.Log.Error("Booking image {0} not saved: {1}", id, e.Message);
                return null;
            }
            return filepath;
        }

        /// <summary>
        /// Applies only to the terminal app device type: its licensing row with the lowest Id must
        /// exist and be licensed, otherwise NODEVICELICEXC is thrown. Other device types pass
        /// without a check. The header must not be null, since its DeviceType is read first.
        /// </summary>
        private void CheckLicenseForTerminalApp(Brabenia.TimeCard.TcTerminalServer.Terminal header, tblDEVICE_TSERVER t3device)
        {
            if (header.DeviceType == DeviceType.TerminalApp)
            {
                var license = t3device.tblDEVICE.tblDEVICE_LICENSING.OrderBy(l => l.Id).FirstOrDefault();

                if (license == null || license.Licensed == false)
                {
                    throw new Exception(NODEVICELICEXC);
                }
            }
        }

        /// <summary>
        /// Searches the installed decoder list for the entry whose FormatID equals the format's
        /// Guid, and returns null when none matches.
        /// </summary>
        private ImageCodecInfo GetEncoder(ImageFormat format)
        {
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }

        /// <summary>
        /// Appends the person's balance figures for today to data, creating the list when it is
        /// null. When the hide-balance setting is true, the list comes back unchanged. Each
        /// calculation becomes a name, value and unit entry stamped with the current time. Days get
        /// one decimal and the unit Tage; everything else becomes hours and minutes with the unit
        /// Stunden. An entry that fails to format is logged and skipped.
        /// </summary>
        static List<BalanceNameUnitValue> GetBalance(TIMECARDEntities Entities, tblPERSON person, List<BalanceNameUnitValue> data)
        {
            if (Entities == null) throw new ArgumentNullException("Entities");
            if (person == null) throw new ArgumentNullException("person");
            if (data == null) data = new List<BalanceNameUnitValue>();
            bool interesting = false;

            // The setting key comes from the first viewSettingsKeyname row. A missing setting or a
            // null value counts as false, so the balance is shown.
            var setting = Entities.tblSETTINGS.FirstOrDefault(s => s.Key == Entities.viewSettingsKeyname.FirstOrDefault().HideBalanceOnDevice);
            if (setting?.BooleanValue != null)
                interesting = setting.BooleanValue.Value;

            if (interesting == true)
            {
                return data;
            }

            var balance = DbHelper.GetDailyBalanceView(Entities, person.Id, DateTime.Today);
            if (balance.Calculations != null)
            {
                foreach (var b_elem in balance.Calculations)
                {
                    try
                    {
                        string valueTime = string.Empty;
                        string valueUnit = string.Empty;
                        // Days are printed with one decimal in the server's current culture, so
                        // 2.5 appears as 2.5 or 2,5.
                        if (b_elem.OutputFormat == (int)Brabenia.TimeCard.Core.Contracts.Models.OutputFormat.Days)
                        {
                            valueTime = b_elem.CalcValue.ToString("0.0");
                            valueUnit = "Tage";
                        }
                        else //Stunden im Format hh:mm
                        {
                            // CalcValue is divided by 60 twice: the value named hours is CalcValue
                            // divided by 60, its whole sixtieths give the hour field and the
                            // remainder gives the minutes. Example: 27000 gives 450 and so 07:30.
                            // -27000 gives -07:30, because the hour field already carries the sign
                            // and the minutes are made positive.
                            var hours = b_elem.CalcValue / 60d;
                            var Stunden = (int)(hours / 60);
                            var Minuten = (int)(hours % 60);
                            if (Minuten < 0)
                            {
                                Minuten *= -1;
                            }
                            valueTime = $"{Stunden.ToString("00")}:{Minuten.ToString("00")}";

                            // When the hour part is zero the sign is lost, so it is added back
                            // here. Example: -1800 gives 0 hours and -30 minutes, which is
                            // formatted as 00:30 and then becomes -00:30.
                            if (!valueTime.StartsWith("-") && b_elem.CalcValue < 0)
                            {
                                valueTime = "-" + valueTime;
                            }
                            valueUnit = "Stunden";
                        }
                        data.Add(new BalanceNameUnitValue() { Name = b_elem.Name, Value = valueTime, Unit = valueUnit, TimeStamp = DateTime.Now });
                    }
                    catch (Exception e)
                    {
                        TerminalServerApp.Log.Debug("Error generating BalanceNameUnit: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                    }
                }
            }
            return data;
        }


        /// <summary>
        /// Returns the server's HTTPS certificate and a PIN-bound value derived from it, for a
        /// terminal whose PIN is set. Single throws for an unknown serial number, which is reported
        /// as Success false.
        /// </summary>
        [HttpPost()]
        public GetCertificateResponse GetCertificate(RequestData autData)
        {
            try
            {
                var now = DateTime.Now;
                var header = CheckHeader();
                var terminalid = "000000000000000";
                if (header != null)
                {
                    terminalid = header.TerminalId;
                }
                using (ContextTIMECARD Entities = TerminalServerApp.Entities)
                {
                    var device = Entities.tblDEVICE_TSERVER.Single(x => x.SerialNumber == autData.DeviceId);
                    // A blank or missing PIN fails the call. If GetCertAndSignature fails
                    // internally, it returns two empty strings, and this still reports Success
                    // true.
                    if (device != null && !string.IsNullOrWhiteSpace(device.PIN))
                    {
                        var signature = GetCertAndSignature(device.PIN);

                        return new GetCertificateResponse() { Success = true, certSignature = signature.Item1, base64Cert = signature.Item2 };
                    }
                    throw new Exception("Terminal not found or initialized");
                }
            }
            catch (Exception ex)
            {
                TerminalServerApp.App.log.Fatal("Error getting certificate: " + Newtonsoft.Json.JsonConvert.SerializeObject(ex));
                return new GetCertificateResponse() { Success = false, Exception = ex };
            }
        }

        /// <summary>
        /// Finds the HTTPS binding certificate of the IIS site TerminalServer and returns a pair of
        /// Base64 strings. The first is the result of AES.BCEncrypt over the certificate's hash
        /// with the UTF-8 PIN bytes; the second is the raw certificate. With several HTTPS
        /// bindings, the last one wins. Any failure is logged and gives two empty strings.
        /// </summary>
        public static Tuple<string, string> GetCertAndSignature(string pin)
        {
            try
            {

                byte[] hash = Array.Empty<byte>();
                string storeName = string.Empty;
                X509Certificate signer = null;


                // Load the certificate.
                using (ServerManager mgr = new ServerManager())
                {
                    Site site = mgr.Sites["TerminalServer"];
                    List<Microsoft.Web.Administration.Binding> bindings = site.Bindings.ToList();
                    foreach (var bind in bindings)
                    {
                        if (bind.Protocol == "https")
                        {
                            hash = bind.CertificateHash;
                            storeName = bind.CertificateStoreName;
                        }

                    }
                }
                using (X509Store certStore = new X509Store(storeName, StoreLocation.LocalMachine))
                {
                    certStore.Open(OpenFlags.ReadOnly);
                    // The binding's hash bytes become the lower-case hex thumbprint used for the
                    // store search; for example, bytes AB and 01 give ab01.
                    var fingerprint = BitConverter.ToString(hash).Replace("-", "").ToLower();
                    var certCollection = certStore.Certificates.Find(X509FindType.FindByThumbprint, fingerprint, false);
                    // The first match is used. When there is no match, indexing throws and the
                    // catch returns empty strings.
                    signer = certCollection[0];
                    if (certCollection.Count > 1)
                    {
                        TerminalServerApp.Log.Fatal("Multiple certs found: thumbprint:{0} storename:{1}  ", fingerprint, storeName);
                    }
                }
                // certhash holds the full certificate bytes and thumb the certificate hash; only
                // the hash is combined with the PIN.
                var certhash = signer.GetRawCertData();
                var thumb = signer.GetCertHash();

                var encryptedBytes = AES.BCEncrypt(thumb, Encoding.UTF8.GetBytes(pin));

                return new Tuple<string, string>(System.Convert.ToBase64String(encryptedBytes), System.Convert.ToBase64String(certhash));
            }
            catch (Exception e)
            {
                TerminalServerApp.Log.Fatal("Error getting cert:{0}", Newtonsoft.Json.JsonConvert.SerializeObject(e));
                return new Tuple<string, string>(string.Empty, string.Empty);
            }
        }
    }
}
