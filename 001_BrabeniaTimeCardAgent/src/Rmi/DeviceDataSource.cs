/*
 * Connects the device layer to the time-card database. Card events from terminals become
 * access-control bookings, alarms or working-time bookings, and access checks are answered through
 * stored procedures. The class also assembles the data pushed to terminals: person data with
 * balances, absences, projects, weekly access windows, relay and door settings, and RSA
 * signatures. Almost every method opens its own short-lived context and disposes it before
 * returning. The one piece of state that spans calls is acData: GetAccKeysToSave fills it for a
 * device, and GetWeekAccess reads it afterwards, so the two must be called in that order for the
 * same device.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SeltaVia;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.Core;
using NLog;
using System.Threading.Tasks;
using System.IO;
using System.Security.Cryptography;
using Brabenia.TimeCard.WebServer.Data.Models;
using Newtonsoft.Json;
using System.Data.Entity;
using TcCore.terminal;
using TcCore.Utilities;

namespace Brabenia.TimeCard.Agent.rmi
{
  public class DeviceDataSource : IAccDeviceApplication, IDeviceApplication
  {
    /// <summary>
    /// Cached rows from fctGetAccessDataForTerminals covering today plus the next seven days for
    /// one access point. It is null until GetAccKeysToSave has run, and each call replaces it, so
    /// it always reflects the device queried last.
    /// </summary>
    private List<fctGetAccessDataForTerminals_Result> acData;
    /// <summary>
    /// Returns the static Agent.App, the same instance that some methods below reach through
    /// Agent.App directly.
    /// </summary>
    protected Agent App
    {
      get
      {
        return Agent.App;
      }
    }

    /// <summary>
    /// Starts as the class logger; the constructor may swap it for a named logger.
    /// </summary>
    private Logger Log { get; set; } = LogManager.GetCurrentClassLogger();

    private List<AccessTimeList> timeList = new List<AccessTimeList>();

    /// <summary>
    /// A null loggername keeps the class logger; any other value routes this instance's output to
    /// the logger with that name.
    /// </summary>
    public DeviceDataSource(string loggername)
    { 
      if (loggername != null)
      { 
        Log = LogManager.GetLogger(loggername);
      }
    }

    public string Name
    {
      get
      {
        return Agent.App.Name;
      }
    }

    /// <summary>
    /// Each part is parsed from a fixed string, and int.Parse drops leading zeros, so a part
    /// written "01" becomes 1.
    /// </summary>
    public Version Version
    {
      get
      {
        int Major = int.Parse("26");
        int Minor = int.Parse("01");
        int Build = int.Parse("08");
        return new System.Version(Major, Minor, Build);
      }
    }

    public string GetProgramDataPath()
    {
      return Agent.App.Config.Get(Settings.WorkingDataPath);
    }

    /// <summary>
    /// ToList materialises the commands while the context is still open, because the query cannot
    /// be enumerated after the using block disposes the context.
    /// </summary>
    List<tblDEVICE_COMMAND> IDeviceApplication.GetCommand(int deviceId)
    {
      using (ContextTIMECARD ctx = Agent.App.CreateCtx())
      { 
        return ctx.tblDEVICE_COMMAND.Where(dvCmd => dvCmd.refDevice == deviceId).ToList();
      }
    }

    /// <summary>
    /// An unknown id is ignored without error. The command row is not deleted; it is only flagged
    /// by overwriting Param_2.
    /// </summary>
    public void MarkAsRead(int deviceCommandId)
    {
      using (CtxTcDevice ctx = App.CreateDeviceCtx())
      {
        var rec = ctx.tblDEVICE_COMMAND.Where(t => t.Id == deviceCommandId).FirstOrDefault();
        if (rec != null)
        {
          // Fixed marker value that signals the command was read; the code never decodes it.
          rec.Param_2 = 4711;
          ctx.SaveChanges();
        }
      }
    }
    /// <summary>
    /// Replaces the #DEVICE# placeholder in both strings before the stored procedure sends the
    /// alarm, stamped with the current time. A sub-device whose Address matches supplies its Name,
    /// otherwise the raw address is inserted; for example, "#DEVICE# offline" becomes "Door 1
    /// offline" or "A1 offline". A null or empty address leaves the placeholder unchanged.
    /// </summary>
    public void AddApplicationMessage(string address, string subject, string text)
    {
      using (CtxTcDevice ctx = App.CreateDeviceCtx())
      {
        if (!string.IsNullOrEmpty(address))
        { 
          var subDevice = ctx.tblSUBDEVICE.Where(t => t.Address == address).FirstOrDefault();
          if (subDevice != null)
          {
            subject = subject.Replace("#DEVICE#", subDevice.Name);
            text = text.Replace("#DEVICE#", subDevice.Name);
          }
          else
          {
            subject = subject.Replace("#DEVICE#", address);
            text = text.Replace("#DEVICE#", address);
          }
        }
        ctx.uspSendACAlaram(subject, text, null, DateTime.Now);
      }
    }
    void IDeviceApplication.RemoveCommand(int deviceCommandId)
    {

    }

    /// <summary>
    /// Records a device event as an access-control booking on the access point of the given device.
    /// If the device has no access point, nothing is stored. A card with no access key is booked
    /// with refPerson -1.
    /// </summary>
    public void AddMessage(int deviceid, uint cardNo, DateTime time, int reason)
    {
      Log.Info("<---------------------------------->");
      Log.Info("Nachricht: {0}, {1}, {2}", cardNo, time.ToString("dd.MM.yyyy HH:mm:ss"), reason );
      Log.Info("<---------------------------------->");
      using (CtxTcDevice ctx = App.CreateDeviceCtx())
      {
        var access = ctx.tblAC_ACCESS.Where(ac => ac.refDevice == deviceid).FirstOrDefault();
        if (access != null)
        {
          // The card number is compared as its decimal string, so 123456 is looked up as "123456".
          string card = cardNo.ToString();
          int refPerson = -1;
          var accessKey = ctx.tblACCESS_KEY.Where(ak => ak.AccessKey.Equals(card)).FirstOrDefault();
          if (accessKey != null)
            refPerson = accessKey.refPerson;

          // The reason is cast to byte, so only values 0 to 255 keep their meaning; in an
          // unchecked context 300 would be stored as 44.
          var booking = new tblAC_BOOKING
          {
            eReason = (byte)reason,
            refPerson = refPerson,
            AccessKey = cardNo.ToString(),
            BookingTime = time,
            refAcAccess = access.Id
          };
          ctx.tblAC_BOOKING.Add(booking);
          // The booking is saved before alarms are generated, so a failing alarm procedure cannot
          // roll it back; alarm errors are only logged.
          ctx.SaveChangesWithoutNotify();
          try
          {
            // Only reasons 25, 20 and 26 raise an alarm, each with its own fixed alarm type
            // argument; every other reason produces the booking alone.
            switch (reason)
            {
              case 25://Zutritt notwendig
                ctx.uspGenerateACAlaram(access.Id, 0, String.Empty, time, 8, 0);
                break;
              case 20://KSO
                ctx.uspGenerateACAlaram(access.Id, 0, String.Empty, time, 9, 0);
                break;
              case 26:
                ctx.uspGenerateACAlaram(access.Id, 0, "", time, 6, 0); //Nutzerkonten abmelden
                break;
            }
          }
          catch (Exception ex)
          {
            Log.Fatal("Error generating alarms am: ", ex);
          }
        }
      }
    }

    /// <summary>
    /// Delegates with the database id of the device.
    /// </summary>
    public void AddMessage(Device device, uint cardNo, DateTime time, int reason)
    {
      AddMessage(device.Dbo.Id, cardNo, time, reason);
    }

    /// <summary>
    /// Logs the system message at debug level only; nothing is written to the database.
    /// </summary>
    public void AddSystemMessage(Device device, uint cardNo, DateTime time, int prjNo, int reason, int value)
    {
      Log.Debug("<---------------------------------->");
      Log.Debug("Systembuchung: {0}, {1}, {2}, {3}, {4}", cardNo, time.ToString("dd.MM.yyyy HH:mm:ss"), prjNo, reason, value );
      Log.Debug("<---------------------------------->");
    }

    /// <summary>
    /// Works like AddMessage(int, …), but first shifts the reason, remaps it for known persons,
    /// raises alarms for reasons 2 and 3, and always runs the multiple-booking check.
    /// </summary>
    public void AddAccessControlMessage(Device device, uint cardNo, DateTime time, int reason, int value)
    {
      Log.Info("<---------------------------------->");
      Log.Info("ZuKo Meldung: {0}, {1}, {2}", cardNo, time.ToString("dd.MM.yyyy HH:mm:ss"), reason);
      Log.Info("<---------------------------------->");
      using (CtxTcDevice ctx = App.CreateDeviceCtx())
      {
        var access = ctx.tblAC_ACCESS.Where(ac => ac.refDevice == device.Dbo.Id).FirstOrDefault();
        if (access != null)
        {
          // The incoming reason is offset by 48, so 50 becomes 2 and 51 becomes 3.
          int newreason = (reason - 48);
          string card = cardNo.ToString();
          int refPerson = -1;
          var accessKey = ctx.tblACCESS_KEY.Where(ak => ak.AccessKey.Equals(card)).FirstOrDefault();
          if (accessKey != null)
            refPerson = accessKey.refPerson;

          // A reason of 3 on a card that belongs to a person (refPerson > 0) is stored as 1. As a
          // result, the alarm for reason 3 below fires only for cards with no owner, which keep
          // refPerson -1.
          if (newreason == 3 && refPerson > 0)
            newreason = 1;

          var booking = new tblAC_BOOKING
          {
            eReason = (byte)newreason,
            refPerson = refPerson,
            AccessKey = card,
            BookingTime = time,
            refAcAccess = access.Id
          };
          ctx.tblAC_BOOKING.Add(booking);
          ctx.SaveChangesWithoutNotify();
          try
          {
            if (newreason == 2)//nicht registrierte Karte
            {
              ctx.uspGenerateACAlaram(access.Id, 0, card, time, 4, 0);
            }
            if (newreason == 3)//Zugang für nicht registrierte Karten verweigert
            {
              ctx.uspGenerateACAlaram(access.Id, 0, card, time, 1, 0);
            }

            // Runs for every booking whatever its reason. It sits inside the try, so a failure
            // here is logged and never undoes the saved booking.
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
    /// A chain of guards returns without writing anything: the time is before the close date, the
    /// card is unknown, the person is missing or deleted, or there is no employee. Past the guards,
    /// the booking goes either to the shadow bookings or to tblBOOKING, depending on the employee's
    /// license flag. Every exception is caught by the outer handler and logged together with the
    /// booking parameters.
    /// </summary>
    public void AddBooking(Device device, uint cardNo, DateTime time, int prjNo, int absence, int workOperation, Boolean comming)
    {
      try
      {
        Log.Info("<---------------------------------->");
        Log.Info("Buchung {0}: {1}, {2}, {3}, {4}, {5}", comming? "KO": "GE", cardNo, time.ToString("dd.MM.yyyy HH:mm:ss"), prjNo, absence, workOperation);
        Log.Info("<---------------------------------->");
        using (CtxTcDevice ctx = App.CreateDeviceCtx())
        {
          try
          {
            // A booking whose time is earlier than the stored close date is dropped. An exception
            // while reading this setting is swallowed, so the booking then goes ahead unchecked.
            string closeKey = "timecard.trec.close.date";
            var closeDate = ctx.tblSETTINGS.Where(x => x.Key == closeKey).FirstOrDefault();
            if (closeDate != null)
            {
              if (closeDate.DateValue > time)
              {
                //Ablehnen
                return;
              }
            }
          }
          catch (Exception exb)
          { 
          }
          string no = cardNo.ToString();
          // Unlike GetPERSON, this key lookup checks neither key type nor validity dates; any key
          // with the same string matches.
          var access = ctx.tblACCESS_KEY.Where(x => x.AccessKey.Equals(no)).FirstOrDefault();
          if (access == null)
          {
            //Karte nicht vorhanden
            return;
          }
          var person = ctx.tblPERSON.Where(x => x.Id == access.refPerson).FirstOrDefault();
          if (person == null)
          {
            // Person nicht vorhanden
            return;
          }
          if (person.Deleted == true)
          {
            // Person ist gelöscht
            return;
          }
          // Only the first employee record of the person is considered.
          var employee = person.tblEMPLOYEE.FirstOrDefault();
          if (employee == null)
          {
            //Mitarbeiter ist nicht vorhanden
            return;
          }
          // The terminal name is read defensively; if reading it throws, the exception is logged
          // and the shadow booking gets an empty name.
          string terminalname = "";
          try
          {
            terminalname = device.Dbo.Name;
          }
          catch (Exception exn)
          { 
            Log.Fatal(Newtonsoft.Json.JsonConvert.SerializeObject(exn));
          }
          // Employees without the license flag are written as shadow bookings through the legacy
          // utility, and no tblBOOKING is built for them.
          if (!employee.UseEmployeeLicense)
          {
            InsertIntoShadowBooking(ctx, terminalname, comming, Convert.ToInt32(cardNo), time, prjNo, absence, workOperation);            
          }
          else
          {
            // The type starts as Enter or Leave from comming. It is overridden to Absence when
            // absence > 0, otherwise to Project when prjNo > 0, so absence wins when both are set.
            var booking = new tblBOOKING
            {
              eSubSystem = (int)AccessSubSystem.Office,
              eType = comming ? (int)AccessType.Enter : (int)AccessType.Leave,
              BookingTime = time,
              tblPERSON = person
            };
            if (absence > 0)
            {
              booking.eType = (int)AccessType.Absence;
              // The absence is found by primary key. An unknown id logs and returns before
              // anything is saved.
              var absen = ctx.tblABSENCE.Find(absence);
              if (absen != null)
              {
                var bookingAbsence = new tblABSENCE_BOOKING
                {
                  tblABSENCE = absen,
                  IsWorkingTime = absen.IsWorkingTime,
                  eDurationState = (int)DurationState.IsSaved,
                  Duration = 0,
                };
                booking.tblABSENCE_BOOKING.Add(bookingAbsence);
                Log.Info("Abwesenheitsbuchung: {0}", absen.Name);
              }
              else
              {
                Log.Fatal("<---------------------------------->");
                Log.Fatal("Could not add Booking");
                Log.Fatal("Buchung {0}: {1}, {2}, {3}, {4}, {5}", comming ? "KO" : "GE", cardNo, time.ToString("dd.MM.yyyy HH:mm:ss"), prjNo, absence, workOperation);
                Log.Fatal("<---------------------------------->");
                Log.Fatal("Error finding absence with number: " + prjNo);
                return;
              }
            }
            else if (prjNo > 0)
            {
              booking.eType = (int)AccessType.Project;
              // The project is matched by its Number, not its Id. An unknown work operation number
              // leaves the project booking without one, whereas an unknown project aborts the
              // whole booking.
              var project = ctx.tblPROJECT.Where(x => x.Number == prjNo).FirstOrDefault();
              if (project != null)
              {
                var projectBooking = new tblPROJECT_BOOKING()
                {
                  tblPROJECT = project,
                  Begin = comming,
                };
                var wop = ctx.tblWORK_OPERATIONS.Where(x => x.Number == workOperation).FirstOrDefault();
                if (wop != null)
                {
                  projectBooking.tblWORK_OPERATIONS = wop;
                }
                booking.tblPROJECT_BOOKING.Add(projectBooking);
                Log.Info("Projektbuchung: {0} {1}", comming ? "Beginn" : "Ende", project.Name);
              }
              else
              {
                Log.Fatal("<---------------------------------->");
                Log.Fatal("Could not add Booking");
                Log.Fatal("Buchung {0}: {1}, {2}, {3}, {4}, {5}", comming ? "KO" : "GE", cardNo, time.ToString("dd.MM.yyyy HH:mm:ss"), prjNo, absence, workOperation);
                Log.Fatal("<---------------------------------->");
                Log.Fatal("Error finding project with number: " + prjNo);
                return;
              }
            }
            ctx.tblBOOKING.Add(booking);
            // Adds an extension row that carries the device's name next to the booking.
            ctx.tblBOOKING_EXT.Add(new tblBOOKING_EXT()
            {
              refBooking = booking.Id,
              TerminalName = device.Dbo.Name
            });
          }
          // A single save persists whatever the chosen branch added to this context.
          ctx.SaveChangesWithoutNotify();
          // Recalculates yesterday's and today's balance and notifies clients in a background task
          // with its own context, because ctx is disposed when the using block ends. The task is
          // not awaited, so AddBooking returns before the recalculation finishes, and its errors
          // are only logged.
          var task = Task.Run(() =>
          {
            try
            {
              using (CtxTcDevice ctxDevice = App.CreateDeviceCtx())
              {
                ctxDevice.uspCalculateDailyBalance(person.Id, DateTime.Today.AddDays(-1), DateTime.Today, false);
                ctxDevice.NotifyClients(typeof(tblBOOKING), person.Id);
              }
            }
            catch (Exception ex)
            {
              Log.Fatal("Error calculating balance by legacy client: " + JsonConvert.SerializeObject(ex));
            }
            return;
          });
        }
      }
      catch (Exception e)
      {
        Log.Fatal("<---------------------------------->");
        Log.Fatal("Could not add Booking");
        Log.Fatal("Buchung {0}: {1}, {2}, {3}, {4}, {5}", comming ? "KO" : "GE", cardNo, time.ToString("dd.MM.yyyy HH:mm:ss"), prjNo, absence, workOperation);
        Log.Fatal("<---------------------------------->");
        Log.Fatal(Newtonsoft.Json.JsonConvert.SerializeObject(e));
      }
    }

    /// <summary>
    /// Maps comming to 1 and going to 2. The caller converts the uint card number with
    /// Convert.ToInt32, which throws OverflowException above int.MaxValue; that exception ends in
    /// AddBooking's outer catch.
    /// </summary>
    private void InsertIntoShadowBooking(ContextTIMECARD ctx, string terminalname, bool comming, int cardNo, DateTime time, int prjNo, int absence, int workoperation)
    {
      TerminalLegacyOfflineUtils.InsertIntoShadowBookingsSelect(ctx, terminalname, comming ? 1 : 2, time, cardNo.ToString(), prjNo, workoperation, absence, false);
    }

    /// <summary>
    /// Resolves the end device's address to a sub-device, that to its parent device's access point,
    /// and lets uspHasAccessForCardNo write the decision into an output parameter. Every failure
    /// path, including exceptions, returns Denied. A granted access within 10 seconds of the
    /// device's previous granted access returns EnterInOfficeMode instead of OK.
    /// </summary>
    public SeltaVia.AccessCode IsAccessAllowed(Device device, int cardNo, EndDevice endDevice = null)
    {
      try
      {
        using (CtxTcPublic ctx = Agent.App.CreatePublicCtx())
        {
          var accessAllowed = new System.Data.Entity.Core.Objects.ObjectParameter("accessAllowed", typeof(int));
          string key = cardNo.ToString();
          var subDevice = ctx.tblSUBDEVICE.Where(t => t.Address == endDevice.Name).FirstOrDefault();
          if (subDevice == null)
          {
            Log.Info("DeviceMgr::IsAccessAllowed: Access Denied (SubDevice " + key + " not found)");
            return AccessCode.Denied;
          }
          var access = ctx.tblAC_ACCESS.Where(t => t.refDevice == subDevice.refDevice).FirstOrDefault();
          if (access == null)
          {
            Log.Info("DeviceMgr::IsAccessAllowed: Access Denied (Access not found)");
            return AccessCode.Denied;
          }

          Log.Info("DeviceMgr::IsAccessAllowed: uspHasAccess ? reAccess = " + access.Id.ToString()
            + ", Key =  " + key);
          ctx.uspHasAccessForCardNo(access.Id, key, DateTime.Now, true, accessAllowed);

          bool bDummy = false;
          // The output parameter value 1 means granted; any other value means denied.
          if ((int)accessAllowed.Value == 1)
          {
            ctx.uspCheckAlarmtime(access.Id, key, DateTime.Now);
            var lastAction = subDevice.tblDEVICE.LastAction;
            if (lastAction != null)
            {
              // Example: previous action at 12:00:00 and now 12:00:07 gives 7 s < 10, so office
              // mode; at 12:00:12 the result is plain OK. LastAction is refreshed on every grant,
              // so a chain of swipes each under 10 s apart keeps returning office mode.
              if ((DateTime.Now - lastAction.Value).TotalSeconds < 10)
              {
                bDummy = true;
                Log.Info("DeviceMgr::IsAccessAllowed: Open door in Office Mode");
              }
            }
            subDevice.tblDEVICE.LastAction = DateTime.Now;
            ctx.SaveChanges();
            Log.Info("DeviceMgr::IsAccessAllowed: Access OK");
            return bDummy == true ? AccessCode.EnterInOfficeMode : AccessCode.OK;
          }
          else
          {
            Log.Info("DeviceMgr::IsAccessAllowed: Access Denied");
            return AccessCode.Denied;
          }
        }
      }
      catch (Exception e)
      {
        Log.Fatal("IsAccessAllowed exception", e);
        return AccessCode.Denied;
      }
    }

    /// <summary>
    /// Always reports that the card is not a visitor and gives an empty name.
    /// </summary>
    public bool IsVisitor(int cardNo, out string visitorName)
    {
      visitorName = "";
      return false;
    }

    /// <summary>
    /// Always returns null with count 0.
    /// </summary>
    public tblPERSON GetAccDevicePersonToSave(Device device, int index, out int count)
    {
      count = 0;
      return null;
    }

    /// <summary>
    /// Builds an array indexed by DayOfWeek (Sunday = 0) from acData for one key. Days without a
    /// matching row stay null. GetAccKeysToSave must have filled acData first.
    /// </summary>
    public AccessDay[] GetWeekAccess(string ackey)
    {
      var query = acData.Where(acd => acd.accesskey == ackey);

      AccessDay[] week = new AccessDay[7];
      var start = DateTime.Now.Date;
      var end = start.AddDays(7);
      // The loop covers seven dates, today through today plus six, so each weekday is visited
      // once.
      for (var currentDate = start; currentDate < end;  currentDate = currentDate.AddDays(1))
      {
        int dayind = (int)currentDate.DayOfWeek;
        // Bit for the weekday: Sunday 1, Monday 2, up to Saturday 64. Example: Wednesday is index
        // 3, giving 8; a WeekDayMask of 10 contains bit 8, so that row applies on Wednesday.
        int day = (int)(Math.Pow(2, dayind));
        // Every validity pair must enclose the date, and a null end counts as one day past the
        // window. Iteration 1 rows apply every day; Iteration 2 rows apply only on days whose bit
        // is set in the mask.
        var wk = query.Where(acd1 => acd1.Begin <= currentDate && ((acd1.End ?? end.AddDays(1)) >= currentDate) && acd1.AcKey_ValidFrom <= currentDate && (acd1.AcKey_ValidTo ?? end.AddDays(1)) >= currentDate
              && acd1.Acpers_ValidFrom <= currentDate && (acd1.Acpers_ValidTo ?? end.AddDays(1)) >= currentDate
              && acd1.Persong_ValidFrom <= currentDate && (acd1.Persong_ValidTo ?? end.AddDays(1)) >= currentDate
              && ((acd1.Iteration == 2 && (acd1.WeekDayMask & day) == day) || acd1.Iteration == 1));

        // Rows with Allowed false act as vetoes: every row sharing their Id is removed for that
        // day. Null Ids become 0 and 0 is dropped, so rows without an Id are never vetoed.
        List<int> ids = new List<int>();
        var notsetdays = wk.Where(hp => hp.Allowed == false).ToList();
        if (notsetdays.Any())
        {
          ids = notsetdays.Select(hp => hp.Id ?? 0).ToList();
          ids.RemoveAll(id => id == 0);
        }
        var wk1 = wk.Where(cp => !ids.Contains(cp.Id ?? 0));

        // The window runs from the earliest From to the latest To among the remaining state-0
        // rows, in minutes. Example: rows 08:00–12:00 and 13:00–17:00 give 480 to 1020, and the
        // midday gap is included.
        if (wk1.Count(cp => cp.AcKey_State == 0) > 0)
        {
          week[dayind] = new AccessDay();
          week[dayind].ListIndex = 0;
          week[dayind].StartTimeInMin = (short)wk1.Where(cp => cp.AcKey_State == 0).Min(cp => cp.From).TotalMinutes;
          week[dayind].EndTimeInMin = (short)wk1.Where(cp => cp.AcKey_State == 0).Max(cp => cp.To).TotalMinutes;
        }
        else if (wk.Any(cp => cp.AcKey_State > 0))
        {
          week[dayind] = new AccessDay();
          week[dayind].StartTimeInMin = -1;
          week[dayind].EndTimeInMin = -1;
        }
      }
      // Returns a copy of the array.
      return week.ToArray();
    }

    /// <summary>
    /// Reports the agent's local clock as the device time.
    /// </summary>
    public DateTime GetTime(Device device)
    {
      return DateTime.Now;
    }

    /// <summary>
    /// Returns the device's absences and a SQL Server CHECKSUM_AGG over the same tblABSENCE rows,
    /// so a caller can tell whether they changed. For ids 3 and 7 the list is "3,7". An empty
    /// result uses "0" so the IN clause stays valid; the aggregate is then null and the checksum 0.
    /// </summary>
    public tblABSENCE[] GetABSENCEs(Device device, out int checksum)
    {
      using (CtxTcDevice ctx = App.CreateDeviceCtx()) {
        string refids = "0";
        var aa = ctx.uspGetDeviceAbsencesAsTableObject(device.Dbo.Id);
        if (aa.Length > 0) { 
          refids = string.Join(",", aa.Select(a => a.Id).ToArray());
        }
        string sql = "SELECT CHECKSUM_AGG(CHECKSUM(*)) FROM tblABSENCE where id in (" + refids + ")";
        int? b = ctx.Database.SqlQuery<int?>(sql).FirstOrDefault();
        checksum = b ?? 0;
        return aa;
      }
    }

    /// <summary>
    /// With cardNo false, no is a personal number. With cardNo true, it is a card key of type 1
    /// that is valid now, and its person is loaded. Both queries use AsNoTracking, and null is
    /// returned when nothing matches.
    /// </summary>
    public tblPERSON GetPERSON(Device device, int no, bool cardNo)
    {
      using (CtxTcPublic ctx = App.CreatePublicCtx())
      {
        if (!cardNo)
          return ctx.tblPERSON.AsNoTracking().Where(x => x.PersonalNo == no).FirstOrDefault();
        else
        {
          // A key counts as valid if ValidFrom is at or before now and ValidTo is null or at or
          // after now.
          var access = ctx.tblACCESS_KEY.AsNoTracking().Where(x => x.AccessKey.Equals(no.ToString()) && x.eType == 1 && x.ValidFrom <= System.DateTime.Now && (x.ValidTo == null || x.ValidTo.Value >= System.DateTime.Now)).FirstOrDefault();
          if (access == null)
          {
            return null;
          }
          int id = access.refPerson;
          return ctx.tblPERSON.AsNoTracking().Where(x => x.Id == id).FirstOrDefault();
        }
      }
    }

    /// <summary>
    /// Applies the same validity rule as GetPERSON. When several keys qualify, the lowest Id wins.
    /// A null person returns null without opening a context.
    /// </summary>
    public tblACCESS_KEY GetPERSON_MAINACCESS(tblPERSON person)
    {
      if (person == null)
      {
        return null;
      }
      using (CtxTcPublic ctx = App.CreatePublicCtx())
      {
        return ctx.tblACCESS_KEY.Where(x => x.refPerson == person.Id && x.eType == 1 && x.ValidFrom <= System.DateTime.Now && (x.ValidTo == null || x.ValidTo.Value >= System.DateTime.Now)).OrderBy(x => x.Id).FirstOrDefault();
      }
    }

    /// <summary>
    /// The stopwatch exists only when Info logging is enabled, and every use of it is guarded by
    /// the same check. The container comes from tblPERSON.GetPersonResponseContainer and then
    /// receives the balances.
    /// </summary>
    public ResponseSendPersonContainer GetPersonResponseContainer(Device device, int no, bool cardNo, string loggername)
    {
      Stopwatch sw = null;
      if (Log.IsInfoEnabled)
      {
        sw = new Stopwatch();
        sw.Start();
      }
      using (ContextTIMECARD ctx = App.CreateCtx())
      {
        if (Log.IsInfoEnabled)
        {
          sw.Stop(); Log.Info($"StopWatch: GetPersonResponseContainer ctx in {sw.ElapsedMilliseconds} ms"); sw.Restart();
        }
        ResponseSendPersonContainer container = tblPERSON.GetPersonResponseContainer(ctx, no, cardNo, loggername, null);
        if (Log.IsInfoEnabled)
        {
          sw.Stop(); Log.Info($"StopWatch: GetPersonResponseContainer ctx in {sw.ElapsedMilliseconds} ms"); sw.Restart();
        }
        GetCalculationsAndPopulate(ctx, container);
        if (Log.IsInfoEnabled)
        {
          sw.Stop(); Log.Info($"StopWatch:  GetCalculationsAndPopulate ctx in {sw.ElapsedMilliseconds} ms");
        }
        return container;
      }
    }
    /// <summary>
    /// Fetches today's calculations for the container's person; the fifth argument is true only on
    /// the first day of the month. Resturlaub and Urlaub both receive the same remaining-vacation
    /// string.
    /// </summary>
    private void GetCalculationsAndPopulate(TIMECARDEntities ctx, ResponseSendPersonContainer container)
    {
      Stopwatch sw = null;
      if (Log.IsInfoEnabled)
      {
        sw = new Stopwatch();
        sw.Start();
      }
      var list = DbHelper.GetAllCalculationForTerminal(ctx, container.Person, DateTime.Today, null, DateTime.Today.Day == 1, false);
      if (Log.IsInfoEnabled)
      {
        sw.Stop(); Log.Info($"StopWatch: GetAllCalculationForTerminal in {sw.ElapsedMilliseconds} ms"); sw.Restart();
      }
      container.Gleitzeit = GetBalanceForGleitzeit(list);
      if (Log.IsInfoEnabled)
      {
        sw.Stop(); Log.Info($"StopWatch: GetBallance GZ in {sw.ElapsedMilliseconds} ms"); sw.Restart();
      }
      var zula = GetBalanceForRestUrlaub(list);
      container.Resturlaub = zula;
      container.Urlaub = zula;
      if (Log.IsInfoEnabled)
      {
        sw.Stop(); Log.Info($"StopWatch: GetBallance U in {sw.ElapsedMilliseconds} ms"); sw.Restart();
      }
    }

    /// <summary>
    /// Takes the newest (highest Id) flexi working-time calculation and formats it as
    /// hours:minutes, treating CalcValue as seconds. It returns "" if none exists. Example: 27000 →
    /// 450 min → "7:30". Fractional minutes are truncated.
    /// </summary>
    public static string GetBalanceForGleitzeit(List<WebServer.Models.CalculationViewForTerminal> list)
    {
      WebServer.Models.CalculationViewForTerminal czeitgut = list.Where(acc => acc.CalcType == CalculationType.WorkingTime && acc.CalcTargetType == CalculationTargetType.Flexi).OrderByDescending(acc => acc.Id).FirstOrDefault();
      if (czeitgut == null)
      {
        return "";
      }
      string cgut = string.Empty;
      double dup = czeitgut.CalcValue / 60.0;
      int sog = (int)(dup / 60);
      int sum = (int)(dup % 60);
      sum = sum < 0 ? sum * (-1) : sum;
      if (sum < 10)
      {
        cgut = string.Format("{0}:0{1}", sog, sum);
      }
      else
      {
        cgut = string.Format("{0}:{1}", sog, sum);
      }
      // Needed because truncation toward zero loses the sign under one hour: -2700 gives hours 0
      // and minutes 45, so "0:45" becomes "-0:45". With -5400 the result is already "-1:30" and
      // stays unchanged.
      if (!cgut.StartsWith("-") && czeitgut.CalcValue< 0)
      {
        cgut = "-" + cgut;
      }
      return cgut;
    }
    /// <summary>
    /// Takes the lowest-Id absence calculation against working time, the opposite ordering from the
    /// flexi balance. It is formatted with one decimal in the current culture, so 12.5 becomes
    /// "12,5" under a German culture. It returns an empty string if none exists.
    /// </summary>
    public static string GetBalanceForRestUrlaub(List<WebServer.Models.CalculationViewForTerminal> list)
    {
      string restVacation = string.Empty;
      var cresturl = list.Where(acc => acc.CalcType == CalculationType.Absence && acc.CalcTargetType == CalculationTargetType.Working).OrderBy(acc => acc.Id).FirstOrDefault();
      if (cresturl == null)
      {
        return restVacation;
      }
      restVacation = cresturl.CalcValue.ToString("0.0");
      return restVacation;
    }

    /// <summary>
    /// Each call creates a new context; the caller owns it and must dispose it.
    /// </summary>
    public CtxTcDevice GetDbContext()
    {
      return App.CreateDeviceCtx();
    }

    public TIMECARDEntities GetPlainDbContext()
    {
      return App.CreateTIMECARDEntitiesPlain();
    }

    /// <summary>
    /// Returns a snapshot array, so callers cannot change timeList through the result.
    /// </summary>
    public AccessTimeList[] GetTimeListsToSave(Device device)
    {
      return timeList.ToArray();
    }

    /// <summary>
    /// Uses the stored settings for the device, or defaults when none exist (door open time 30,
    /// relay times 5 and 10, VCCGND on). Each flag byte carries the high bit 0b1000_0000; the low
    /// bit is added when the corresponding option is enabled. For example, Relais2OpenDoor gives an
    /// openflag of 129.
    /// </summary>
    public AccessSettings GetAccDeviceSettingsToSave(Device device)
    {
      using (CtxTcDevice ctx = App.CreateDeviceCtx())
      {
        var dbo = ctx.tblDEVICE_AC_SETTINGS.AsNoTracking().Where(s => s.refDevice == device.Dbo.Id).FirstOrDefault();
        if (dbo == null)
        {
          dbo = new tblDEVICE_AC_SETTINGS()
          {
            DoorSensorOpenTime = 30,
            Relais1 = 5,
            Relais2 = 10,
            VCCGND = true
          };
        }

        var settings = new AccessSettings();
        settings.Relais_1 = new TimeWithFlags((short)(dbo.Relais1), 0, 0b1000_0000);
        settings.Relais_2 = new TimeWithFlags((short)(dbo.Relais2), 0, 0);
        settings.UsingRelaisAlarm = dbo.Relais2BlockingTime;

        settings.DeviceWarn = 0b1000_0000 | 0b0000_0001;
        settings.DeviceWarn_Flag = 0b1000_0000;
        if (dbo.Relais2OpenCase)
          settings.DeviceWarn_Flag |= 0b0000_0001;
        if (dbo.AlarmOpenCase)
          settings.DeviceAlarmToMsg = 0b0000_0001;

        settings.ExtSensorWarn = 0b1000_0000 | 0b0000_0001;
        settings.ExtSensorWarn_Flag = 0b1000_0000;
        settings.SensorAlarmToMsg = 0b0000_0001;

        settings.AddFlag = 0b_0000_0000;

        byte openflag = 0;
        openflag |= 0b1000_0000;
        if (dbo.Relais2OpenDoor)
          openflag |= 0b0000_0001;
        settings.OpenTime = new TimeWithFlags((short)dbo.DoorSensorOpenTime, (byte)(dbo.VCCGND ? 1 : 0), openflag);

        // Takes up to three permissions of the device's first access point, newest Begin first.
        // First() throws InvalidOperationException if the device has no access point.
        var list = (ctx.tblDEVICE.AsNoTracking().Where(dev => dev.Id == device.Dbo.Id).
    FirstOrDefault().tblAC_ACCESS.First().tblAC_PERMISSION.OrderByDescending(pm => pm.Begin).Take(3).ToList());

        if (list.Count() >= 1)
        {
          // Iteration 1 means every day, so all seven weekday bits 0b0111_1111 are used; otherwise
          // the stored mask. Times are sent in minutes, so 22:00–06:00 becomes 1320 and 360. A
          // slot without a permission gets 0, 0 and flag 0.
          var flag = (list.ToList()[0].Iteration == 1) ? (byte)0b01111111 : (byte)list.ToList()[0].WeekDayMask;
          settings.CloseTime_1 = new CloseTimeWithFlag(
            (short)list.ToList()[0].From.TotalMinutes,
            (short)list.ToList()[0].To.TotalMinutes,
            (byte)(flag | 0b1000_0000));
        }
        else
        {
          settings.CloseTime_1 = new CloseTimeWithFlag(
            (short)new TimeSpan(0, 0, 0).TotalMinutes,
            (short)new TimeSpan(0, 0, 0).TotalMinutes,
            (byte)0);
        }

        if (list.Count() >= 2)
        {
          var flag = (list.ToList()[1].Iteration == 1) ? (byte)0b01111111 : (byte)list.ToList()[1].WeekDayMask;
          settings.CloseTime_2 = new CloseTimeWithFlag(
            (short)list.ToList()[1].From.TotalMinutes,
            (short)list.ToList()[1].To.TotalMinutes,
            (byte)(flag | 0b1000_0000));
        }
        else
        {
          settings.CloseTime_2 = new CloseTimeWithFlag(
            (short)new TimeSpan(0, 0, 0).TotalMinutes,
            (short)new TimeSpan(0, 0, 0).TotalMinutes,
            (byte)0);
        }

        if (list.Count() >= 3)
        {
          var flag = (list.ToList()[2].Iteration == 1) ? (byte)0b01111111 : (byte)list.ToList()[2].WeekDayMask;
          settings.CloseTime_3 = new CloseTimeWithFlag(
            (short)list.ToList()[2].From.TotalMinutes,
            (short)list.ToList()[2].To.TotalMinutes,
            (byte)(flag | 0b1000_0000));
        }
        else
        {
          settings.CloseTime_3 = new CloseTimeWithFlag(
            (short)new TimeSpan(0, 0, 0).TotalMinutes,
            (short)new TimeSpan(0, 0, 0).TotalMinutes,
            (byte)0);
        }
        return settings;
      }
    }

    /// <summary>
    /// Reads the key pair from the settings and signs the SHA-256 hash of data with the RSA private
    /// key given as XML. RSACryptoServiceProvider.SignHash uses PKCS#1 v1.5 padding. A missing
    /// private key throws InvalidDataException.
    /// </summary>
    public byte[] SignAccessData(byte[] data)
    {
      using (ContextTIMECARD ctx = Agent.App.CreateCtx())
      {
        string privateKey = null;
        string publicKey = null;
        tblSETTINGS.GetZuKoKey(ctx, out privateKey, out publicKey);
        if (privateKey != null)
        {
          var rsa = new RSACryptoServiceProvider();
          rsa.FromXmlPrivateString(privateKey);
          using (var sha256 = SHA256.Create())
          {
            var bytes = sha256.ComputeHash(data);
            return rsa.SignHash(bytes, "SHA256");
          }
        }
        else
        {
          Log.Warn("Devicemgr: Keys not found");
          throw new InvalidDataException("Missing Cert");
        }
      }
    }

    /// <summary>
    /// Loads the access data for today through the next seven days, caches it in acData for
    /// GetWeekAccess, and returns the distinct keys in ascending order. Example: "200", "15", "200"
    /// becomes [15, 200]. A device without an access point throws, and a key that is not numeric
    /// makes Convert.ToInt32 throw FormatException.
    /// </summary>
    public List<int> GetAccKeysToSave(Device device)
    {
      var start = DateTime.Now.Date;
      var end = start.AddDays(7);
      using (CtxTcDevice ctx = App.CreateDeviceCtx())
      {
        int deviceid = device.Dbo.Id;
        var access = ctx.tblAC_ACCESS.AsNoTracking().Where(access1 => access1.refDevice == deviceid).FirstOrDefault();
        if (access == null)
        {
          throw new System.NullReferenceException("Terminal ist keinem Eingang zugeordnet");
        }
        acData = ctx.fctGetAccessDataForTerminals(access.Id, start, end).ToList();
        var accKeys = acData.Select(acd => Convert.ToInt32(acd.accesskey)).Distinct().ToList();
        accKeys.Sort();
        return accKeys;
      }

    }

    /// <summary>
    /// Removes every queued command of this device with the given code. AddMessage runs in its own
    /// context and saves the message booking (card 0, reason Die) before the removal is saved here.
    /// </summary>
    public void DeleteCommand(int deviceId, int command)
    {
      using (CtxTcDevice ctx = App.CreateDeviceCtx())
      {
        ctx.tblDEVICE_COMMAND.RemoveRange(ctx.tblDEVICE_COMMAND.Where(cmd => cmd.refDevice == deviceId && cmd.Command == command));
        AddMessage(deviceId, 0, DateTime.Now, (int)AccessReason.Die);
        ctx.SaveChangesWithoutNotify();
      }
    }

    /// <summary>
    /// Unlike the end-device overload, it passes false to the procedure, does no office-mode check,
    /// and does not update LastAction.
    /// </summary>
    public SeltaVia.AccessCode IsAccessAllowed(Device device, int cardNo)
    {

      try
      {
        using (CtxTcPublic ctx = Agent.App.CreatePublicCtx())
        {
          var accessAllowed = new System.Data.Entity.Core.Objects.ObjectParameter("accessAllowed", typeof(int));
          string key = cardNo.ToString();
          var access = ctx.tblAC_ACCESS.AsNoTracking().Where(t => t.refDevice == device.Dbo.Id).FirstOrDefault();
          if (access == null)
          {
            Log.Info("DeviceMgr::IsAccessAllowed: Access Denied (Access not found)");
            return AccessCode.Denied;
          }

          Log.Info("DeviceMgr::IsAccessAllowed: uspHasAccess ? reAccess = " + access.Id.ToString()
            + ", Key =  " + key);
          ctx.uspHasAccessForCardNo(access.Id, key, DateTime.Now, false, accessAllowed);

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
      catch (Exception e)
      {
        Log.Fatal("IsAccessAllowed exception", e);
        return AccessCode.Denied;
      }
    }

    public List<tblPROJECT> GetPROJECTs(Device device)
    {
      using (CtxTcDevice ctx = App.CreateDeviceCtx())
      {
        // Reads the setting's key name from the first row of the settings view, then looks that
        // setting up.
        string keyTransmitProjectsToLegacyDevices = ctx.viewSettingsKeyname.FirstOrDefault().TransmitProjectsToLegacyDevices;
        var ss = ctx.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(keyTransmitProjectsToLegacyDevices));
        // setting not set = send to all
        if (ss == null)
        {
          return ctx.uspGetDeviceProjectsAsTableObject(device.Dbo.Id);
        }
        // setting = true send to all
        if (ss.BooleanValue.GetValueOrDefault(true) == true)
        {
          return ctx.uspGetDeviceProjectsAsTableObject(device.Dbo.Id);
        }
        return new List<tblPROJECT>();
      }
    }
  }
}
