/*
 * Serves time-recording and access-control terminals through the IAccDeviceApplication and
 * IDeviceApplication interfaces, turning their calls into database reads and writes. Almost every
 * method opens its own context from Agent.App, works and disposes it, so calls share no database
 * state. The exception is acData: GetAccKeysToSave fills it for one device and GetWeekAccess reads
 * it, so that order is needed. Card events come in through AddMessage, AddAccessControlMessage and
 * AddBooking, which save the booking first and only then raise alarms or balance updates. Outgoing
 * data covers commands, door settings, week access windows, persons, absences, projects and
 * signatures.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NLog;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.WebServer.Data.Models;
using Brabenia.TimeCard.WebServer.Models;
using SeltaVia;
using Device = SeltaVia.Device;
using TcCore.terminal;
using TcCore.Utilities;

namespace Brabenia.TimeCard.Agent.rmi
{
    /// <summary>
	/// Die Access-Control Entityies
	/// </summary>
	public class DeviceDataSource : IAccDeviceApplication, IDeviceApplication
	{
        /// <summary>
        /// Gets the application.
        /// </summary>
        /// <value>
        /// Das Applications-Objekt.
        /// </value>
        protected Agent App => Agent.App;

        /// <summary>
        /// Gets the log.
        /// </summary>
        /// <value>
        /// Der (NLog)-Logger.
        /// </value>
        private Logger Log { get; set; } = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Instance list that GetTimeListsToSave hands out as an array copy; nothing in this class
		/// adds entries, so it stays empty unless changed elsewhere.
		/// </summary>
		private List<AccessTimeList> timeList = new List<AccessTimeList>();

		/// <summary>
		/// Per-instance cache of access rows for one device, filled by GetAccKeysToSave and
		/// filtered by GetWeekAccess. It holds only the last device loaded, so interleaving two
		/// devices on one instance mixes their data.
		/// </summary>
		private List<fctGetAccessDataForTerminals_Result> acData;

        /// <summary>
        /// Erstellt die Datenquelle, optional mit eigenem Logger
        /// </summary>
        /// <param name="loggername">Logger-Name</param>
		public DeviceDataSource(string loggername)
		{
		    // A null name keeps the class logger from the field initializer; any other name, even
		    // an empty one, switches to the named logger.
		    if (loggername != null)
		    {
		        Log = LogManager.GetLogger(loggername);
		    }
		}

        /// <summary>
		/// Gets the Name of the Application
		/// </summary>
		/// <value>
		/// Der AppName.
		/// </value>
		public string Name => Agent.App.Name;

        /// <summary>
		/// Gets the Version of the Application
		/// </summary>
		/// <value>
		/// Die Version.
		/// </value>
		public Version Version => new Version(25, 03, 06);

        /// <summary>
        /// Gets the Path for Terminal Binaries
        /// </summary>
        /// <returns>
        /// Der Pfadname
        /// </returns>
        public string GetProgramDataPath() => Agent.App.Config.Get(Core.Settings.WorkingDataPath);

        /// <summary>
        /// Gets a list of Commands for the giving Terminal
        /// </summary>
        /// <param name="deviceId">Terminal-Id</param>
        /// <returns>
        /// Liste der Commands oder NULL
        /// </returns>
        List<tblDEVICE_COMMAND> IDeviceApplication.GetCommand(int deviceId)
        {
            // Uses the general context from CreateCtx, not the device context that the other
            // command methods use.
            using (var ctx = Agent.App.CreateCtx())
            {
                // ToList runs the query before the context is disposed, so the caller gets every
                // command for the device, or an empty list, never null.
                var list = ctx.tblDEVICE_COMMAND.Where(dvCmd => dvCmd.refDevice == deviceId).ToList();
                return list;
            }
        }

        /// <summary>
        /// Marks the Terminal-Command as read.
        /// This is called by the Terminal
        /// </summary>
        /// <param name="deviceCommandId">device command identifier</param>
        public void MarkAsRead(int deviceCommandId)
        {
            // Unknown ids are ignored, and nothing is saved for them.
            using (var iCtx = App.CreateDeviceCtx())
            {
                var iDbo = iCtx.tblDEVICE_COMMAND.FirstOrDefault(t => t.Id == deviceCommandId);
                if (iDbo != null)
                {
                    // The command is kept, not deleted. It is marked by writing the fixed value
                    // 4711 into Param_2 and saving at once.
                    iDbo.Param_2 = 4711;
                    iCtx.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Adds eine Systemnachricht
        /// </summary>
        /// <param name="address">Adresse des Terminal/SUB-Terminal</param>
        /// <param name="subject">Betreff</param>
        /// <param name="text">Nachricht</param>
        public void AddApplicationMessage(string address, string subject, string text)
        {
            using (var mCtx = App.CreateDeviceCtx())
            {
                // The #DEVICE# placeholder is replaced only when an address is given; with a null
                // or empty address, subject and text keep the placeholder as sent.
                if (!string.IsNullOrEmpty(address))
                {
                    // The placeholder becomes the sub-device name when the address matches a
                    // tblSUBDEVICE row, otherwise the raw address. A null subject or text with a
                    // non-empty address throws on Replace.
                    var iDbo = mCtx.tblSUBDEVICE.FirstOrDefault(t => t.Address == address);
                    if (iDbo != null)
                    {
                        subject = subject.Replace("#DEVICE#", iDbo.Name);
                        text = text.Replace("#DEVICE#", iDbo.Name);
                    }
                    else
                    {
                        subject = subject.Replace("#DEVICE#", address);
                        text = text.Replace("#DEVICE#", address);
                    }
                }
                // The message goes out through uspSendACAlaram stamped with the server's local
                // time, whether or not a sub-device was found.
                mCtx.uspSendACAlaram(subject,text, null, DateTime.Now);
            }
        }

        /// <summary>
        /// Does nothing; commands are removed through DeleteCommand instead.
        /// </summary>
        void IDeviceApplication.RemoveCommand(int deviceCommandId)
        {
        }

        /// <summary>
        /// Speichert eine Terminal-Nachricht als Zutrittsbuchung und erzeugt ggf. Alarme
        /// </summary>
        /// <param name="deviceid">Terminal-Id</param>
        /// <param name="cardNo">Kartennummer</param>
        /// <param name="time">Zeitpunkt</param>
        /// <param name="reason">Grund</param>
        public void AddMessage(int deviceid, uint cardNo, DateTime time, int reason)
        {
            Log.Info("<---------------------------------->");
            Log.Info("Nachricht: {0}, {1}, {2}", cardNo, time.ToString("dd.MM.yyyy HH:mm:ss"), reason);
            Log.Info("<---------------------------------->");
            using (var ctx = App.CreateDeviceCtx())
            {
                // Only the first access entry bound to the terminal is used. A terminal with no
                // tblAC_ACCESS row stores nothing and raises no alarm.
                var access = ctx.tblAC_ACCESS.FirstOrDefault(ac => ac.refDevice == deviceid);
                if (access != null)
                {
                    var card = cardNo.ToString();
                    // -1 stays as refPerson when the card number matches no access key, so unknown
                    // cards are still booked.
                    int personId = -1;
                    var accessKey = ctx.tblACCESS_KEY.FirstOrDefault(ak => ak.AccessKey.Equals(card));
                    if (accessKey != null)
                    {
                        personId = accessKey.refPerson;
                    }
                    // The byte cast keeps only the low eight bits of reason, so values above 255
                    // wrap instead of failing.
                    var booking = new tblAC_BOOKING
                    {
                        eReason = (byte)reason,
                        refPerson = personId,
                        AccessKey = cardNo.ToString(),
                        BookingTime = time,
                        refAcAccess = access.Id
                    };
                    ctx.tblAC_BOOKING.Add(booking);
                    // The booking is saved before the alarms run, so a failing alarm procedure
                    // cannot roll back or lose it.
                    ctx.SaveChangesWithoutNotify();
                    try
                    {
                        // Only reasons 25, 20 and 26 raise an alarm, as alarm types 8, 9 and 6.
                        // Every other reason, such as the 39 that DeleteCommand sends, is stored
                        // as a booking only.
                        switch (reason)
                        {
                            case 25:
                                ctx.uspGenerateACAlaram(access.Id, 0, string.Empty, time, 8, 0);
                                break;
                            case 20:
                                ctx.uspGenerateACAlaram(access.Id, 0, string.Empty, time, 9, 0);
                                break;
                            case 26:
                                ctx.uspGenerateACAlaram(access.Id, 0, "", time, 6, 0);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Alarm errors are logged and swallowed, so the terminal call still
                        // completes normally.
                        Log.Fatal("Error generating alarms am: ", ex);
                    }
                }
            }
        }

        public void AddMessage(Device device, uint cardNo, DateTime time, int reason)
        {
            // Forwards to the id-based overload with the terminal's database id; a device without
            // a Dbo throws here.
            AddMessage(device.Dbo.Id, cardNo, time, reason);
        }

        /// <summary>
        /// System bookings are only written to the debug log; nothing reaches the database.
        /// </summary>
        public void AddSystemMessage(Device device, uint cardNo, DateTime time, int prjNo, int reason, int value)
        {
            Log.Debug("<---------------------------------->");
            Log.Debug("Systembuchung: {0}, {1}, {2}, {3}, {4}", cardNo, time.ToString("dd.MM.yyyy HH:mm:ss"), prjNo, reason, value);
            Log.Debug("<---------------------------------->");
        }

        /// <summary>
        /// Speichert eine Zutrittskontroll-Meldung und erzeugt ggf. Alarme
        /// </summary>
        public void AddAccessControlMessage(Device device, uint cardNo, DateTime time, int reason, int value)
        {
            Log.Info("<---------------------------------->");
            Log.Info("ZuKo Meldung: {0}, {1}, {2}", cardNo, time.ToString("dd.MM.yyyy HH:mm:ss"), reason);
            Log.Info("<---------------------------------->");
            using (var ctx = App.CreateDeviceCtx())
            {
                // As in AddMessage, the first access entry of the terminal is used, and a terminal
                // without one stores nothing.
                var access = ctx.tblAC_ACCESS.FirstOrDefault(ac => ac.refDevice == device.Dbo.Id);
                if (access != null)
                {
                    // The terminal reason is shifted down by 48 to get the booking reason, e.g.
                    // reason 50 gives 2 and reason 51 gives 3.
                    int bookingReason = reason - 48;
                    var card = cardNo.ToString();
                    int personId = -1;
                    var accessKey = ctx.tblACCESS_KEY.FirstOrDefault(ak => ak.AccessKey.Equals(card));
                    if (accessKey != null)
                    {
                        personId = accessKey.refPerson;
                    }
                    // Reason 3 from a card that belongs to a known person is rewritten to 1 before
                    // saving. Only unknown cards keep 3 and so reach the type-1 alarm below.
                    if (bookingReason == 3 && personId > 0)
                    {
                        bookingReason = 1;
                    }
                    var booking = new tblAC_BOOKING
                    {
                        eReason = (byte)bookingReason,
                        refPerson = personId,
                        AccessKey = card,
                        BookingTime = time,
                        refAcAccess = access.Id
                    };
                    ctx.tblAC_BOOKING.Add(booking);
                    ctx.SaveChangesWithoutNotify();
                    try
                    {
                        // Booking reason 2 raises alarm type 4 and a remaining 3 raises alarm type
                        // 1; in both the card number is passed to the alarm.
                        if (bookingReason == 2)
                        {
                            ctx.uspGenerateACAlaram(access.Id, 0, card, time, 4, 0);
                        }
                        if (bookingReason == 3)
                        {
                            ctx.uspGenerateACAlaram(access.Id, 0, card, time, 1, 0);
                        }
                        // The multiple-booking check runs for every stored access-control booking,
                        // whatever its reason, after the alarm calls.
                        ctx.uspCheckACBookingForMultipleNotAllowed(access.Id, card, time);
                    }
                    catch (Exception ex)
                    {
                        Log.Fatal("Error generating alarms aacm: ", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Speichert eine Zeit-, Abwesenheits- oder Projektbuchung eines Terminals
        /// </summary>
        public void AddBooking(Device device, uint cardNo, DateTime time, int prjNo, int absence, int workOperation, bool comming)
        {
            // The outer try turns any failure, including context creation, into a fatal log entry
            // with all booking data, so the terminal never sees an exception.
            try
            {
                Log.Info("<---------------------------------->");
                Log.Info("Buchung {0}: {1}, {2}, {3}, {4}, {5}", comming ? "KO" : "GE", cardNo, time.ToString("dd.MM.yyyy HH:mm:ss"), prjNo, absence, workOperation);
                Log.Info("<---------------------------------->");
                using (var ctx = App.CreateDeviceCtx())
                {
                    try
                    {
                        // Bookings dated before the close date in this setting are dropped without
                        // a trace. Example: close date 31st and booking on the 30th returns here.
                        var closeKey = "timecard.trec.close.date";
                        var closeSetting = ctx.tblSETTINGS.FirstOrDefault(x => x.Key == closeKey);
                        if (closeSetting != null && closeSetting.DateValue > time)
                        {
                            return;
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // Each lookup below ends the method silently when it fails: unknown card,
                    // missing person, deleted person, or a person without an employee row.
                    var no = cardNo.ToString();
                    var access = ctx.tblACCESS_KEY.FirstOrDefault(x => x.AccessKey.Equals(no));
                    if (access == null)
                    {
                        return;
                    }
                    var person = ctx.tblPERSON.FirstOrDefault(x => x.Id == access.refPerson);
                    if (person == null)
                    {
                        return;
                    }
                    if (person.Deleted)
                    {
                        return;
                    }
                    // Only the first employee row of the person decides between shadow and regular
                    // booking.
                    var employee = person.tblEMPLOYEE.FirstOrDefault();
                    if (employee == null)
                    {
                        return;
                    }

                    // Stays empty when the terminal name cannot be read; the exception is logged
                    // as JSON and the booking continues.
                    var terminalName = "";
                    try
                    {
                        terminalName = device.Dbo.Name;
                    }
                    catch (Exception ex)
                    {
                        Log.Fatal(JsonConvert.SerializeObject(ex));
                    }

                    if (!employee.UseEmployeeLicense)
                    {
                        // Employees without UseEmployeeLicense get a shadow booking.
                        // Convert.ToInt32 throws OverflowException for card numbers above
                        // int.MaxValue, and the outer catch logs it.
                        InsertIntoShadowBooking(ctx, terminalName, comming, Convert.ToInt32(cardNo), time, prjNo, absence, workOperation);
                    }
                    else
                    {
                        // eType starts as 1 for coming and 2 for going and is overridden below for
                        // absence and project bookings.
                        var booking = new tblBOOKING
                        {
                            eSubSystem = 7,
                            eType = comming ? 1 : 2,
                            BookingTime = time,
                            tblPERSON = person
                        };
                        // Absence takes precedence: with absence above zero, prjNo and
                        // workOperation are ignored. eType becomes 7 even when the absence id does
                        // not exist, in which case no absence detail row is attached.
                        if (absence > 0)
                        {
                            booking.eType = 7;
                            var absenceDbo = ctx.tblABSENCE.Find(absence);
                            if (absenceDbo != null)
                            {
                                var absenceBooking = new tblABSENCE_BOOKING
                                {
                                    tblABSENCE = absenceDbo,
                                    IsWorkingTime = absenceDbo.IsWorkingTime,
                                    eDurationState = 1,
                                    Duration = 0
                                };
                                booking.tblABSENCE_BOOKING.Add(absenceBooking);
                                Log.Info("Abwesenheitsbuchung: {0}", absenceDbo.Name);
                            }
                        }
                        else if (prjNo > 0)
                        {
                            // A project booking gets eType 3 even when no project has that number;
                            // the project row and the optional work operation are attached only
                            // when found.
                            booking.eType = 3;
                            var project = ctx.tblPROJECT.FirstOrDefault(x => x.Number == prjNo);
                            if (project != null)
                            {
                                var projectBooking = new tblPROJECT_BOOKING
                                {
                                    tblPROJECT = project,
                                    Begin = comming
                                };
                                // A work operation is attached only if its number matches;
                                // otherwise the project booking carries none.
                                var operation = ctx.tblWORK_OPERATIONS.FirstOrDefault(x => x.Number == workOperation);
                                if (operation != null)
                                {
                                    projectBooking.tblWORK_OPERATIONS = operation;
                                }
                                booking.tblPROJECT_BOOKING.Add(projectBooking);
                                Log.Info("Projektbuchung: {0} {1}", comming ? "Beginn" : "Ende", project.Name);
                            }
                        }
                        // Both the booking and its extension row are added before the single save
                        // below, so they are written together.
                        ctx.tblBOOKING.Add(booking);
                        ctx.tblBOOKING_EXT.Add(new tblBOOKING_EXT { refBooking = booking.Id, TerminalName = device.Dbo.Name });
                    }
                    // This save covers the shadow booking path as well as the regular one.
                    ctx.SaveChangesWithoutNotify();
                    // The balance for yesterday and today is recalculated on a background task
                    // with its own context, so the terminal call does not wait for it. Errors
                    // there are only logged.
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        try
                        {
                            using (var balanceCtx = App.CreateDeviceCtx())
                            {
                                balanceCtx.uspCalculateDailyBalance(person.Id, DateTime.Today.AddDays(-1), DateTime.Today, false);
                                // Clients are notified about tblBOOKING for this person after the
                                // balance has been recalculated.
                                balanceCtx.NotifyClients(typeof(tblBOOKING), person.Id);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Fatal("Error calculating balance by legacy client: " + JsonConvert.SerializeObject(ex));
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("<---------------------------------->");
                Log.Fatal("Could not add Booking");
                Log.Fatal("Buchung {0}: {1}, {2}, {3}, {4}, {5}", comming ? "KO" : "GE", cardNo, time.ToString("dd.MM.yyyy HH:mm:ss"), prjNo, absence, workOperation);
                Log.Fatal("<---------------------------------->");
                Log.Fatal(JsonConvert.SerializeObject(ex));
            }
        }

        private void InsertIntoShadowBooking(ContextTIMECARD ctx, string terminalname, bool comming, int cardNo, DateTime time, int prjNo, int absence, int workoperation)
        {
            // Passes 1 for coming and 2 for going, the card number as text, and false as the last
            // argument.
            TerminalLegacyOfflineUtils.InsertIntoShadowBookingsSelect(ctx, terminalname, comming ? 1 : 2, time, cardNo.ToString(), prjNo, workoperation, absence, false);
        }

        /// <summary>
        /// Prüft den Zutritt über ein Sub-Terminal (End-Gerät)
        /// </summary>
        /// <param name="device">The access ctrl device.</param>
        /// <param name="cardNo">The card no.</param>
        /// <param name="endDevice">The end device.</param>
        /// <returns>Access as AccessCode</returns>
        public AccessCode IsAccessAllowed(Device device, int cardNo, EndDevice endDevice = null)
        {
            // Every failure path, including a null endDevice whose Name cannot be read, ends in
            // Denied through the catch.
            try
            {
                using (var ctx = Agent.App.CreatePublicCtx())
                {
                    var accessAllowed = new ObjectParameter("accessAllowed", typeof(int));

                    string key = cardNo.ToString();
                    // The sub-device is matched by its address against endDevice.Name, and its
                    // parent device leads to the access entry.
                    var subDevice = ctx.tblSUBDEVICE.FirstOrDefault(t => t.Address == endDevice.Name);
                    if (subDevice == null)
                    {
                        Log.Info("DeviceMgr::IsAccessAllowed: Access Denied (SubDevice " + key + " not found)");
                        return AccessCode.Denied;
                    }
                    var access = ctx.tblAC_ACCESS.FirstOrDefault(t => t.refDevice == subDevice.refDevice);
                    if (access == null)
                    {
                        Log.Info("DeviceMgr::IsAccessAllowed: Access Denied (Access not found)");
                        return AccessCode.Denied;
                    }
                    Log.Info($"DeviceMgr::IsAccessAllowed: uspHasAccess ? reAccess = {access.Id}, Key =  {key}");

                    // This overload passes true as the fourth argument, while the overload without
                    // an end device passes false.
                    ctx.uspHasAccessForCardNo(access.Id, key, DateTime.Now, true, accessAllowed);
                    bool officeMode = false;
                    // The output parameter is read after the procedure call; only the value 1
                    // counts as allowed.
                    if ((int)accessAllowed.Value == 1)
                    {
                        ctx.uspCheckAlarmtime(access.Id, key, DateTime.Now);
                        var lastAction = subDevice.tblDEVICE.LastAction;
                        // A second allowed card within 10 seconds on the same device opens in
                        // office mode. Example: last action 12:00:00, now 12:00:07 gives 7 s, so
                        // OfficeMode.
                        if (lastAction.HasValue && (DateTime.Now - lastAction.Value).TotalSeconds < 10)
                        {
                            officeMode = true;
                            Log.Info("DeviceMgr::IsAccessAllowed: Open door in Office Mode");
                        }
                        // LastAction is updated only on allowed access, so denied cards never
                        // start or extend the 10-second window.
                        subDevice.tblDEVICE.LastAction = DateTime.Now;
                        ctx.SaveChanges();
                        Log.Info("DeviceMgr::IsAccessAllowed: Access OK");
                        return officeMode ? AccessCode.OfficeMode : AccessCode.OK;
                    }
                    Log.Info("DeviceMgr::IsAccessAllowed: Access Denied");
                    return AccessCode.Denied;
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("IsAccessAllowed exception", ex);
                return AccessCode.Denied;
            }
        }

        /// <summary>
        /// Gets the WeekAccess for TFT-Delivery
        /// </summary>
        /// <param name="ackey">Zugriffsschlüssel</param>
        /// <returns>Array mit Tagesdefinitionen</returns>
        public AccessDay[] GetWeekAccess(string ackey)
		{
			// Throws when acData has not been loaded yet. The filter is deferred and re-runs for
			// each of the seven dates.
			var acdataforthistfttcc = acData.Where(acd => acd.accesskey == ackey);
			// Indexed by DayOfWeek, Sunday = 0 to Saturday = 6. A day with no matching rows stays
			// null in the result.
			var week = new AccessDay[7];

            DateTime tempTime = DateTime.Now;
            var today = tempTime.Date;
            var week1 = today.AddDays(7);

            // The loop visits seven dates, today through today+6, so each weekday is visited
            // once. Example: on a Wednesday, index 3 gets today's window.
            for (var time = today; time < week1; time = time.AddDays(1))
			{
                var dofw = (int)time.DayOfWeek;
                // Bit mask of the current weekday, e.g. Sunday 1, Monday 2, Wednesday 8, compared
                // against WeekDayMask below.
                int weektoday = (int) Math.Pow(2, dofw);

				// A row applies on a date when the permission, key, person assignment and person
				// group ranges all cover that date's midnight. An open end date counts as one day
				// past the week. Iteration 1 applies every day, Iteration 2 only on the days set
				// in WeekDayMask.
				var acdataforthistftt = acdataforthistfttcc.Where(acd1 => 
                    acd1.Begin <= time 
                    && (acd1.End ?? week1.AddDays(1)) >= time 
                    && acd1.AcKey_ValidFrom <= time 
                    && (acd1.AcKey_ValidTo ?? week1.AddDays(1)) >= time 
                    && acd1.Acpers_ValidFrom <= time 
                    && (acd1.Acpers_ValidTo ?? week1.AddDays(1)) >= time 
                    && acd1.Persong_ValidFrom <= time 
                    && (acd1.Persong_ValidTo ?? week1.AddDays(1) ) >= time 
                    && ((acd1.Iteration == 2 && (acd1.WeekDayMask & weektoday) == weektoday) || acd1.Iteration == 1));
            
                // Rows with Allowed false block every row sharing their Id for this date. Null Ids
                // map to 0 and are removed, so rows with a null Id are never blocked.
                var disallowedackd = acdataforthistftt.Where(acd => !acd.Allowed);
                var ackeydisallow = new List<int>();

				if (disallowedackd.Any())
				{
                    ackeydisallow = disallowedackd.Select(acd => acd.Id ?? 0).ToList();
                    ackeydisallow.RemoveAll(id => id == 0);
				}

                var accessDisalloeedAcKeys =
                    acdataforthistftt.Where(acd => !ackeydisallow.Contains(acd.Id ?? 0)).ToArray();
                // Only rows whose AcKey_State is exactly 0 open the door; a null state is neither
                // counted here nor seen as blocking below.
                var allowedtimes = accessDisalloeedAcKeys.Count(acd => acd.AcKey_State == 0);

				if (allowedtimes > 0)
				{
					week[dofw] = new AccessDay();

					week[dofw].ListIndex = 0;
					// The day's window spans from the earliest From to the latest To among open
					// rows, as minutes since midnight. Example: 07:00–12:00 and 13:00–18:00 give
					// 420 and 1080.
					week[dofw].StartTimeInMin = (short)accessDisalloeedAcKeys.Where(cp => cp.AcKey_State == 0).Min(cp => cp.From).TotalMinutes;
					week[dofw].EndTimeInMin = (short)accessDisalloeedAcKeys.Where(cp => cp.AcKey_State == 0).Max(cp => cp.To).TotalMinutes;
				}
				else if (acdataforthistftt.Any(cp => (cp.AcKey_State ?? 0) > 0))
				{
                        // When nothing is open but some row has a state above 0, the day is sent
                        // as -1/-1. Blocked rows still count for this check.
                        week[dofw] = new AccessDay();

						week[dofw].StartTimeInMin = -1;
				       week[dofw].EndTimeInMin = -1;
				}

        }
			// Returns a copy of the array, with null entries kept for days without data.
			return week.ToArray();
		}

		/// <summary>
		/// Gets the Time.
		/// </summary>
		/// <returns>Die aktuelle Zeit vom Server</returns>
		public DateTime GetTime(Device device)
		{
			// Server local time; the device argument is not used.
			return DateTime.Now;
		}

		/// <summary>
		/// Retrieves the object representation of the ABS entity set.
		/// </summary>
		/// <returns>The ABS entity set object representation.</returns>
		public tblABSENCE[] GetABSENCEs(Device device, out int checksum)
        {
            // Besides the absences, returns a checksum that lets the caller detect changes in
            // those absence rows.
            using (var ctx = App.CreateDeviceCtx())
            {
                // With no absences the id list is "0", so the query still has a valid IN list.
                string aStr = "0";
                var absenceList = ctx.uspGetDeviceAbsencesAsTableObject(device.Dbo.Id);
                if (absenceList.Length > 0)
                {
                    aStr = string.Join(",", absenceList.Select(a => a.Id).ToArray());
                }
                String aSqlString = "SELECT CHECKSUM_AGG(CHECKSUM(*)) FROM tblABSENCE where id in (" + aStr + ")";
                int? aCheckSum = ctx.Database.SqlQuery<int?>(aSqlString).FirstOrDefault();
                // A null aggregate, e.g. when no row matches, becomes checksum 0.
                checksum = aCheckSum.HasValue ? (int)aCheckSum : 0;
                return absenceList;
            }
        }

        /// <summary>
        /// Gets the tblPERSON with the given identifier.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="no">The identifier.</param>
        /// <param name="cardNo">True for using the id as cardnumber, false if search for 'Personalnummer'</param>
        /// <returns>
        /// The tblPERSON, or null.
        /// </returns>
        public tblPERSON GetPERSON(Device device, int no, bool cardNo)
        {
            using (var ctx = App.CreatePublicCtx())
            {
                // In card mode only a key of eType 1 counts, valid now by ValidFrom and an open or
                // future ValidTo; otherwise the number is matched as PersonalNo.
                if (cardNo)
                {
                    var ak = ctx.tblACCESS_KEY.AsNoTracking().FirstOrDefault(x =>
                        x.AccessKey == no.ToString() && x.eType == 1
                                                     && x.ValidFrom <= DateTime.Now &&
                                                     (!x.ValidTo.HasValue || x.ValidTo.Value >= DateTime.Now));
                    if (ak == null)
                    {
                        return null;
                    }
                    var id = ak.refPerson;
                    // AsNoTracking returns a detached person, so changes to it are not saved
                    // through this context.
                    var person = ctx.tblPERSON.AsNoTracking().FirstOrDefault(x => x.Id == id);
                    return person;
                }
                return ctx.tblPERSON.AsNoTracking().FirstOrDefault(x => x.PersonalNo == no);
            }
        }
        /// <summary>
        /// Bestimmt den AccessKey vom Typ 1 für das übergebene Personenobjekt und liefert diesen zurück.
        /// </summary>
        /// <param name="person"></param>
        /// <returns></returns>
        public tblACCESS_KEY GetPERSON_MAINACCESS(tblPERSON person)
        {
            if (person == null)
            {
                return null;
            }
            using (var ctx = App.CreatePublicCtx())
            {
                // Among the person's currently valid type-1 keys, the one with the lowest Id is
                // returned; null when there is none.
                var access = ctx.tblACCESS_KEY.Where(x => x.refPerson == person.Id && x.eType == 1
                                                                                  && x.ValidFrom <= DateTime.Now && (!x.ValidTo.HasValue || x.ValidTo.Value >= DateTime.Now)).OrderBy(x => x.Id).FirstOrDefault();
                return access;
            }
        }
        public ResponseSendPersonContainer GetPersonResponseContainer(Device device, int no, bool cardNo, string loggername)
        {
            // The stopwatch exists only when info logging is on, and each use is guarded by the
            // same check.
            Stopwatch sw = null;
            // Start
            if (Log.IsInfoEnabled)
            {
                sw = new Stopwatch();
                sw.Start();
            }
            using (var ctx = Agent.App.CreateCtx())
            {
                // Stop
                if (Log.IsInfoEnabled)
                {
                    // The first timing measures creation of the context.
                    sw.Stop();
                    Log.Info($"StopWatch: GetPersonResponseContainer ctx in {sw.ElapsedMilliseconds} ms");
                    sw.Restart();
                }
                // The container is built with the given card/personal-number switch and logger
                // name; its Person may be null.
                var container =
                    tblPERSON.GetPersonResponseContainer(ctx, no, cardNo, loggername, null);
                // Stop
                if (Log.IsInfoEnabled)
                {
                    sw.Stop();
                    Log.Info($"StopWatch: GetPersonResponseContainer ctx in {sw.ElapsedMilliseconds} ms");
                    sw.Restart();
                }
                // Balances are filled in only when a person was found; otherwise Gleitzeit and
                // Urlaub stay as the container had them.
                if (container.Person != null)
                    GetCalculationsAndPopulate(ctx,container);
                // Stop
                if (Log.IsInfoEnabled)
                {
                    sw.Stop();
                    Log.Info($"StopWatch:  GetCalculationsAndPopulate ctx in {sw.ElapsedMilliseconds} ms");
                }

                return container;
            }
        }
        private void GetCalculationsAndPopulate(TIMECARDEntities ctx, ResponseSendPersonContainer container)
        {

            Stopwatch sw = null;
            // Start
            if (Log.IsInfoEnabled)
            {
                sw = new Stopwatch();
                sw.Start();
            }

            // Calculations are loaded for today; the flag passed is true only on the first day of
            // a month.
            var allCalculations = DbHelper.GetAllCalculationForTerminal(ctx, container.Person, DateTime.Today, null, DateTime.Today.Day == 1, false);
            // Stop
            if (Log.IsInfoEnabled)
            {
                sw.Stop();
                Log.Info($"StopWatch: GetAllCalculationForTerminal in {sw.ElapsedMilliseconds} ms");
                sw.Restart();
            }
            // Each step is timed separately, so slow calculation loading and slow formatting show
            // up in different log lines.
            container.Gleitzeit = GetBalanceForGleitzeit(allCalculations);
            // Stop
            if (Log.IsInfoEnabled)
            {
                sw.Stop();
                Log.Info($"StopWatch: GetBallance GZ in {sw.ElapsedMilliseconds} ms");
                sw.Restart();
            }

            var ba = GetBalanceForRestUrlaub(allCalculations);
            // Resturlaub and Urlaub receive the same value.
            container.Resturlaub = ba;
            container.Urlaub = ba;
            // Stop
            if (Log.IsInfoEnabled)
            {
                sw.Stop();
                Log.Info($"StopWatch: GetBallance U in {sw.ElapsedMilliseconds} ms");
                sw.Restart();
            }
        }

        public static string GetBalanceForGleitzeit(List<CalculationViewForTerminal> list)
        {
            // Uses the flexi working-time calculation with the highest Id; with none, an empty
            // string is returned.
            var calc = list.Where(acc => acc.CalcType == CalculationType.WorkingTime  && acc.CalcTargetType == CalculationTargetType.Flexi).OrderByDescending(acc => acc.Id).FirstOrDefault();
            if (calc == null)
            {
                return "";
            }
            var gle = "";
            // CalcValue is divided by 60 once for mGleitzeit and again for the hours; the
            // remainder gives minutes. Example: -5400 gives -90, hours -1 and minutes 30, so
            // "-1:30".
            var mGleitzeit = calc.CalcValue / 60.0;
            var hoursGleitzeit = (int)(mGleitzeit / 60.0);
            var minGleitzeit = (int)(mGleitzeit % 60.0);

            // Minutes are made positive so that only the hours carry a sign and are padded to two
            // digits, e.g. 5 becomes ":05".
            minGleitzeit = minGleitzeit < 0 ? minGleitzeit *-1 : minGleitzeit;
            if (minGleitzeit < 10)
            {
                gle = string.Format("{0}:0{1}", hoursGleitzeit, minGleitzeit);
            }
            else
            {
                gle = string.Format("{0}:{1}", hoursGleitzeit, minGleitzeit);
            }
            // Adds the sign when hours truncate to 0. Example: -1800 gives hours 0 and minutes 30,
            // "0:30", then "-0:30".
            if (!gle.StartsWith("-") && calc.CalcValue < 0)
            {
                gle = "-" + gle;
            }

            return gle;
        }

        public static string GetBalanceForRestUrlaub(List<CalculationViewForTerminal> list)
        {
            var resturlaub = string.Empty;
            
            // Unlike the flexi balance, this picks the absence/working calculation with the lowest
            // Id.
            var calc = list.Where(acc => acc.CalcType == CalculationType.Absence && acc.CalcTargetType == CalculationTargetType.Working).OrderBy(acc => acc.Id).FirstOrDefault();
            if (calc == null)
            {
                return resturlaub;
            }
            // One decimal place in the current culture, e.g. 12.5 can print as "12.5" or "12,5".
            resturlaub = calc.CalcValue.ToString("0.0");
            return resturlaub;
        }
        /// <summary>
        /// Gets the database context for devices. (As <see cref="DbContext"/>.)
        /// </summary>
        /// <returns>
        /// The database context.
        /// </returns>
        public CtxTcDevice GetDbContext() => App.CreateDeviceCtx();

        /// <summary>
        /// Both context getters return a new context per call, which is not disposed here; the
        /// caller owns it.
        /// </summary>
        public TIMECARDEntities GetPlainDbContext() => App.CreateTIMECARDEntitiesPlain();

        /// <summary>
        /// Gets the freischaltung (Timelists).
        /// </summary>
        /// <returns></returns>
        public AccessTimeList[] GetTimeListsToSave(Device device)
        {
            // Returns a copy, so callers cannot change the instance list through the result.
            return timeList.ToArray();
        }

        /// <summary>
        /// Gets the Settings for the Terminal with the given ID from the database
        /// </summary>
        /// <param name="device">termnal object</param> 
        /// <returns>Settings of the Terminal or NULL</returns>
        public AccessSettings GetAccDeviceSettingsToSave(Device device)
        {
            using (var ctx = App.CreateDeviceCtx())
            {
                // AsNoTracking because the settings are only read and turned into the device
                // structure.
                var settings = ctx
                    .tblDEVICE_AC_SETTINGS
                    .AsNoTracking()
                    .FirstOrDefault(s => s.refDevice == device.Dbo.Id);

                if (settings == null)
                {
                    // Without a settings row these defaults are used: open time 30, relay 1 5,
                    // relay 2 10, VCCGND on, other flags false.
                    settings = new tblDEVICE_AC_SETTINGS
                    {
                        DoorSensorOpenTime = 30,
                        Relais1 = 5,
                        Relais2 = 10, VCCGND = true,
                    };
                }

                var retValue = new AccessSettings();

                // Relay 1 always carries flag 0x80; relay 2 gets no flags.
                retValue.Relais_1 = new SeltaVia.TimeWithFlags((short)settings.Relais1, 0, (byte)(0x80));
                retValue.Relais_2 = new SeltaVia.TimeWithFlags((short)settings.Relais2, 0, 0);
                retValue.UsingRelaisAlarm = settings.Relais2BlockingTime;
                // DeviceWarn and ExtSensorWarn are fixed at 0b10000001. The warn flags start at
                // 0x80, and bit 0 is added only when Relais2OpenCase is set.
                retValue.DeviceWarn = 0b10000001;
                retValue.DeviceWarn_Flag = 0x80;
                if (settings.Relais2OpenCase)
                {
                    retValue.DeviceWarn_Flag |= 1 << 0;
                }
                if (settings.AlarmOpenCase)
                {
                    retValue.DeviceAlarmToMsg = 1;
                }
                retValue.ExtSensorWarn = 0b10000001;
                retValue.ExtSensorWarn_Flag = 0x80;
                retValue.SensorAlarmToMsg = 1;
                retValue.AddFlag = 0;

                // Relay flag byte: 0x80 always, plus bit 0 when relay 2 opens the door, giving
                // 0x80 or 0x81.
                byte tRelaisFlag = 0;
                tRelaisFlag |= 0x80;
                if (settings.Relais2OpenDoor) tRelaisFlag |= 1 << 0;

                // VCCGND becomes 1 or 0 in the middle argument of the open-time value.
                retValue.OpenTime = new SeltaVia.TimeWithFlags(settings.DoorSensorOpenTime, (byte)(settings.VCCGND ? 1 : 0), (byte)tRelaisFlag);

                // Takes the three permissions with the latest Begin from the first access entry of
                // the device. A missing device or missing access entry throws here instead of
                // returning defaults.
                var prmList = ctx
                    .tblDEVICE
                    .AsNoTracking()
                    .Where(dev => dev.Id == device.Dbo.Id)
                    .FirstOrDefault()
                    .tblAC_ACCESS
                    .First()
                    .tblAC_PERMISSION
                    .OrderByDescending(pm => pm.Begin)
                    .Take(3)
                    .ToList();

                // Close time slots 1 to 3 take permissions in that order. Example: 07:30–18:00
                // gives 450 and 1080 minutes.
                if (prmList.Count >= 1)
                {
                    // Iteration 1 maps to 127, all seven low day bits; other iterations use
                    // WeekDayMask. Bit 0x80 is then added.
                    byte tWDS = prmList[0].Iteration == 1 ? (byte)127 : (byte)prmList[0].WeekDayMask;
                    retValue.CloseTime_1 = new SeltaVia.CloseTimeWithFlag((short)prmList[0].From.TotalMinutes, (short)prmList[0].To.TotalMinutes, (byte)(tWDS | 0x80));
                }
                else
                {
                    // Unused slots are sent as 0–0 with flag 0, without the 0x80 bit.
                    retValue.CloseTime_1 = new SeltaVia.CloseTimeWithFlag((short)new TimeSpan(0).TotalMinutes, (short)new TimeSpan(0).TotalMinutes, (byte)0);
                }

                if (prmList.Count >= 2)
                {
                    byte tWDS = prmList[1].Iteration == 1 ? (byte)127 : (byte)prmList[1].WeekDayMask;
                    retValue.CloseTime_2 = new SeltaVia.CloseTimeWithFlag((short)prmList[1].From.TotalMinutes, (short)prmList[1].To.TotalMinutes, (byte)(tWDS | 0x80));
                }
                else
                {
                    retValue.CloseTime_2 = new SeltaVia.CloseTimeWithFlag((short)new TimeSpan(0).TotalMinutes, (short)new TimeSpan(0).TotalMinutes, 0);
                }

                if (prmList.Count >= 3)
                {
                    byte tWDS = prmList[2].Iteration == 1 ? (byte)127 : (byte)prmList[2].WeekDayMask;
                    retValue.CloseTime_3 = new SeltaVia.CloseTimeWithFlag((short)prmList[2].From.TotalMinutes, (short)prmList[2].To.TotalMinutes, (byte)(tWDS | 0x80));
                }
                else
                {
                    retValue.CloseTime_3 = new SeltaVia.CloseTimeWithFlag((short)new TimeSpan(0).TotalMinutes, (short)new TimeSpan(0).TotalMinutes, 0);
                }

                return retValue;
            }
        }


        /// <summary>
        /// Signs the data with the stored private key: the data is hashed with SHA-256 and the hash
        /// signed with RSA.
        /// </summary>
        public byte[] SignAccessData(byte[] data)
        {
            using (var ctx = Agent.App.CreateCtx())
            {
                string privateKey = null;
                string publicKey = null;
                // Only the private key is used; the public key is read but not needed for signing.
                tblSETTINGS.GetZuKoKey(ctx, out privateKey, out publicKey);
                if (privateKey != null)
                {
                    var rsaCryptoServiceProvider = new RSACryptoServiceProvider();
                    rsaCryptoServiceProvider.FromXmlPrivateString(privateKey);
                    using (var sha256 = SHA256.Create())
                    {
                        var hash = sha256.ComputeHash(data);
                        return rsaCryptoServiceProvider.SignHash(hash, CryptoConfig.MapNameToOID("SHA256"));
                    }
                }
                else
                {
                    Log.Warn("Devicemgr: Keys not found");
                    // Without a private key the call fails with InvalidDataException instead of
                    // returning unsigned data.
                    throw new InvalidDataException("Missing Cert");
                }
            }
        }

		/// <summary>
		/// Gets a list of AccessKeys assigned to the given Device
		/// </summary>
		/// <returns>List of AccessKeys</returns>
		public List<int> GetAccKeysToSave(Device device)
		{
		    // Loads access data for the seven-day range starting today, the same range that
		    // GetWeekAccess walks.
		    var startDay = DateTime.Now.Date;
            var endDay = startDay.AddDays(7);

			using (CtxTcDevice ctx = App.CreateDeviceCtx())
		    {
                var access = ctx.tblAC_ACCESS.AsNoTracking().FirstOrDefault(a => a.refDevice == device.Dbo.Id);
                // A terminal without an access entry makes this method throw instead of returning
                // an empty list.
                if (access == null)
                    throw new NullReferenceException("Terminal ist keinem Eingang zugeordnet");
				// acData is replaced even when the result is empty, so GetWeekAccess afterwards
				// sees only this device's data.
				acData = ctx.fctGetAccessDataForTerminals(access.Id, startDay, endDay).ToList();
                // Keys are converted to int, deduplicated and sorted ascending; a key that is not
                // numeric makes Convert.ToInt32 throw.
                var retAcKeys = acData.Select(acd => Convert.ToInt32(acd.accesskey)).Distinct().ToList();
                retAcKeys.Sort();
				return retAcKeys;
			}
		}

        public void DeleteCommand(int deviceId, int command)
        {
            using (var ctx = App.CreateDeviceCtx())
            {
                // Removes every command with this device and command code; zero matches are not an
                // error.
                ctx.tblDEVICE_COMMAND.RemoveRange(ctx.tblDEVICE_COMMAND.Where(cmd => cmd.refDevice == deviceId && cmd.Command == command));
                // AddMessage opens its own context and saves at once, so a booking with card 0 and
                // reason 39 is stored before the removal below is saved.
                AddMessage(deviceId, 0, DateTime.Now, 39);
                ctx.SaveChangesWithoutNotify();
            }
        }

		/// <summary>
		/// Determines whether [is access alllowed] [the specified access controll device].
		/// </summary>
		/// <param name="device">The access ctrl device.</param>
		/// <param name="cardNo">The card no.</param>
		/// <returns>
		/// Access as AccessCode
		/// </returns>
		public AccessCode IsAccessAllowed(Device device, int cardNo)
		{
		    try
		    {
		        using (var ctx = Agent.App.CreatePublicCtx())
		        {
                    var accessAllowed = new ObjectParameter("accessAllowed", typeof(int));

		            string key = cardNo.ToString();
                    // Uses the terminal's own access entry, without the sub-device lookup and
                    // office-mode logic of the overload with an end device.
                    var access = ctx.tblAC_ACCESS.AsNoTracking().FirstOrDefault(t => t.refDevice == device.Dbo.Id);
                    if (access == null)
                    {
                        Log.Info("DeviceMgr::IsAccessAllowed: Access Denied (Access not found)");
                        return AccessCode.Denied;
                    }
                    Log.Info($"DeviceMgr::IsAccessAllowed: uspHasAccess ? reAccess = {access.Id}, Key =  {key}");

		            // The fourth argument is false here, unlike in the end-device overload.
		            ctx.uspHasAccessForCardNo(access.Id, key, DateTime.Now, false, accessAllowed);
		            // Only an output value of 1 means allowed; the alarm time check runs only
		            // then.
		            if ((int)accessAllowed.Value == 1)
		            {
		                ctx.uspCheckAlarmtime(access.Id, key, DateTime.Now);
		                Log.Info("DeviceMgr::IsAccessAllowed: Access OK");
                        return AccessCode.OK;
		            }
		            else
		            {
		                Log.Info("DeviceMgr::IsAccessAllowed: Access Denied");
                        return AccessCode.Denied;
		            }
		        }
		    }
		    catch (Exception ex)
		    {
		        // Any exception, e.g. a device without a Dbo, is logged and answered with Denied.
		        Log.Fatal("IsAccessAllowed exception", ex);
		        return AccessCode.Denied;
		    }
		}


        public bool IsVisitor(int cardNo, out string visitorName)
        {
            // Every card is reported as not a visitor, with an empty name.
            visitorName = "";
            return false;
        }
        /// <summary>
        /// Not Used
        /// </summary>
        /// <param name="device"></param>
        /// <param name="index"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public tblPERSON GetAccDevicePersonToSave(Device device, int index, out int count)
        {
            // Always returns null with count 0.
            count = 0;
            return null;
        }

        /// <summary>
        /// Liefert die Projekte für das Terminal, sofern die Übertragung an Legacy-Terminals aktiviert ist
        /// </summary>
        /// <param name="device">Terminal</param>
        /// <returns>Liste der Projekte</returns>
        public List<tblPROJECT> GetPROJECTs(Device device)
        {
            using (var ctx = App.CreateDeviceCtx())
            {
                // The key name of the setting is taken from the first row of viewSettingsKeyname;
                // if that view is empty, this line throws.
                var keyTransmitProjectsToLegacyDevices = ctx.viewSettingsKeyname.FirstOrDefault().TransmitProjectsToLegacyDevices;
                var setting = ctx.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(keyTransmitProjectsToLegacyDevices));
                // A missing setting, or one with a null BooleanValue, counts as enabled and
                // returns the device projects.
                if (setting == null)
                {
                    return ctx.uspGetDeviceProjectsAsTableObject(device.Dbo.Id);
                }
                if (setting.BooleanValue ?? true)
                {
                    return ctx.uspGetDeviceProjectsAsTableObject(device.Dbo.Id);
                }
                // Only an explicit false for the setting returns an empty list.
                return new List<tblPROJECT>();
            }
        }
    }
}
