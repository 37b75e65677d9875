/*
 * Carries one absence application detail between the web layer and the database, and drives its
 * lifecycle through stored procedures on the TIMECARDEntities context. GetWeekMask, GetTimeType
 * and GetDurationInSec turn the weekday flags, the time type and the duration string into the
 * mask, type code and seconds that the procedures take. SetWeekdaysFromMask, ReadWeekDayMask and
 * SetDurationAsString turn stored values back into those properties. The create, change, cancel,
 * delete, approve, reject, modify and undo operations each read the closing date setting and
 * refuse a detail that starts on or before it, and some of them also check the caller's
 * entitlement. Each returns an ErrorResultView whose Code is 0 on success, or a nonzero code with
 * a localized text otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brabenia.TimeCard.EntityFramework;
using System.Data.SqlClient;
using System.Data;
using Common.Logging;
using Newtonsoft.Json;
using System.Data.Entity.Core.Objects;

namespace Brabenia.TimeCard.WebServer.Models
{
    public partial class AbsenceApplicationDetailsView
    {
        #region Fields

        /// <summary>
        /// Logger for this type; only the failure path of CreateChangeAbsApp writes to it.
        /// </summary>
        private ILog log = LogManager.GetLogger(typeof(AbsenceApplicationDetailsView));

        #endregion Fields

        #region Constructors

        public AbsenceApplicationDetailsView()
        { }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Primary key of the detail row; ModifyAbsApp updates this row and CreateChangeAbsApp
        /// overwrites it with the id of the newly inserted detail.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Id of the parent application that the detail belongs to; ModifyAbsApp refuses the change
        /// when the stored detail points at a different parent.
        /// </summary>
        public int AbsAppId { get; set; }

        public int AbsenceId { get; set; }

        public string Description { get; set; }

        public DateTime From { get; set; }

        public DateTime To { get; set; }

        public bool UseMonday { get; set; }

        public bool UseTuesday { get; set; }

        public bool UseWednesday { get; set; }

        public bool UseThursday { get; set; }

        public bool UseFriday { get; set; }

        public bool UseSaturday { get; set; }

        public bool UseSunday { get; set; }

        public bool HalfDay { get; set; }

        public bool FullDay { get; set; }

        public bool Manual { get; set; }

        /// <summary>
        /// Duration typed as hours and minutes separated by a colon, such as "08:30";
        /// GetDurationInSec and CreateAbsApp parse it into seconds.
        /// </summary>
        public string Duration { get; set; }

        public int Factor { get; set; }

        public int PersonId { get; set; }

        public bool OnHolidays { get; set; }

        public bool OnLeisureTime { get; set; }

        public bool Finished { get; set; }

        /// <summary>
        /// Weekday flags packed as a WeekDayMask value; SetWeekdaysFromMask spreads it onto the
        /// seven Use* properties.
        /// </summary>
        public int WeekDays { get; set; }

        public string Token { get; set; }

        public string DayCount { get; set; }

        public List<AbsAppInformationView> PersonsToInform { get; set; }

        /// <summary>
        /// Duration in seconds; SetDurationAsString formats it into Duration.
        /// </summary>
        public int DurationInt { get; set; }

        /// <summary>
        /// Optional start of day, accepted by CreateAbsApp either as four digits ("0830") or with a
        /// separator ("08:30").
        /// </summary>
        public string StartTime { get; set; }

        /// <summary>
        /// Extra addresses that CreateAbsApp stores against the new application; null skips that
        /// step.
        /// </summary>
        public List<string> EmailsToInform { get; set; }

        public string PredictedDayCount { get; set; }

        public string Comment { get; set; }

        public string ConflictDays { get; set; }

        public int Typ { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Combines the seven Use* flags into a WeekDayMask bit set and returns it as an int, e.g.
        /// Monday plus Friday gives WeekDayMask.Monday | WeekDayMask.Frinday, and no flags give 0.
        /// It is the inverse of SetWeekdaysFromMask, so setting WeekDays = GetWeekMask() and then
        /// calling SetWeekdaysFromMask restores the same flags.
        /// </summary>
        public int GetWeekMask()
        {
            WeekDayMask mask = (WeekDayMask)0;

            if (UseMonday)
                mask |= WeekDayMask.Monday;

            if (UseTuesday)
                mask |= WeekDayMask.Tuesday;

            if (UseWednesday)
                mask |= WeekDayMask.Wednesday;

            if (UseThursday)
                mask |= WeekDayMask.Thursday;

            if (UseFriday)
                mask |= WeekDayMask.Frinday;

            if (UseSaturday)
                mask |= WeekDayMask.Saturday;

            if (UseSunday)
                mask |= WeekDayMask.Sunday;

            return (int)mask;
        }

        public void SetWeekdaysFromMask()
        {
            // WeekDays must already hold a mask built from WeekDayMask; any bits outside the seven
            // flags are ignored.
            WeekDayMask mask = (WeekDayMask)WeekDays;
            UseMonday = mask.HasFlag(WeekDayMask.Monday);
            UseTuesday = mask.HasFlag(WeekDayMask.Tuesday);
            UseWednesday = mask.HasFlag(WeekDayMask.Wednesday);
            UseThursday = mask.HasFlag(WeekDayMask.Thursday);
            UseFriday = mask.HasFlag(WeekDayMask.Frinday);
            UseSaturday = mask.HasFlag(WeekDayMask.Saturday);
            UseSunday = mask.HasFlag(WeekDayMask.Sunday);
        }


        /// <summary>
        /// Reads the weekday flags from fixed bit positions instead of through WeekDayMask: the low
        /// byte of selection is written as eight binary digits, most significant first, and digits
        /// 0 to 6 map to Monday through Sunday. The lowest bit (value 1) is never read. Example:
        /// 192 gives "11000000", so Monday and Tuesday are true and the rest false. Both the
        /// returned array and the Use* properties receive the result.
        /// </summary>
        public bool[] ReadWeekDayMask(int selection)
        {
            bool[] result = new bool[7];
            // The byte cast keeps only the low eight bits in an unchecked context, so 448 (0x1C0)
            // is read as 192; Convert.ToString drops leading zeros, e.g. 2 gives "10".
            string bin = Convert.ToString((byte)selection, 2);

            // Left-pads to eight digits so that each index always refers to the same bit, e.g.
            // "10" becomes "00000010".
            while (bin.Length < 8)
                bin = "0" + bin;

            UseMonday = result[0] = (bin[0] == '1');
            UseTuesday = result[1] = (bin[1] == '1');
            UseWednesday = result[2] = (bin[2] == '1');
            UseThursday = result[3] = (bin[3] == '1');
            UseFriday = result[4] = (bin[4] == '1');
            UseSaturday = result[5] = (bin[5] == '1');
            UseSunday = result[6] = (bin[6] == '1');

            return result;
        }

        /// <summary>
        /// Formats DurationInt seconds as hours and minutes, e.g. 30600 gives "08:30". The hh
        /// specifier shows only the hours component, so 90000 seconds (one day and one hour) gives
        /// "01:00".
        /// </summary>
        public void SetDurationAsString()
        {
            TimeSpan span = TimeSpan.FromSeconds(DurationInt);
            string text = span.ToString(@"hh\:mm");
            Duration = text;
        }

        /// <summary>
        /// Builds a readable list of the selected weekdays, e.g. Monday and Wednesday give "Mon,
        /// Wed"; no selected day gives an empty string.
        /// </summary>
        public string setDays()
        {
            string result = "";
            if (UseMonday == true)
                result += "Mon";

            if (UseTuesday == true)
            {
                // Every abbreviation has three letters, so a length above two means a day is
                // already present and a separator is needed.
                if (result.Length > 2)
                    result += ", ";

                result += "Tue";
            }

            if (UseWednesday == true)
            {
                if (result.Length > 2)
                    result += ", ";

                result += "Wed";
            }

            if (UseThursday == true)
            {
                if (result.Length > 2)
                    result += ", ";

                result += "Thu";
            }

            if (UseFriday == true)
            {
                if (result.Length > 2)
                    result += ", ";

                result += "Fri";
            }

            if (UseSaturday == true)
            {
                if (result.Length > 2)
                    result += ", ";

                result += "Sat";
            }

            if (UseSunday == true)
            {
                if (result.Length > 2)
                    result += ", ";

                result += "Sun";
            }

            return result;
        }

        /// <summary>
        /// Maps the three mutually exclusive day options to an eTimeType code. FullDay wins over
        /// HalfDay, and HalfDay over Manual. When none is set it returns -1, which CreateAbsApp
        /// rejects with code 12.
        /// </summary>
        public int GetTimeType()
        {
            int type = -1;
            if (FullDay == true)
                type = (int) eTimeType.ttFullDay;
            else if (HalfDay == true)
                type = (int)eTimeType.ttHalfDay;
            else if (Manual == true)
                type = (int)eTimeType.ttManual;
            return type;
        }

        /// <summary>
        /// Converts Duration into whole seconds and returns 0 for null, empty or unparsable text.
        /// TimeSpan.TryParse is tried first: "08:30" gives 30600, and the + 0.5 rounds fractional
        /// seconds to the nearest whole second before the int cast truncates.
        /// </summary>
        public int GetDurationInSec()
        {
            int duration = 0;

            TimeSpan span;
            if (!TimeSpan.TryParse(Duration, out span))
            {
                // Fallback for text that TimeSpan rejects, such as "25:30", whose hours exceed 23:
                // it is split on the colon and gives 25 * 3600 + 30 * 60 = 91800.
                if (!string.IsNullOrEmpty(Duration))
                {
                    string[] splits = Duration.Split(':');
                    if (splits.Length == 2)
                    {
                        int hours;
                        // A non-numeric part leaves its value at 0 instead of failing, so "x:30"
                        // gives 1800.
                        int.TryParse(splits[0], out hours);
                        int minutes;
                        int.TryParse(splits[1], out minutes);

                        // Minutes of 60 or more leave duration at 0, so "10:75" yields 0 seconds.
                        if (minutes < 60)
                            duration = hours * 3600 + minutes * 60;
                    }
                }
            }
            else
            {
                duration = (int)(span.TotalSeconds + 0.5);
            }

            return duration;
        }

        /// <summary>
        /// Returns a localized day count such as "3 Days", or "1 Day" when there is exactly one
        /// booking. Callers that already hold the bookings pass them in book; otherwise the
        /// bookings are generated provisionally from the current properties through
        /// GetTempAbsAppBookings, and only their count is used. An empty result gives "0 Days".
        /// </summary>
        public string GetDayCount(TIMECARDEntities entity, List<DateTime?> book = null)
        {
            List<DateTime?> bookings = new List<DateTime?>();
            if (book == null)
            {
                // Passes the same mask and duration conversions that the create procedures
                // receive, so the preview counts the bookings that the stored data would produce.
                List<uspGenerateAbsAppBookings_Result> apps = tblABSAPP.GetTempAbsAppBookings(entity, PersonId, AbsenceId, From, To, GetWeekMask(), GetDurationInSec(), Factor, OnHolidays, OnLeisureTime).ToList();

                foreach (uspGenerateAbsAppBookings_Result item in apps)
                    bookings.Add(item.BookingTime);
            }
            else
                bookings = book;

            if (bookings.Count == 1)
                return "1 " + General.General.Day;
            else
                return bookings.Count.ToString() + " " + General.General.Days;
        }

        /// <summary>
        /// Validates the properties and inserts a new application through uspViewCreateAbsApp, then
        /// stores the extra e-mail recipients and triggers user notifications. Validation failures
        /// return early with codes 10 (From after To), 11 (bad manual duration), 12 (no time type)
        /// or 16 (closed period). Any exception from the insert or the later steps gives code 13.
        /// </summary>
        public ErrorResultView CreateAbsApp(TIMECARDEntities entity)
        {
            ErrorResultView result = new ErrorResultView() { Code = 0, Text = AbsenceApplication.AbsenceApplication.RequestSubmitted, Id = 0 };

            #region basic data validation

            if (From > To)
            {
                result.Code = 10;
                result.Text = AbsenceApplication.AbsenceApplication.RequestDateOrder;
                return result;
            }

            int durationInSeconds = 0;
            // Only manual entries carry a duration; for full and half days durationInSeconds stays
            // 0.
            if (GetTimeType() >= 0)
            {
                if (Manual == true)
                {
                    // Manual duration must be two integers separated by a colon. Minutes are not
                    // range-checked here, so "7:45" gives 27900 seconds and "1:90" gives 9000.
                    string[] splits = Duration.Split(':');
                    if (splits.Length != 2)
                    {
                        result.Code = 11;
                        result.Text = AbsenceApplication.AbsenceApplication.ErrorDurationInvalid;
                        return result;
                    }
                    int hour0;
                    if (!int.TryParse(splits[0], out hour0))
                    {
                        result.Code = 11;
                        result.Text = AbsenceApplication.AbsenceApplication.ErrorDurationInvalid;
                        return result;
                    }

                    int minute5;
                    if (!int.TryParse(splits[1], out minute5))
                    {
                        result.Code = 11;
                        result.Text = AbsenceApplication.AbsenceApplication.ErrorDurationInvalid;
                        return result;
                    }
                    durationInSeconds = hour0 * 3600 + minute5 * 60;
                }
            }
            else
            {
                result.Code = 12;
                result.Text = AbsenceApplication.AbsenceApplication.ErrorTimeType;
                return result;
            }
            #endregion basic data validation

            #region CLOSING DATE VALIDATION
            // Both lookups use First and sit outside any try block, so a missing settings row
            // raises an exception to the caller instead of returning an error code.
            string keyCloseDate = entity.viewSettingsKeyname.Select(t => t.KeyCloseDate).First();
            DateTime? dateClosing = entity.tblSETTINGS.Where(t => t.Key == keyCloseDate).Select(t => t.DateValue).First();
            if (dateClosing.HasValue == true)
            {
                // Compares dates only, so an application starting on the closing date itself is
                // already refused.
                if (From.Date <= dateClosing.Value.Date)
                {
                    result.Text = AbsenceApplication.AbsenceApplication.ErrorCreateClosed;
                    result.Code = 16;
                    return result;
                }
            }
            #endregion

            #region Start Time

            String startTime = null;
            TimeSpan? startTimeAsTimeSpan = null;
            // Accepts "HHmm" or "HH:mm": with four characters the minutes start at index 2,
            // otherwise at index 3 after the separator, e.g. "0830" and "08:30" both give 08:30.
            // Any parse or range failure is swallowed and leaves the start time null.
            if (!String.IsNullOrEmpty(StartTime))
            {
                try
                {
                    int h = int.Parse(StartTime.Substring(0, 2));
                    int m = int.Parse(StartTime.Substring(StartTime.Length == 4 ? 2 : 3, 2));

                    startTimeAsTimeSpan = new TimeSpan(h, m, 0);
                }
                catch
                {
                }
            }
            #endregion

            #region Basic validation ok: insert abs absence
            // Output parameter that the procedure fills with the id of the new application; it is
            // read only after the call returns.
            ObjectParameter absAppId = new ObjectParameter("absAppId", typeof(int));
            try
            {

                entity.uspViewCreateAbsApp
                   (absAppId, PersonId, AbsenceId,
                       (int)eApprovalStatus.asNew,
                         From, To, GetWeekMask(), durationInSeconds,
                       GetTimeType(), this.Description, Factor,
                       OnHolidays, OnLeisureTime,
                       startTimeAsTimeSpan, (int)eApplicationFlags.AbsenceApplication, startTime);


                

                int newAbsAppId = (int)absAppId.Value;

                // Each address becomes its own list row tied to the new application id, and all of
                // them are saved in one SaveChanges call.
                if (EmailsToInform != null)
                {
                    tblMESSAGEPROFILESPECIALLIST pl = null;
                    foreach (var item in EmailsToInform)
                    {
                        pl = new tblMESSAGEPROFILESPECIALLIST();
                        pl.Email = item;
                        pl.refAbsApp = newAbsAppId;
                        entity.tblMESSAGEPROFILESPECIALLIST.Add(pl);
                    }
                    entity.SaveChanges();
                }

                //force  generation of  user notifications
                entity.uspGenerateUserNotifications(PersonId, (int)eApplicationFlags.AbsenceApplication, newAbsAppId, String.Empty);
                

            }
            catch (Exception e)
            {
                // The full exception text is appended to the localized message; the
                // null-conditional leaves only a trailing space if e were null.
                result.Text = AbsenceApplication.AbsenceApplication.RequestCreateError + " " + e?.ToString();
                result.Code = 13;
            }
            #endregion

            return result;
        }

        /// <summary>
        /// Inserts a change request for an existing application as a new detail row with change
        /// type ctChanged, after checks for the closed period (code 16), the caller's entitlement
        /// (code 2) and half-day holidays (code 18). On success the new detail id is stored in Id.
        /// </summary>
        public ErrorResultView CreateChangeAbsApp(TIMECARDEntities entity, int personIdFromSession, int absenceId, bool halfDayAbs)
        {

            ErrorResultView result = new ErrorResultView() { Code = 0, Text = AbsenceApplication.AbsenceApplication.ChangeRequestSubmitted };

            #region CLOSING DATE VALIDATION
            string keyCloseDate = entity.viewSettingsKeyname.Select(t => t.KeyCloseDate).First();
            DateTime? dateClosing = entity.tblSETTINGS.Where(t => t.Key == keyCloseDate).Select(t => t.DateValue).First();
            if (dateClosing.HasValue == true)
            {
                if (From.Date <= dateClosing.Value.Date)
                {
                    result.Text = AbsenceApplication.AbsenceApplication.ErrorChangeClosed;
                    result.Code = 16;
                    return result;
                }
            }
            #endregion

            #region Entitlement
            // The entitlement check receives the closing date that was already read, together with
            // the session person and the parent application.
            if (!AbsenceApplicationView.IsEntitledForAbsAppChange(entity, personIdFromSession, dateClosing, this.AbsAppId))
            {
                result.Code = 2;
                result.Text = AbsenceApplication.AbsenceApplication.NoRightToChange;
                return result;
            }
            #endregion

            #region Halb day Allowed
            // The absenceId argument, not the AbsenceId property, selects the absence, and it
            // counts as a holiday when its Name equals the localized Holiday text. FirstOrDefault
            // returning null makes the Name access throw before the try block.
            bool isHoliday = entity.tblABSENCE.Where(a => a.Id == absenceId).FirstOrDefault().Name.Equals(AbsenceApplication.AbsenceApplication.Holiday);
            if (isHoliday == true)
            {
                string keyHalfHolidayAllowed = entity.viewSettingsKeyname.FirstOrDefault().KeyHalfHolidayAllowed;
                tblSETTINGS settingHalfDay = entity.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(keyHalfHolidayAllowed));
                if (settingHalfDay != null)
                {
                    // A missing setting row allows half days, but a row whose BooleanValue is null
                    // counts as false and blocks them.
                    if (settingHalfDay.BooleanValue.GetValueOrDefault() == false && halfDayAbs == true)
                    {
                        result.Code = 18;
                        result.Text = AbsenceApplication.AbsenceApplication.HalfDayHolidayNotAllowed;
                        return result;
                    }
                }
            }
            #endregion

            #region Insert data and commit transaction
            try
            {
                ObjectParameter p = new ObjectParameter("detailsId", typeof(int));

                entity.uspViewInsertAbsApp(p, AbsAppId, PersonId,
                    (int)eApprovalStatus.asNew, (int)eChangeType.ctChanged,
                    From, To, GetWeekMask(), GetDurationInSec(),
                    GetTimeType(), Description, Factor, OnHolidays, OnLeisureTime);

                this.Id = Convert.ToInt32(p.Value);

            }
            catch (Exception exc)
            {
                // The whole exception is serialized into the log before the text shown to the user
                // is built.
                log.Fatal("Error inserting new details: " + JsonConvert.SerializeObject(exc), exc);
                result.Text = AbsenceApplication.AbsenceApplication.ErrorChangeChanged;
                if (exc.InnerException != null)
                {
                    string m = exc.InnerException.Message;
                    //get the message in the inner exception
                    int posOfMsg = m.IndexOf("Message:");
                    // The inner message is expected to embed the database error after a "Message:"
                    // marker; the + 8 skips the marker's eight characters. A marker at position 0
                    // is not used, because the check requires a position greater than zero.
                    if (posOfMsg > 0)
                    {
                        result.Text = result.Text + "<br/><br/>" + m.Substring(posOfMsg + 8).Trim();
                    }
                }
                result.Code = 16;
            }
            #endregion

            return result;
        }

        /// <summary>
        /// Requests cancellation of an existing detail by inserting a copy of it with change type
        /// ctDeleted and the caller's description. The stored values are copied from the detail
        /// rather than taken from this object's properties. It returns code 1 when the detail does
        /// not exist, 16 when it starts in the closed period or the insert fails, and 2 when the
        /// caller is not entitled.
        /// </summary>
        public static ErrorResultView CreateCancelAbsApp(TIMECARDEntities entity, int id, int personIdFromSession, String description)
        {
            ErrorResultView result = new ErrorResultView() { Code = 0, Text = AbsenceApplication.AbsenceApplication.CancelSubmitted };
            tblABSAPP_DETAILS detail = entity.tblABSAPP_DETAILS.Find(id);
            if (detail == null)
            {
                result.Code = 1;
                result.Text = AbsenceApplication.AbsenceApplication.ErrorCancelNotExisting;
                return result;
            }

            #region CLOSING DATE VALIDATION
            string keyCloseDate = entity.viewSettingsKeyname.Select(t => t.KeyCloseDate).First();
            DateTime? dateClosing = entity.tblSETTINGS.Where(t => t.Key == keyCloseDate).Select(t => t.DateValue).First();
            if (dateClosing.HasValue == true)
            {
                // The closed-period check uses the stored detail's Begin, because a static call
                // has no From property.
                if (detail.Begin.Date <= dateClosing.Value.Date)
                {
                    result.Text = AbsenceApplication.AbsenceApplication.ErrorCancelClosed;
                    result.Code = 16;
                    return result;
                }
            }
            #endregion

            #region Entitlement
            if (!AbsenceApplicationView.IsEntitledForAbsAppCancelation(entity, personIdFromSession, dateClosing, detail.refAbsApp))
            {
                result.Code = 2;
                result.Text = AbsenceApplication.AbsenceApplication.NoRightToCancel;
                return result;
            }
            #endregion

            #region Insert data and commit transaction
            try
            {
                // Built from the id value, so the parameter type comes from that int; the
                // procedure overwrites it with the inserted detail id.
                ObjectParameter p = new ObjectParameter("detailsId", id);

                entity.uspViewInsertAbsApp(p, detail.refAbsApp, detail.tblABSAPP.refPerson,
                    (int)eApprovalStatus.asNew, (int)eChangeType.ctDeleted,
                    detail.Begin, detail.End, detail.WeekDayMask, detail.Duration,
                    detail.eTimeType, description, detail.Factor, detail.CalcOnHolidays, detail.CalcOnLeisureTime);

                int detailsId = Convert.ToInt32(p.Value);

            }
            catch (Exception exc)
            {
                result.Text = AbsenceApplication.AbsenceApplication.ErrorCancelChanged;
                if (exc.InnerException != null)
                {
                    string m = exc.InnerException.Message;
                    //get the message in the inner exception
                    int posOfMsg = m.IndexOf("Message:");
                    if (posOfMsg > 0)
                    {
                        result.Text = result.Text + " " + m.Substring(posOfMsg + 8).Trim();
                    }
                }
                result.Code = 16;
            }
            #endregion

            return result;
        }

        /// <summary>
        /// Removes the whole application that the given detail belongs to, through
        /// uspDeleteAbsAppComplete with the parent id. It reports the owning person through
        /// personId, which stays 0 whenever the call returns an error. Everything sits inside the
        /// try, so an unknown id (a null detail) or a failing settings lookup ends up as code 17.
        /// </summary>
        public static ErrorResultView DeleteAbsApp(TIMECARDEntities entity, int id, out int personId)
        {
            personId = 0;
            ErrorResultView result = new ErrorResultView() { Code = 0, Text = AbsenceApplication.AbsenceApplication.DeleteDone };

            try
            {
                tblABSAPP_DETAILS det = entity.tblABSAPP_DETAILS.Find(id);
                int absAppId = det.refAbsApp;

                #region CLOSING DATE VALIDATION
                string keyCloseDate = entity.viewSettingsKeyname.Select(t => t.KeyCloseDate).First();
                DateTime? dateClosing = entity.tblSETTINGS.Where(t => t.Key == keyCloseDate).Select(t => t.DateValue).First();
                if (dateClosing.HasValue == true)
                {
                    if (det.Begin.Date <= dateClosing.Value.Date)
                    {
                        result.Text = AbsenceApplication.AbsenceApplication.ErrorDeleteClosed;
                        result.Code = 16;
                        return result;
                    }
                }
                #endregion

                // Set only after the closed-period check passes, so a refusal with code 16 still
                // reports 0.
                personId = det.tblABSAPP.refPerson;

                entity.uspDeleteAbsAppComplete(absAppId);
            }
            catch
            {
                result.Text = AbsenceApplication.AbsenceApplication.ErrorDeleteChanged;
                result.Code = 17;
            }

            return result;
        }

        /// <summary>
        /// Approves the detail with the given id through uspViewAbsAppApprove, passing along the
        /// super-admin flag and the description. It returns code 16 for a closed period and code 17
        /// for any exception.
        /// </summary>
        public static  ErrorResultView ApproveAbsApp( TIMECARDEntities entity,
                                             int id, bool isSuperAdmin, string description)
        {
            ErrorResultView result = new ErrorResultView() { Code = 0, Text = AbsenceApplication.AbsenceApplication.ApproveDone };

            try
            {
                tblABSAPP_DETAILS det = entity.tblABSAPP_DETAILS.Find(id);
                int absAppId = det.refAbsApp;

                #region CLOSING DATE VALIDATION
                string keyCloseDate = entity.viewSettingsKeyname.Select(t => t.KeyCloseDate).First();
                DateTime? dateClosing = entity.tblSETTINGS.Where(t => t.Key == keyCloseDate).Select(t => t.DateValue).First();
                if (dateClosing.HasValue == true)
                {
                    if (det.Begin.Date <= dateClosing.Value.Date)
                    {
                        result.Text = AbsenceApplication.AbsenceApplication.ErrorApproveClosed;
                        result.Code = 16;
                        return result;
                    }
                }
                #endregion

                entity.uspViewAbsAppApprove(id, isSuperAdmin, description);
            }
            catch (Exception exc)
            {
                // The inner exception's message is preferred, and it is embedded in HTML markup
                // under the localized error text for display.
                string comment = exc.Message;
                if (exc.InnerException != null)
                {
                    comment = exc.InnerException.Message;
                }
                result.Text = AbsenceApplication.AbsenceApplication.ErrorApproveChanged + "<br/><br/><hr><br/><small class='form-text text-muted'>" + comment + "</small>";
                result.Code = 17;
            }

            return result;
        }

        /// <summary>
        /// Rejects the detail with the given id through uspViewAbsAppReject and reports the owning
        /// person through personId. Every error path resets personId to 0, because it is assigned
        /// before the closed-period check.
        /// </summary>
        public static ErrorResultView RejectAbsApp(TIMECARDEntities entity, 
                                            int id,  bool isSuperAdmin,  string description,
                                            out int personId)
        {
            ErrorResultView result = new ErrorResultView() { Code = 0, Text = AbsenceApplication.AbsenceApplication.RejectDone };

            try
            {
                tblABSAPP_DETAILS det = entity.tblABSAPP_DETAILS.Find(id);
                int absAppId = det.refAbsApp;
                personId = det.tblABSAPP.refPerson;

                #region CLOSING DATE VALIDATION
                string keyCloseDate = entity.viewSettingsKeyname.Select(t => t.KeyCloseDate).First();
                DateTime? dateClosing = entity.tblSETTINGS.Where(t => t.Key == keyCloseDate).Select(t => t.DateValue).First();
                if (dateClosing.HasValue == true)
                {
                    if (det.Begin.Date <= dateClosing.Value.Date)
                    {
                        result.Text = AbsenceApplication.AbsenceApplication.ErrorRejectClosed;
                        result.Code = 16;
                        personId = 0;
                        return result;
                    }
                }
                #endregion

   
                entity.uspViewAbsAppReject(id, isSuperAdmin, description);
            }
            catch
            {
                personId = 0;
                result.Text = AbsenceApplication.AbsenceApplication.ErrorRejectChanged;
                result.Code = 17;
            }

            return result;
        }

        /// <summary>
        /// Updates the existing detail row Id in place through uspViewUpdateAbsApp and resets its
        /// status to asNew. The closed-period check (code 16) and entitlement check (code 2) come
        /// first, then the half-day holiday rule (code 18). A failing update gives code 16.
        /// </summary>
        public ErrorResultView ModifyAbsApp(TIMECARDEntities entity, int personIdFromSession, int absenceId, bool halfDayAbs)
        {
            ErrorResultView result = new ErrorResultView() { Code = 0, Text = AbsenceApplication.AbsenceApplication.ModifyDone };
            #region CLOSING DATE VALIDATION
            string keyCloseDate = entity.viewSettingsKeyname.Select(t => t.KeyCloseDate).First();
            DateTime? dateClosing = entity.tblSETTINGS.Where(t => t.Key == keyCloseDate).Select(t => t.DateValue).First();
            if (dateClosing.HasValue == true)
            {
                if (From.Date <= dateClosing.Value.Date)
                {
                    result.Text = AbsenceApplication.AbsenceApplication.ErrorModifyClosed;
                    result.Code = 16;
                    return result;
                }
            }
            #endregion

            #region Entitlement
            tblABSAPP_DETAILS detailToModify = entity.tblABSAPP_DETAILS.Find(this.Id);
            // Refuses a detail that belongs to a different application than AbsAppId; a detail id
            // that is not found does not stop processing here and goes on to the entitlement
            // check.
            if (detailToModify != null && detailToModify.refAbsApp != this.AbsAppId)
            {
                result.Code = 2;
                result.Text = AbsenceApplication.AbsenceApplication.NoRightToModify;
                return result;
            }

            if (!AbsenceApplicationView.IsEntitledForAbsAppModification(entity, personIdFromSession, dateClosing, this.AbsAppId))
            {
                result.Code = 2;
                result.Text = AbsenceApplication.AbsenceApplication.NoRightToModify;
                return result;
            }
            #endregion

            #region Half Day Allowed
            // Same half-day holiday rule as in CreateChangeAbsApp, keyed by the absenceId
            // argument.
            bool isHoliday = entity.tblABSENCE.Where(a => a.Id == absenceId).FirstOrDefault().Name.Equals(AbsenceApplication.AbsenceApplication.Holiday);
            if (isHoliday == true)
            {
                string keyHalfHolidayAllowed = entity.viewSettingsKeyname.FirstOrDefault().KeyHalfHolidayAllowed;
                tblSETTINGS settingHalfDay = entity.tblSETTINGS.FirstOrDefault(s => s.Key.Equals(keyHalfHolidayAllowed));
                if (settingHalfDay != null)
                {
                    if (settingHalfDay.BooleanValue.GetValueOrDefault() == false && halfDayAbs == true)
                    {
                        result.Code = 18;
                        result.Text = AbsenceApplication.AbsenceApplication.HalfDayHolidayNotAllowed;
                        return result;
                    }
                }
            }
            #endregion

            #region Insert data and commit transaction
            try
            {
                
                entity.uspViewUpdateAbsApp(this.Id, (int)eApprovalStatus.asNew,
                    From, To, GetWeekMask(), GetDurationInSec(),
                    GetTimeType(), Description, Factor, OnHolidays, OnLeisureTime);
                
            }
            catch
            {
                result.Text = AbsenceApplication.AbsenceApplication.ErrorModifyChanged;
                result.Code = 16;
            }
            #endregion

            return result;
        }

        /// <summary>
        /// Deletes a single detail through uspViewDeleteAbsApp, leaving the rest of its
        /// application, and reports the owning person through personId. The closed period and a
        /// missing entitlement return early with personId 0; an unknown id throws inside the try
        /// and gives code 16.
        /// </summary>
        public static ErrorResultView UndoAbsApp(TIMECARDEntities entity, int detailsId, int personIdFromSession, 
                                                 out int personId)
        {
            ErrorResultView result = new ErrorResultView() { Code = 0, Text = AbsenceApplication.AbsenceApplication.UndoDone };
            personId = 0;

            try
            {
                tblABSAPP_DETAILS det = entity.tblABSAPP_DETAILS.Find(detailsId);
                int absAppId = det.refAbsApp;

                #region CLOSING DATE VALIDATION
                string keyCloseDate = entity.viewSettingsKeyname.Select(t => t.KeyCloseDate).First();
                DateTime? dateClosing = entity.tblSETTINGS.Where(t => t.Key == keyCloseDate).Select(t => t.DateValue).First();
                if (dateClosing.HasValue == true)
                {
                    if (det.Begin.Date <= dateClosing.Value.Date)
                    {
                        result.Text = AbsenceApplication.AbsenceApplication.ErrorDeleteClosed;
                        result.Code = 16;
                        return result;
                    }
                }
                #endregion

                #region Entitlement
                // Undo is allowed under the same entitlement as modification, checked against the
                // detail's parent application.
                if (!AbsenceApplicationView.IsEntitledForAbsAppModification(entity, personIdFromSession, dateClosing, absAppId))
                {
                    result.Code = 2;
                    result.Text = AbsenceApplication.AbsenceApplication.NoRightToDelete;
                    return result;
                }
                #endregion

                personId = det.tblABSAPP.refPerson;

                entity.uspViewDeleteAbsApp(detailsId);
            }
            catch
            {
                result.Text = AbsenceApplication.AbsenceApplication.ErrorUndoChanged;
                result.Code = 16;
            }

            return result;
        }

        #endregion Methods

    }
}
