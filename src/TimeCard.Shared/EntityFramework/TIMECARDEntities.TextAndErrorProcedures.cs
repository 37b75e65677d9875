/*
 * Exposes database stored procedures as typed methods on the Entity Framework context, one method
 * per procedure. They cover absence-application rows, log entries, a bookings flag, error and
 * language texts, function rights, licence checks and text export. Each method with arguments
 * wraps every argument in a named ObjectParameter and passes the set to
 * ObjectContext.ExecuteFunction, returning the integer that call yields. When an argument is null,
 * the wrapper is a typed parameter with no value, so the procedure receives NULL. No state is kept
 * between calls, and only the create and insert absence methods let a value come back besides the
 * returned integer.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace Brabenia.TimeCard.EntityFramework
{
    using System.Data.Entity.Core.Objects;
    
    public partial class TIMECARDEntities : DbContext
    {
        /// <summary>
        /// Runs uspViewCreateAbsApp. absAppId is not built here: the caller creates that
        /// ObjectParameter and passes it in unchanged, so after the call its Value holds whatever
        /// the procedure wrote back. Every other argument goes through the HasValue or null test
        /// below. The int returned is ExecuteFunction's result, not the new id, so read the id from
        /// absAppId.Value.
        /// </summary>
        public virtual int uspViewCreateAbsApp(ObjectParameter absAppId, Nullable<int> personId, Nullable<int> absenceId, Nullable<int> subSystem, Nullable<System.DateTime> begin, Nullable<System.DateTime> end, Nullable<int> weekDayMask, Nullable<int> duration, Nullable<int> timeType, string description, Nullable<int> factor, Nullable<bool> calcOnHolidays, Nullable<bool> calcOnLeisureTime, Nullable<System.TimeSpan> startTime, Nullable<int> sendMsgMask, string email)
        {
            // When personId has no value, the parameter is built from typeof(int) instead of a
            // value. EF then still knows the parameter's type while sending NULL. The same choice
            // repeats for every nullable argument in this file.
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            // absenceId is sent only by this create call; the insert call takes a type argument in
            // the slot where this one takes absenceId.
            var absenceIdParameter = absenceId.HasValue ?
                new ObjectParameter("absenceId", absenceId) :
                new ObjectParameter("absenceId", typeof(int));
    
            var subSystemParameter = subSystem.HasValue ?
                new ObjectParameter("subSystem", subSystem) :
                new ObjectParameter("subSystem", typeof(int));
    
            // begin and end are wrapped independently, so one may be NULL while the other has a
            // value, and this method enforces no order between them.
            var beginParameter = begin.HasValue ?
                new ObjectParameter("begin", begin) :
                new ObjectParameter("begin", typeof(System.DateTime));
    
            var endParameter = end.HasValue ?
                new ObjectParameter("end", end) :
                new ObjectParameter("end", typeof(System.DateTime));
    
            // weekDayMask is passed as a plain int; this method neither reads nor checks its bits,
            // so any int, including zero or negative values, reaches the procedure.
            var weekDayMaskParameter = weekDayMask.HasValue ?
                new ObjectParameter("weekDayMask", weekDayMask) :
                new ObjectParameter("weekDayMask", typeof(int));
    
            var durationParameter = duration.HasValue ?
                new ObjectParameter("duration", duration) :
                new ObjectParameter("duration", typeof(int));
    
            var timeTypeParameter = timeType.HasValue ?
                new ObjectParameter("timeType", timeType) :
                new ObjectParameter("timeType", typeof(int));
    
            // Strings are tested for null only. An empty string is sent as an empty string, while
            // null becomes a string-typed NULL, so callers wanting NULL must pass null rather than
            // "".
            var descriptionParameter = description != null ?
                new ObjectParameter("description", description) :
                new ObjectParameter("description", typeof(string));
    
            // factor is an int with no range check here; zero and negative values are sent as
            // given.
            var factorParameter = factor.HasValue ?
                new ObjectParameter("factor", factor) :
                new ObjectParameter("factor", typeof(int));
    
            // calcOnHolidays and calcOnLeisureTime are nullable bools, so an unset flag reaches
            // the procedure as NULL, not as false.
            var calcOnHolidaysParameter = calcOnHolidays.HasValue ?
                new ObjectParameter("calcOnHolidays", calcOnHolidays) :
                new ObjectParameter("calcOnHolidays", typeof(bool));
    
            var calcOnLeisureTimeParameter = calcOnLeisureTime.HasValue ?
                new ObjectParameter("calcOnLeisureTime", calcOnLeisureTime) :
                new ObjectParameter("calcOnLeisureTime", typeof(bool));
    
            // startTime is modelled as a TimeSpan, and its NULL form uses typeof(System.TimeSpan)
            // to keep that type.
            var startTimeParameter = startTime.HasValue ?
                new ObjectParameter("startTime", startTime) :
                new ObjectParameter("startTime", typeof(System.TimeSpan));
    
            // sendMsgMask and email appear only in this create call; insert and update have no
            // parameters for them.
            var sendMsgMaskParameter = sendMsgMask.HasValue ?
                new ObjectParameter("sendMsgMask", sendMsgMask) :
                new ObjectParameter("sendMsgMask", typeof(int));
    
            var emailParameter = email != null ?
                new ObjectParameter("email", email) :
                new ObjectParameter("email", typeof(string));
    
            // The name string must match the function import in the model; a rename on either side
            // shows up as a run-time failure, not a compile error. The cast is needed because
            // DbContext exposes its ObjectContext only through the explicit IObjectContextAdapter
            // implementation. absAppId is passed as the same object the caller holds, which is why
            // its Value is visible to the caller afterwards.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspViewCreateAbsApp", absAppId, personIdParameter, absenceIdParameter, subSystemParameter, beginParameter, endParameter, weekDayMaskParameter, durationParameter, timeTypeParameter, descriptionParameter, factorParameter, calcOnHolidaysParameter, calcOnLeisureTimeParameter, startTimeParameter, sendMsgMaskParameter, emailParameter);
        }
    
        /// <summary>
        /// Deletes by detailsId alone. A null argument does not skip the call: the procedure is
        /// still run, with NULL.
        /// </summary>
        public virtual int uspViewDeleteAbsApp(Nullable<int> detailsId)
        {
            // Same typed-NULL pattern as elsewhere, so detailsId null and detailsId with a value
            // both produce exactly one parameter named detailsId.
            var detailsIdParameter = detailsId.HasValue ?
                new ObjectParameter("detailsId", detailsId) :
                new ObjectParameter("detailsId", typeof(int));
    
            // Nothing here catches exceptions, so a database failure propagates to the caller.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspViewDeleteAbsApp", detailsIdParameter);
        }
    
        /// <summary>
        /// Works like create, but here the caller-built ObjectParameter is detailsId, while
        /// absAppId is an ordinary nullable input. A value read from create's absAppId.Value can be
        /// passed as absAppId here, and detailsId.Value after this call can be passed to update or
        /// delete. Unlike create, it takes a type argument and no absenceId, startTime, sendMsgMask
        /// or email.
        /// </summary>
        public virtual int uspViewInsertAbsApp(ObjectParameter detailsId, Nullable<int> absAppId, Nullable<int> personId, Nullable<int> subSystem, Nullable<int> type, Nullable<System.DateTime> begin, Nullable<System.DateTime> end, Nullable<int> weekDayMask, Nullable<int> duration, Nullable<int> timeType, string description, Nullable<int> factor, Nullable<bool> calcOnHolidays, Nullable<bool> calcOnLeisureTime)
        {
            // absAppId is an input in this call even though it is an output-style parameter in
            // uspViewCreateAbsApp.
            var absAppIdParameter = absAppId.HasValue ?
                new ObjectParameter("absAppId", absAppId) :
                new ObjectParameter("absAppId", typeof(int));
    
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            var subSystemParameter = subSystem.HasValue ?
                new ObjectParameter("subSystem", subSystem) :
                new ObjectParameter("subSystem", typeof(int));
    
            // type is sent as a plain int; nothing in this method limits its range.
            var typeParameter = type.HasValue ?
                new ObjectParameter("type", type) :
                new ObjectParameter("type", typeof(int));
    
            var beginParameter = begin.HasValue ?
                new ObjectParameter("begin", begin) :
                new ObjectParameter("begin", typeof(System.DateTime));
    
            var endParameter = end.HasValue ?
                new ObjectParameter("end", end) :
                new ObjectParameter("end", typeof(System.DateTime));
    
            var weekDayMaskParameter = weekDayMask.HasValue ?
                new ObjectParameter("weekDayMask", weekDayMask) :
                new ObjectParameter("weekDayMask", typeof(int));
    
            var durationParameter = duration.HasValue ?
                new ObjectParameter("duration", duration) :
                new ObjectParameter("duration", typeof(int));
    
            var timeTypeParameter = timeType.HasValue ?
                new ObjectParameter("timeType", timeType) :
                new ObjectParameter("timeType", typeof(int));
    
            var descriptionParameter = description != null ?
                new ObjectParameter("description", description) :
                new ObjectParameter("description", typeof(string));
    
            var factorParameter = factor.HasValue ?
                new ObjectParameter("factor", factor) :
                new ObjectParameter("factor", typeof(int));
    
            var calcOnHolidaysParameter = calcOnHolidays.HasValue ?
                new ObjectParameter("calcOnHolidays", calcOnHolidays) :
                new ObjectParameter("calcOnHolidays", typeof(bool));
    
            var calcOnLeisureTimeParameter = calcOnLeisureTime.HasValue ?
                new ObjectParameter("calcOnLeisureTime", calcOnLeisureTime) :
                new ObjectParameter("calcOnLeisureTime", typeof(bool));
    
            // detailsId goes first and is the caller's own object, so EF can fill its Value in
            // place after execution. The thirteen built parameters follow it.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspViewInsertAbsApp", detailsId, absAppIdParameter, personIdParameter, subSystemParameter, typeParameter, beginParameter, endParameter, weekDayMaskParameter, durationParameter, timeTypeParameter, descriptionParameter, factorParameter, calcOnHolidaysParameter, calcOnLeisureTimeParameter);
        }
    
        /// <summary>
        /// Updates the detail identified by detailsId. personId, absAppId and type are not
        /// parameters, so this call cannot change them. Every other field is sent on each call, so
        /// a null argument sends NULL for that parameter rather than being left out. Whether NULL
        /// means "keep the old value" is decided by the procedure, not here.
        /// </summary>
        public virtual int uspViewUpdateAbsApp(Nullable<int> detailsId, Nullable<int> subSystem, Nullable<System.DateTime> begin, Nullable<System.DateTime> end, Nullable<int> weekDayMask, Nullable<int> duration, Nullable<int> timeType, string description, Nullable<int> factor, Nullable<bool> calcOnHolidays, Nullable<bool> calcOnLeisureTime)
        {
            // A null detailsId is still sent, as a typed NULL, so the call is made even without an
            // identifier.
            var detailsIdParameter = detailsId.HasValue ?
                new ObjectParameter("detailsId", detailsId) :
                new ObjectParameter("detailsId", typeof(int));
    
            var subSystemParameter = subSystem.HasValue ?
                new ObjectParameter("subSystem", subSystem) :
                new ObjectParameter("subSystem", typeof(int));
    
            var beginParameter = begin.HasValue ?
                new ObjectParameter("begin", begin) :
                new ObjectParameter("begin", typeof(System.DateTime));
    
            var endParameter = end.HasValue ?
                new ObjectParameter("end", end) :
                new ObjectParameter("end", typeof(System.DateTime));
    
            var weekDayMaskParameter = weekDayMask.HasValue ?
                new ObjectParameter("weekDayMask", weekDayMask) :
                new ObjectParameter("weekDayMask", typeof(int));
    
            var durationParameter = duration.HasValue ?
                new ObjectParameter("duration", duration) :
                new ObjectParameter("duration", typeof(int));
    
            var timeTypeParameter = timeType.HasValue ?
                new ObjectParameter("timeType", timeType) :
                new ObjectParameter("timeType", typeof(int));
    
            var descriptionParameter = description != null ?
                new ObjectParameter("description", description) :
                new ObjectParameter("description", typeof(string));
    
            var factorParameter = factor.HasValue ?
                new ObjectParameter("factor", factor) :
                new ObjectParameter("factor", typeof(int));
    
            var calcOnHolidaysParameter = calcOnHolidays.HasValue ?
                new ObjectParameter("calcOnHolidays", calcOnHolidays) :
                new ObjectParameter("calcOnHolidays", typeof(bool));
    
            var calcOnLeisureTimeParameter = calcOnLeisureTime.HasValue ?
                new ObjectParameter("calcOnLeisureTime", calcOnLeisureTime) :
                new ObjectParameter("calcOnLeisureTime", typeof(bool));
    
            // Every parameter here is built inside the method, so the only value that comes back
            // is ExecuteFunction's integer.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspViewUpdateAbsApp", detailsIdParameter, subSystemParameter, beginParameter, endParameter, weekDayMaskParameter, durationParameter, timeTypeParameter, descriptionParameter, factorParameter, calcOnHolidaysParameter, calcOnLeisureTimeParameter);
        }
    
        /// <summary>
        /// Writes a log record from seven string arguments, each sent as a string-typed NULL when
        /// null. Nothing here catches exceptions, so a caller logging from inside an error handler
        /// gets any database failure thrown again from this call.
        /// </summary>
        public virtual int InsertLog(string level, string callSite, string type, string message, string stackTrace, string innerException, string additionalInfo)
        {
            // level, like the other six arguments, is passed through as given, with no trimming or
            // length check in this method.
            var levelParameter = level != null ?
                new ObjectParameter("level", level) :
                new ObjectParameter("level", typeof(string));
    
            var callSiteParameter = callSite != null ?
                new ObjectParameter("callSite", callSite) :
                new ObjectParameter("callSite", typeof(string));
    
            var typeParameter = type != null ?
                new ObjectParameter("type", type) :
                new ObjectParameter("type", typeof(string));
    
            var messageParameter = message != null ?
                new ObjectParameter("message", message) :
                new ObjectParameter("message", typeof(string));
    
            var stackTraceParameter = stackTrace != null ?
                new ObjectParameter("stackTrace", stackTrace) :
                new ObjectParameter("stackTrace", typeof(string));
    
            var innerExceptionParameter = innerException != null ?
                new ObjectParameter("innerException", innerException) :
                new ObjectParameter("innerException", typeof(string));
    
            var additionalInfoParameter = additionalInfo != null ?
                new ObjectParameter("additionalInfo", additionalInfo) :
                new ObjectParameter("additionalInfo", typeof(string));
    
            // Argument order in this call matches the method's signature order.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("InsertLog", levelParameter, callSiteParameter, typeParameter, messageParameter, stackTraceParameter, innerExceptionParameter, additionalInfoParameter);
        }
    
        /// <summary>
        /// Sets one nullable flag; null sends NULL, which is not the same as false.
        /// </summary>
        public virtual int SetBookingsDeleteAlways(Nullable<bool> bookingsDeleteAlways)
        {
            var bookingsDeleteAlwaysParameter = bookingsDeleteAlways.HasValue ?
                new ObjectParameter("bookingsDeleteAlways", bookingsDeleteAlways) :
                new ObjectParameter("bookingsDeleteAlways", typeof(bool));
    
            // Returns ExecuteFunction's integer; the flag's stored value is not read back here.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("SetBookingsDeleteAlways", bookingsDeleteAlwaysParameter);
        }
    
        /// <summary>
        /// Takes an error number and three message strings. Each language slot is wrapped
        /// separately, so one may be NULL while the others carry text.
        /// </summary>
        public virtual int uspAddErrorText(Nullable<int> errNo, string msgtext_en, string msgtext_de, string msgtext_fr)
        {
            var errNoParameter = errNo.HasValue ?
                new ObjectParameter("errNo", errNo) :
                new ObjectParameter("errNo", typeof(int));
    
            var msgtext_enParameter = msgtext_en != null ?
                new ObjectParameter("msgtext_en", msgtext_en) :
                new ObjectParameter("msgtext_en", typeof(string));
    
            var msgtext_deParameter = msgtext_de != null ?
                new ObjectParameter("msgtext_de", msgtext_de) :
                new ObjectParameter("msgtext_de", typeof(string));
    
            var msgtext_frParameter = msgtext_fr != null ?
                new ObjectParameter("msgtext_fr", msgtext_fr) :
                new ObjectParameter("msgtext_fr", typeof(string));
    
            // errNo is sent as NULL when unset, so the procedure is called even without a number.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspAddErrorText", errNoParameter, msgtext_enParameter, msgtext_deParameter, msgtext_frParameter);
        }
    
        /// <summary>
        /// Takes two int arguments, seven nullable bool flags and a final int classType. Each unset
        /// flag is sent as NULL, not false, and no combination of flags is checked here.
        /// </summary>
        public virtual int uspAddFunction(Nullable<int> number, Nullable<int> licenceType, Nullable<bool> tech_admin, Nullable<bool> db_tc_da, Nullable<bool> db_tc_admin, Nullable<bool> db_tc_empl, Nullable<bool> brabenia_agent, Nullable<bool> app_role_brabenia, Nullable<bool> app_role_3rd, Nullable<int> classType)
        {
            var numberParameter = number.HasValue ?
                new ObjectParameter("number", number) :
                new ObjectParameter("number", typeof(int));
    
            var licenceTypeParameter = licenceType.HasValue ?
                new ObjectParameter("licenceType", licenceType) :
                new ObjectParameter("licenceType", typeof(int));
    
            var tech_adminParameter = tech_admin.HasValue ?
                new ObjectParameter("tech_admin", tech_admin) :
                new ObjectParameter("tech_admin", typeof(bool));
    
            var db_tc_daParameter = db_tc_da.HasValue ?
                new ObjectParameter("db_tc_da", db_tc_da) :
                new ObjectParameter("db_tc_da", typeof(bool));
    
            var db_tc_adminParameter = db_tc_admin.HasValue ?
                new ObjectParameter("db_tc_admin", db_tc_admin) :
                new ObjectParameter("db_tc_admin", typeof(bool));
    
            var db_tc_emplParameter = db_tc_empl.HasValue ?
                new ObjectParameter("db_tc_empl", db_tc_empl) :
                new ObjectParameter("db_tc_empl", typeof(bool));
    
            var brabenia_agentParameter = brabenia_agent.HasValue ?
                new ObjectParameter("brabenia_agent", brabenia_agent) :
                new ObjectParameter("brabenia_agent", typeof(bool));
    
            var app_role_brabeniaParameter = app_role_brabenia.HasValue ?
                new ObjectParameter("app_role_brabenia", app_role_brabenia) :
                new ObjectParameter("app_role_brabenia", typeof(bool));
    
            var app_role_3rdParameter = app_role_3rd.HasValue ?
                new ObjectParameter("app_role_3rd", app_role_3rd) :
                new ObjectParameter("app_role_3rd", typeof(bool));
    
            var classTypeParameter = classType.HasValue ?
                new ObjectParameter("classType", classType) :
                new ObjectParameter("classType", typeof(int));
    
            // Ten parameters are passed, one per argument, in signature order.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspAddFunction", numberParameter, licenceTypeParameter, tech_adminParameter, db_tc_daParameter, db_tc_adminParameter, db_tc_emplParameter, brabenia_agentParameter, app_role_brabeniaParameter, app_role_3rdParameter, classTypeParameter);
        }
    
        /// <summary>
        /// Has the same shape as uspAddErrorText but is keyed by a string key instead of an int
        /// error number; a null key is sent as NULL.
        /// </summary>
        public virtual int uspAddLanguageText(string key, string msgtext_en, string msgtext_de, string msgtext_fr)
        {
            var keyParameter = key != null ?
                new ObjectParameter("key", key) :
                new ObjectParameter("key", typeof(string));
    
            var msgtext_enParameter = msgtext_en != null ?
                new ObjectParameter("msgtext_en", msgtext_en) :
                new ObjectParameter("msgtext_en", typeof(string));
    
            var msgtext_deParameter = msgtext_de != null ?
                new ObjectParameter("msgtext_de", msgtext_de) :
                new ObjectParameter("msgtext_de", typeof(string));
    
            var msgtext_frParameter = msgtext_fr != null ?
                new ObjectParameter("msgtext_fr", msgtext_fr) :
                new ObjectParameter("msgtext_fr", typeof(string));
    
            // The three message texts travel as separate parameters and are not joined or checked
            // against each other.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspAddLanguageText", keyParameter, msgtext_enParameter, msgtext_deParameter, msgtext_frParameter);
        }
    
        /// <summary>
        /// Adds one text for one locale. key, formatTxt and locale are independent strings, and any
        /// of them may be sent as NULL.
        /// </summary>
        public virtual int uspAddText(string key, string formatTxt, string locale)
        {
            var keyParameter = key != null ?
                new ObjectParameter("key", key) :
                new ObjectParameter("key", typeof(string));
    
            var formatTxtParameter = formatTxt != null ?
                new ObjectParameter("formatTxt", formatTxt) :
                new ObjectParameter("formatTxt", typeof(string));
    
            var localeParameter = locale != null ?
                new ObjectParameter("locale", locale) :
                new ObjectParameter("locale", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspAddText", keyParameter, formatTxtParameter, localeParameter);
        }
    
        /// <summary>
        /// Parameterless procedures call the ExecuteFunction overload with no parameter array;
        /// their only visible result is the returned int.
        /// </summary>
        public virtual int uspCheckLics()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCheckLics");
        }
    
        /// <summary>
        /// The uspCreateErrors_ wrappers that follow all share this shape and differ only in the
        /// procedure name they pass. They take no arguments, so every call sends the same request.
        /// </summary>
        public virtual int uspCreateErrors_180000_TCard()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCreateErrors_180000_TCard");
        }
    
        public virtual int uspCreateErrors_200000_Common()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCreateErrors_200000_Common");
        }
    
        public virtual int uspCreateErrors_210000_Terminal()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCreateErrors_210000_Terminal");
        }
    
        public virtual int uspCreateErrors_220000_RepGen()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCreateErrors_220000_RepGen");
        }
    
        public virtual int uspCreateErrors_230000_Acc()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCreateErrors_230000_Acc");
        }
    
        public virtual int uspCreateErrors_240000_DB()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCreateErrors_240000_DB");
        }
    
        public virtual int uspCreateErrors_250000_AbsApp()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCreateErrors_250000_AbsApp");
        }
    
        public virtual int uspCreateErrors_260000_Sync()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCreateErrors_260000_Sync");
        }
    
        public virtual int uspCreateErrors_270000_Cloud()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCreateErrors_270000_Cloud");
        }
    
        /// <summary>
        /// The uspCreateText_ wrappers share the same parameterless shape, each naming its own
        /// procedure.
        /// </summary>
        public virtual int uspCreateText_Button()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCreateText_Button");
        }
    
        public virtual int uspCreateText_Functions()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCreateText_Functions");
        }
    
        public virtual int uspCreateText_Label()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCreateText_Label");
        }
    
        public virtual int uspCreateText_Menu()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCreateText_Menu");
        }
    
        public virtual int uspCreateText_QuestionInfo()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCreateText_QuestionInfo");
        }
    
        public virtual int uspCreateText_SubSystems()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCreateText_SubSystems");
        }
    
        public virtual int uspCreateText_Template()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCreateText_Template");
        }
    
        /// <summary>
        /// Also parameterless; like the others, a failure surfaces as an exception from
        /// ExecuteFunction rather than through the returned int.
        /// </summary>
        public virtual int uspCreateWarnings()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCreateWarnings");
        }
    
        /// <summary>
        /// Keyed by errNo, the same int key that uspAddErrorText takes; a null errNo is still sent,
        /// as NULL.
        /// </summary>
        public virtual int uspDeleteErrorText(Nullable<int> errNo)
        {
            var errNoParameter = errNo.HasValue ?
                new ObjectParameter("errNo", errNo) :
                new ObjectParameter("errNo", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspDeleteErrorText", errNoParameter);
        }
    
        /// <summary>
        /// Takes the same string key as uspAddText and uspAddLanguageText; an empty string and null
        /// are sent differently.
        /// </summary>
        public virtual int uspDeleteText(string key)
        {
            var keyParameter = key != null ?
                new ObjectParameter("key", key) :
                new ObjectParameter("key", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspDeleteText", keyParameter);
        }
    
        /// <summary>
        /// The certificate text is passed whole as one string parameter, with no size or format
        /// handling in this method.
        /// </summary>
        public virtual int uspDropAndCreateLicenceCertificate(string cert)
        {
            var certParameter = cert != null ?
                new ObjectParameter("cert", cert) :
                new ObjectParameter("cert", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspDropAndCreateLicenceCertificate", certParameter);
        }
    
        /// <summary>
        /// pathAndFileName is sent as a string parameter only; this method does not touch the local
        /// file system itself.
        /// </summary>
        public virtual int uspExportTextToFile(string pathAndFileName)
        {
            var pathAndFileNameParameter = pathAndFileName != null ?
                new ObjectParameter("pathAndFileName", pathAndFileName) :
                new ObjectParameter("pathAndFileName", typeof(string));
    
            // Returns ExecuteFunction's integer, which reports the call's outcome as EF sees it,
            // not any file content.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspExportTextToFile", pathAndFileNameParameter);
        }
    }
}
