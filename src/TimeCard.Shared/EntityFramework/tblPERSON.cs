/*
 * Represents one person with personal data and collections of the rows tied to that person, and
 * adds static helpers that build the reply sent back for a person lookup.
 * GetPersonResponseContainer finds the person through GetPERSON, either by personal number or, via
 * GetPerson, by a Wiegand access key. It then fills in IsComming and GetProjectNumber from the
 * person's bookings, unless access data was passed in. The helpers share no state beyond the
 * static logger, and they catch the exceptions from booking queries and key conversion, so lookups
 * yield null, 0 or true instead of throwing.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using NLog;
    using System.Diagnostics;
    using Newtonsoft.Json;

    public class tblPERSON
    {
        /// <summary>
        /// Class-wide logger; GetPerson falls back to it when the named logger is null, has debug
        /// output off, or cannot be obtained.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        private static NLog.ILogger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Each collection navigation starts as an empty HashSet, so a new person can take related
        /// rows without null checks; the single tblREGION reference is left null.
        /// </summary>
        public tblPERSON()
        {
            this.ltblNOTIFICATION_EMAIL = new HashSet<ltblNOTIFICATION_EMAIL>();
            this.ltblNOTIFICATION_HISTORY = new HashSet<ltblNOTIFICATION_HISTORY>();
            this.ltblPERSON_APPLICATIONGROUPS = new HashSet<ltblPERSON_APPLICATIONGROUPS>();
            this.ltblPERSON_GROUPS = new HashSet<ltblPERSON_GROUPS>();
            this.ltblPERSON_MESSAGEPROFILE = new HashSet<ltblPERSON_MESSAGEPROFILE>();
            this.ltblREPORTPERMISSION = new HashSet<ltblREPORTPERMISSION>();
            this.ltblWAGEEXPORT_PERSON_GROUP = new HashSet<ltblWAGEEXPORT_PERSON_GROUP>();
            this.tblABSAPP = new HashSet<tblABSAPP>();
            this.tblABSAPP_HISTORY = new HashSet<tblABSAPP_HISTORY>();
            this.tblAC_PERSON = new HashSet<tblAC_PERSON>();
            this.tblACCESS_KEY = new HashSet<tblACCESS_KEY>();
            this.tblADDRESS = new HashSet<tblADDRESS>();
            this.tblAPPLICATIONMESSAGE = new HashSet<tblAPPLICATIONMESSAGE>();
            this.tblAUTO_RESPONDER = new HashSet<tblAUTO_RESPONDER>();
            this.tblBOOKING = new HashSet<tblBOOKING>();
            this.tblBOOKING_EXT = new HashSet<tblBOOKING_EXT>();
            this.tblCALC_ACCOUNT = new HashSet<tblCALC_ACCOUNT>();
            this.tblCALC_PERIOD_BALANCE = new HashSet<tblCALC_PERIOD_BALANCE>();
            this.tblCALENDAR_ADDRESS = new HashSet<tblCALENDAR_ADDRESS>();
            this.tblCALL_NUMBER = new HashSet<tblCALL_NUMBER>();
            this.tblCORRAPP = new HashSet<tblCORRAPP>();
            this.tblDAILY_BALANCE = new HashSet<tblDAILY_BALANCE>();
            this.tblDEPUTY = new HashSet<tblDEPUTY>();
            // A second, separate collection of tblDEPUTY rows, distinct from tblDEPUTY above.
            this.tblDEPUTY1 = new HashSet<tblDEPUTY>();
            this.tblEMAIL = new HashSet<tblEMAIL>();
            this.tblEMPLOYEE = new HashSet<tblEMPLOYEE>();
            this.tblEXPORTNO_PERSON = new HashSet<tblEXPORTNO_PERSON>();
            this.tblFREEFIELD_PERSON = new HashSet<tblFREEFIELD_PERSON>();
            this.tblILLNESS = new HashSet<tblILLNESS>();
            this.tblMESSAGEPROFILESPECIALLIST = new HashSet<tblMESSAGEPROFILESPECIALLIST>();
            this.tblNOTIFICATION = new HashSet<tblNOTIFICATION>();
            this.tblNOTIFICATION_SCHEDULE = new HashSet<tblNOTIFICATION_SCHEDULE>();
            this.tblVISITOR = new HashSet<tblVISITOR>();
            this.tblPERSONMESSAGE = new HashSet<tblPERSONMESSAGE>();
            this.tblPERSON_RELATED_TASK = new HashSet<tblPERSON_RELATED_TASK>();
            this.tblSUPERVISOR = new HashSet<tblSUPERVISOR>();
            this.tblTREC_PROFILE = new HashSet<tblTREC_PROFILE>();
            this.tblUSER = new HashSet<tblUSER>();
            this.tblUSERSETTINGS = new HashSet<tblUSERSETTINGS>();
            this.tblFILEATTACHMENT = new HashSet<tblFILEATTACHMENT>();
            this.tblFILTER = new HashSet<tblFILTER>();
        }

        public int Id { get; set; }
        public string Firstname { get; set; }
        public string Surname { get; set; }
        /// <summary>
        /// Nullable; GetPERSON matches it against an int personal number, and a person with no
        /// number never matches.
        /// </summary>
        public Nullable<long> PersonalNo { get; set; }
        public string Description { get; set; }
        public string Birthname { get; set; }
        public Nullable<System.DateTime> Birthday { get; set; }
        public Nullable<int> Sex { get; set; }
        public string Title { get; set; }
        public string NamePrefix { get; set; }
        public string NameAffix { get; set; }
        public byte[] Image { get; set; }
        public bool Deleted { get; set; }
        public int refRegion { get; set; }
        public bool Hidden { get; set; }
        public string PersonalNoAlpha { get; set; }
        public string PersonalFile { get; set; }

        public virtual ICollection<ltblNOTIFICATION_EMAIL> ltblNOTIFICATION_EMAIL { get; set; }
        public virtual ICollection<ltblNOTIFICATION_HISTORY> ltblNOTIFICATION_HISTORY { get; set; }
        public virtual ICollection<ltblPERSON_APPLICATIONGROUPS> ltblPERSON_APPLICATIONGROUPS { get; set; }
        public virtual ICollection<ltblPERSON_GROUPS> ltblPERSON_GROUPS { get; set; }
        public virtual ICollection<ltblPERSON_MESSAGEPROFILE> ltblPERSON_MESSAGEPROFILE { get; set; }
        public virtual ICollection<ltblREPORTPERMISSION> ltblREPORTPERMISSION { get; set; }
        public virtual ICollection<ltblWAGEEXPORT_PERSON_GROUP> ltblWAGEEXPORT_PERSON_GROUP { get; set; }
        public virtual ICollection<tblABSAPP> tblABSAPP { get; set; }
        public virtual ICollection<tblABSAPP_HISTORY> tblABSAPP_HISTORY { get; set; }
        public virtual ICollection<tblAC_PERSON> tblAC_PERSON { get; set; }
        public virtual ICollection<tblACCESS_KEY> tblACCESS_KEY { get; set; }
        public virtual ICollection<tblADDRESS> tblADDRESS { get; set; }
        public virtual ICollection<tblAPPLICATIONMESSAGE> tblAPPLICATIONMESSAGE { get; set; }
        public virtual ICollection<tblAUTO_RESPONDER> tblAUTO_RESPONDER { get; set; }
        public virtual ICollection<tblBOOKING> tblBOOKING { get; set; }
        public virtual ICollection<tblBOOKING_EXT> tblBOOKING_EXT { get; set; }
        public virtual ICollection<tblCALC_ACCOUNT> tblCALC_ACCOUNT { get; set; }
        public virtual ICollection<tblCALC_PERIOD_BALANCE> tblCALC_PERIOD_BALANCE { get; set; }
        public virtual ICollection<tblCALENDAR_ADDRESS> tblCALENDAR_ADDRESS { get; set; }
        public virtual ICollection<tblCALL_NUMBER> tblCALL_NUMBER { get; set; }
        public virtual ICollection<tblCORRAPP> tblCORRAPP { get; set; }
        public virtual ICollection<tblDAILY_BALANCE> tblDAILY_BALANCE { get; set; }
        public virtual ICollection<tblDEPUTY> tblDEPUTY { get; set; }
        public virtual ICollection<tblDEPUTY> tblDEPUTY1 { get; set; }
        public virtual ICollection<tblEMAIL> tblEMAIL { get; set; }
        public virtual ICollection<tblEMPLOYEE> tblEMPLOYEE { get; set; }
        public virtual ICollection<tblEXPORTNO_PERSON> tblEXPORTNO_PERSON { get; set; }
        public virtual ICollection<tblFREEFIELD_PERSON> tblFREEFIELD_PERSON { get; set; }
        public virtual ICollection<tblILLNESS> tblILLNESS { get; set; }
        public virtual ICollection<tblMESSAGEPROFILESPECIALLIST> tblMESSAGEPROFILESPECIALLIST { get; set; }
        public virtual ICollection<tblNOTIFICATION> tblNOTIFICATION { get; set; }
        public virtual ICollection<tblNOTIFICATION_SCHEDULE> tblNOTIFICATION_SCHEDULE { get; set; }
        public virtual ICollection<tblVISITOR> tblVISITOR { get; set; }
        public virtual ICollection<tblPERSONMESSAGE> tblPERSONMESSAGE { get; set; }
        public virtual tblREGION tblREGION { get; set; }
        public virtual ICollection<tblPERSON_RELATED_TASK> tblPERSON_RELATED_TASK { get; set; }
        public virtual ICollection<tblSUPERVISOR> tblSUPERVISOR { get; set; }
        public virtual ICollection<tblTREC_PROFILE> tblTREC_PROFILE { get; set; }
        public virtual ICollection<tblUSER> tblUSER { get; set; }
        public virtual ICollection<tblUSERSETTINGS> tblUSERSETTINGS { get; set; }
        public virtual ICollection<tblFILEATTACHMENT> tblFILEATTACHMENT { get; set; }
        public virtual ICollection<tblFILTER> tblFILTER { get; set; }

        /// <summary>
        /// Builds the reply for one lookup: no is a personal number when cardNo is false, or a
        /// Wiegand access key when it is true. If no person is found, the container comes back with
        /// its fields unset. With accdata null, the attendance flag and current project are
        /// computed from bookings; otherwise fixed values are filled in and no bookings are read.
        /// accdata goes into Acc_data whenever a person is found.
        /// </summary>
        public static ResponseSendPersonContainer GetPersonResponseContainer(TIMECARDEntities ctx, int no, bool cardNo, string loggername, byte[] accdata = null)
        {
            NLog.Logger logger = NLog.LogManager.GetLogger(loggername);
            // The stopwatch only runs when info logging is on; each timed step stops it, logs the
            // elapsed milliseconds and restarts it, so each logged figure covers just one step.
            var watch = new System.Diagnostics.Stopwatch();
            if (logger.IsInfoEnabled)
            {
                watch = System.Diagnostics.Stopwatch.StartNew();
            }
            ResponseSendPersonContainer personContainer = new ResponseSendPersonContainer();
            tblPERSON person = GetPERSON(ctx, no, cardNo, loggername);
            if (logger.IsInfoEnabled)
            {
                watch.Stop();
                logger.Info(string.Format("StopWatch: GetPerson in {0} ms", watch.ElapsedMilliseconds));
                watch.Restart();
            }

            if (person != null)
            {
                personContainer.Person = person;
                if (accdata == null)
                {
                    personContainer.Comming = IsComming(person);
                    if (logger.IsInfoEnabled)
                    {
                        watch.Stop();
                        logger.Info(string.Format("StopWatch: IsComming in {0} ms", watch.ElapsedMilliseconds));
                        watch.Restart();
                    }
                    personContainer.CurrentProject = GetProjectNumber(person, loggername);
                    if (logger.IsInfoEnabled)
                    {
                        watch.Stop();
                        logger.Info(string.Format("StopWatch: GetBallance CurrentProject in {0} ms", watch.ElapsedMilliseconds));
                    }
                }
                else
                {
                    personContainer.Gleitzeit = "a";
                    personContainer.Resturlaub = "";
                    personContainer.Urlaub = "";
                    personContainer.CurrentProject = 0;
                }
                personContainer.Acc_data = accdata;
            }

            return personContainer;
        }

        /// <summary>
        /// Finds the person owning a Wiegand access key by loading every key of that type into
        /// memory and converting each stored key text to int for comparison. The first match wins
        /// and its refPerson is returned; 0 means no key matched. For example, a stored key "12345"
        /// matches ackey 12345, while a key that fails conversion is logged and skipped.
        /// </summary>
        private static int GetPerson(TIMECARDEntities ctx, int ackey, string loggername)
        {
            var Keys = ctx.tblACCESS_KEY.Where(k => k.eType == (int)AccessKeyType.Wiegand);
            foreach (tblACCESS_KEY key in Keys.ToList())
            {
                try
                {
                    // Convert.ToInt32 throws FormatException for non-numeric text and
                    // OverflowException beyond the int range, and turns a null string into 0; any
                    // throw lands in the catch below and the loop goes on with the next key.
                    if (Convert.ToInt32(key.AccessKey) == ackey)
                        return key.refPerson;
                }
                catch (Exception ex)
                {
                    // Logging is guarded too: if the named logger cannot be fetched or used, both
                    // exceptions are written to the class logger, so one bad key never aborts the
                    // search.
                    try
                    {
                        NLog.Logger logger = NLog.LogManager.GetLogger(loggername);
                        if (logger != null && logger.IsDebugEnabled)
                        {
                            logger.Debug(JsonConvert.SerializeObject(ex));
                            logger.Debug("Error converting key: " + key.AccessKey);
                        }
                        else
                        {
                            log.Debug(JsonConvert.SerializeObject(ex));
                            log.Debug("Error converting key: " + key.AccessKey); // if key becomes xyabcd just ignore it at the moment
                        }
                    }
                    catch (Exception ex2)
                    {
                        log.Debug(JsonConvert.SerializeObject(ex));
                        log.Debug(JsonConvert.SerializeObject(ex2));
                        log.Debug("Error converting key: " + key.AccessKey); // if key becomes xyabcd just ignore it at the moment
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the first matching person or null. The personal-number branch compares
        /// PersonalNo with no; the card branch first resolves the key to a person Id and then
        /// queries by that Id, passing 0 on unchanged when no key matched.
        /// </summary>
        private static tblPERSON GetPERSON(TIMECARDEntities ctx, int no, bool cardNo, string loggername)
        {
            if (cardNo == false)
                return ctx.tblPERSON.Where(x => x.PersonalNo == no).ToList().FirstOrDefault();
            else
            {
                int id = GetPerson(ctx, no, loggername);
                return ctx.tblPERSON.Where(x => x.Id == id).ToList().FirstOrDefault();
            }
        }

        /// <summary>
        /// Finds the project of the person's latest Working or Pause booking: bookings are sorted
        /// by BookingTime ticks, the last one is taken, and the last of its project bookings with
        /// Begin set supplies the project. A null Number gives 0, and so does any Number above
        /// 9999999; for example, 12345678 yields 0 while 4711 yields 4711. With no such booking or
        /// no begin entry, Last throws InvalidOperationException, which is logged at debug level
        /// and turns into 0.
        /// </summary>
        public static int GetProjectNumber(tblPERSON person, string loggername)
        {
            tblPROJECT project = null;
            try
            {
                // The second Last has no ordering applied, so it follows the enumeration order of
                // tblPROJECT_BOOKING.
                project = person.tblBOOKING.Where(x => x.eType == (int)BookingType.Working || x.eType == (int)BookingType.Pause).OrderBy(y => y.BookingTime.Ticks).Last().tblPROJECT_BOOKING.Where(y => y.Begin == true).Last().tblPROJECT;
                if (project.Number.GetValueOrDefault() > 9999999)
                    return 0;
                return project.Number.GetValueOrDefault();
            }
            catch (Exception ex)
            {
                NLog.Logger logger = NLog.LogManager.GetLogger(loggername);
                logger.Debug(JsonConvert.SerializeObject(ex));
            }
            return 0;
        }

        /// <summary>
        /// Looks at the latest booking of type Start, End or MobileWorking by BookingTime. Returns
        /// false when that booking's eType is not greater than the numeric value of
        /// BookingType.Start, and true otherwise. With no such booking, LastOrDefault yields null,
        /// reading eType throws, the empty catch swallows the exception, and the result is true.
        /// </summary>
        private static bool IsComming(tblPERSON person)
        {
            try
            {
                if (person.tblBOOKING.Where(x => x.eType == (int)BookingType.Start ||
                    x.eType == (int)BookingType.End || x.eType == (int)BookingType.MobileWorking).OrderBy(y => y.BookingTime.Ticks).LastOrDefault().eType <= (int)BookingType.Start)
                    return false;
            }
            catch
            { }
            return true;
        }
    }
}
