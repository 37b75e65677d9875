/*
 * Wraps stored procedures and table-valued functions of the database as methods on the
 * TIMECARDEntities context, each built the same way: every argument becomes an ObjectParameter
 * that carries the value when one is given and only the type when it is null, and the set goes to
 * the context's underlying ObjectContext. Procedures that return rows come back as an ObjectResult
 * through ExecuteFunction<T>, procedures run for their effect return the int of the plain
 * ExecuteFunction, and the three fctGetAllowed functions are built with CreateQuery as composable
 * IQueryable queries. Two methods take an ObjectParameter from the caller to carry an output value
 * back. The methods keep no state of their own between calls.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;

namespace Brabenia.TimeCard.EntityFramework
{
    using System.Data.Entity.Core.Objects;

    // The function imports that the product calls and no other part of the context holds.
    public partial class TIMECARDEntities : DbContext
    {
        /// <summary>
        /// Runs the procedure at once and returns its rows; an ObjectResult can be enumerated only
        /// once, so a caller that needs the rows twice must copy them first, e.g. with ToList.
        /// </summary>
        public virtual ObjectResult<uspGenerateAbsAppBookings_Result> uspGenerateAbsAppBookings(Nullable<int> personId, Nullable<int> absenceId, Nullable<System.DateTime> from, Nullable<System.DateTime> to, Nullable<int> weekDayMask, Nullable<int> duration, Nullable<int> factor, Nullable<bool> calcOnHolidays, Nullable<bool> calcOnLeisureTime)
        {
            // A null argument still needs a parameter of the right name and type, so the type-only
            // constructor is used; its Value stays null and the procedure receives NULL. A value
            // is boxed as a plain int. Every argument below follows the same pattern.
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            var absenceIdParameter = absenceId.HasValue ?
                new ObjectParameter("absenceId", absenceId) :
                new ObjectParameter("absenceId", typeof(int));
    
            var fromParameter = from.HasValue ?
                new ObjectParameter("from", from) :
                new ObjectParameter("from", typeof(System.DateTime));
    
            var toParameter = to.HasValue ?
                new ObjectParameter("to", to) :
                new ObjectParameter("to", typeof(System.DateTime));
    
            // weekDayMask, duration and factor are handed on unchanged; what their values mean and
            // which range they allow is up to the procedure alone.
            var weekDayMaskParameter = weekDayMask.HasValue ?
                new ObjectParameter("weekDayMask", weekDayMask) :
                new ObjectParameter("weekDayMask", typeof(int));
    
            var durationParameter = duration.HasValue ?
                new ObjectParameter("duration", duration) :
                new ObjectParameter("duration", typeof(int));
    
            var factorParameter = factor.HasValue ?
                new ObjectParameter("factor", factor) :
                new ObjectParameter("factor", typeof(int));
    
            // Both flags have three states here: true, false, or null, which reaches the procedure
            // as NULL and not as false.
            var calcOnHolidaysParameter = calcOnHolidays.HasValue ?
                new ObjectParameter("calcOnHolidays", calcOnHolidays) :
                new ObjectParameter("calcOnHolidays", typeof(bool));
    
            var calcOnLeisureTimeParameter = calcOnLeisureTime.HasValue ?
                new ObjectParameter("calcOnLeisureTime", calcOnLeisureTime) :
                new ObjectParameter("calcOnLeisureTime", typeof(bool));
    
            // Each returned row is mapped to uspGenerateAbsAppBookings_Result by column name, so
            // the procedure's result columns must match its BookingTime, eDurationState and
            // Duration properties.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGenerateAbsAppBookings_Result>("uspGenerateAbsAppBookings", personIdParameter, absenceIdParameter, fromParameter, toParameter, weekDayMaskParameter, durationParameter, factorParameter, calcOnHolidaysParameter, calcOnLeisureTimeParameter);
        }

        /// <summary>
        /// Absence types a person may book or apply for in a subsystem on a day.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetAllowedAbsences")]
        public virtual IQueryable<fctGetAllowedAbsences_Result> fctGetAllowedAbsences(Nullable<int> personId, Nullable<int> subSystem, Nullable<System.DateTime> date)
        {
            // A null date reaches the function as NULL; no default date, such as today, is filled
            // in here.
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            var subSystemParameter = subSystem.HasValue ?
                new ObjectParameter("subSystem", subSystem) :
                new ObjectParameter("subSystem", typeof(int));
    
            var dateParameter = date.HasValue ?
                new ObjectParameter("date", date) :
                new ObjectParameter("date", typeof(System.DateTime));
    
            // CreateQuery only builds the query: nothing runs until the IQueryable is enumerated,
            // and a Where, Select or Any added before that becomes part of the same SQL. The
            // Entity SQL text names @personId, @subSystem and @date, which must match the
            // ObjectParameter names above. The DbFunction attribute lets LINQ to Entities call
            // this method inside another query.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetAllowedAbsences_Result>("[TIMECARDEntities].[fctGetAllowedAbsences](@personId, @subSystem, @date)", personIdParameter, subSystemParameter, dateParameter);
        }

        /// <summary>
        /// Projects a person may book in a subsystem on a day.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetAllowedProjects")]
        public virtual IQueryable<fctGetAllowedProjects_Result> fctGetAllowedProjects(Nullable<int> personId, Nullable<int> subSystem, Nullable<System.DateTime> date)
        {
            // Built the same way as fctGetAllowedAbsences, with the same three parameters; only
            // the function name and the row type differ.
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            var subSystemParameter = subSystem.HasValue ?
                new ObjectParameter("subSystem", subSystem) :
                new ObjectParameter("subSystem", typeof(int));
    
            var dateParameter = date.HasValue ?
                new ObjectParameter("date", date) :
                new ObjectParameter("date", typeof(System.DateTime));
    
            // Because the query is deferred, it has to be enumerated while this context is still
            // open; enumerating it after the context is disposed throws.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetAllowedProjects_Result>("[TIMECARDEntities].[fctGetAllowedProjects](@personId, @subSystem, @date)", personIdParameter, subSystemParameter, dateParameter);
        }

        /// <summary>
        /// Projects (p*) with their work operations (w*) a person may book in a subsystem on a day.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetAllowedWorkoperationsAndProjects")]
        public virtual IQueryable<fctGetAllowedWorkoperationsAndProjects_Result> fctGetAllowedWorkoperationsAndProjects(Nullable<int> personId, Nullable<int> subSystem, Nullable<System.DateTime> date)
        {
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            var subSystemParameter = subSystem.HasValue ?
                new ObjectParameter("subSystem", subSystem) :
                new ObjectParameter("subSystem", typeof(int));
    
            // As in the two functions above, a null date is sent as a typed NULL.
            var dateParameter = date.HasValue ?
                new ObjectParameter("date", date) :
                new ObjectParameter("date", typeof(System.DateTime));
    
            // Composable like the two functions above, so filters such as on pActive or wDeleted
            // can be added to the IQueryable and then run in the database instead of in memory.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetAllowedWorkoperationsAndProjects_Result>("[TIMECARDEntities].[fctGetAllowedWorkoperationsAndProjects](@personId, @subSystem, @date)", personIdParameter, subSystemParameter, dateParameter);
        }

        /// <summary>
        /// 1 for a user who may log in; -1 wrong password, -2 unknown user, -3 outside the valid dates, -4 locked.
        /// </summary>
        public virtual ObjectResult<Nullable<int>> uspGetUserLoginState(string userName, string password, Nullable<bool> withToken)
        {
            // Strings are checked against null only, so an empty userName or password is sent as
            // an empty string, while null is sent as NULL.
            var userNameParameter = userName != null ?
                new ObjectParameter("userName", userName) :
                new ObjectParameter("userName", typeof(string));
    
            var passwordParameter = password != null ?
                new ObjectParameter("password", password) :
                new ObjectParameter("password", typeof(string));
    
            var withTokenParameter = withToken.HasValue ?
                new ObjectParameter("withToken", withToken) :
                new ObjectParameter("withToken", typeof(bool));
    
            // The result is a one-pass ObjectResult<int?>; reading the code means taking its first
            // element, and an empty result or a null element is none of the listed codes.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<Nullable<int>>("uspGetUserLoginState", userNameParameter, passwordParameter, withTokenParameter);
        }

        /// <summary>
        /// Records an access-control alarm of an access point.
        /// </summary>
        public virtual int uspGenerateACAlaram(Nullable<int> refAccess, Nullable<int> refPerson, string cardNo, Nullable<System.DateTime> datetime, Nullable<int> reason, Nullable<int> refSubDevice)
        {
            // refPerson and cardNo may each be null independently and then reach the procedure as
            // NULL.
            var refAccessParameter = refAccess.HasValue ?
                new ObjectParameter("refAccess", refAccess) :
                new ObjectParameter("refAccess", typeof(int));
    
            var refPersonParameter = refPerson.HasValue ?
                new ObjectParameter("refPerson", refPerson) :
                new ObjectParameter("refPerson", typeof(int));
    
            var cardNoParameter = cardNo != null ?
                new ObjectParameter("cardNo", cardNo) :
                new ObjectParameter("cardNo", typeof(string));
    
            var datetimeParameter = datetime.HasValue ?
                new ObjectParameter("datetime", datetime) :
                new ObjectParameter("datetime", typeof(System.DateTime));
    
            var reasonParameter = reason.HasValue ?
                new ObjectParameter("reason", reason) :
                new ObjectParameter("reason", typeof(int));
    
            var refSubDeviceParameter = refSubDevice.HasValue ?
                new ObjectParameter("refSubDevice", refSubDevice) :
                new ObjectParameter("refSubDevice", typeof(int));
    
            // The non-generic ExecuteFunction runs the procedure right away and returns the number
            // of affected rows as ADO.NET reports it, not a value computed by the procedure.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspGenerateACAlaram", refAccessParameter, refPersonParameter, cardNoParameter, datetimeParameter, reasonParameter, refSubDeviceParameter);
        }

        /// <summary>
        /// Queues the alarm mail of the access control.
        /// </summary>
        public virtual int uspSendACAlaram(string subject, string text, Nullable<int> refPerson, Nullable<System.DateTime> datetime)
        {
            // subject and text are handed on unchanged; no encoding or length limit is applied on
            // this side.
            var subjectParameter = subject != null ?
                new ObjectParameter("subject", subject) :
                new ObjectParameter("subject", typeof(string));
    
            var textParameter = text != null ?
                new ObjectParameter("text", text) :
                new ObjectParameter("text", typeof(string));
    
            var refPersonParameter = refPerson.HasValue ?
                new ObjectParameter("refPerson", refPerson) :
                new ObjectParameter("refPerson", typeof(int));
    
            var datetimeParameter = datetime.HasValue ?
                new ObjectParameter("datetime", datetime) :
                new ObjectParameter("datetime", typeof(System.DateTime));
    
            // Runs at once and returns the affected-row count like the other non-generic calls.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspSendACAlaram", subjectParameter, textParameter, refPersonParameter, datetimeParameter);
        }

        /// <summary>
        /// Whether a card may pass an access point at a time (accessAllowed: 1 yes).
        /// </summary>
        public virtual int uspHasAccessForCardNo(Nullable<int> refAccess, string cardNo, Nullable<System.DateTime> datetime, Nullable<bool> withBooking, ObjectParameter accessAllowed)
        {
            var refAccessParameter = refAccess.HasValue ?
                new ObjectParameter("refAccess", refAccess) :
                new ObjectParameter("refAccess", typeof(int));
    
            var cardNoParameter = cardNo != null ?
                new ObjectParameter("cardNo", cardNo) :
                new ObjectParameter("cardNo", typeof(string));
    
            var datetimeParameter = datetime.HasValue ?
                new ObjectParameter("datetime", datetime) :
                new ObjectParameter("datetime", typeof(System.DateTime));
    
            // withBooking is forwarded as a nullable bool, so null reaches the procedure as NULL
            // rather than false.
            var withBookingParameter = withBooking.HasValue ?
                new ObjectParameter("withBooking", withBooking) :
                new ObjectParameter("withBooking", typeof(bool));
    
            // accessAllowed is not created here: the caller passes an ObjectParameter named
            // accessAllowed with the matching type and reads its Value after the call returns. Its
            // name must match the procedure's output parameter, and Value stays null if the
            // procedure sets nothing.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspHasAccessForCardNo", refAccessParameter, cardNoParameter, datetimeParameter, withBookingParameter, accessAllowed);
        }

        /// <summary>
        /// Whether a person may book at a device (allowed).
        /// </summary>
        public virtual int uspIsPersonAllowedOnDevice(Nullable<int> refPerson, Nullable<int> refDevice, Nullable<System.DateTime> datetime, ObjectParameter allowed)
        {
            var refPersonParameter = refPerson.HasValue ?
                new ObjectParameter("refPerson", refPerson) :
                new ObjectParameter("refPerson", typeof(int));
    
            var refDeviceParameter = refDevice.HasValue ?
                new ObjectParameter("refDevice", refDevice) :
                new ObjectParameter("refDevice", typeof(int));
    
            var datetimeParameter = datetime.HasValue ?
                new ObjectParameter("datetime", datetime) :
                new ObjectParameter("datetime", typeof(System.DateTime));
    
            // Same output pattern as uspHasAccessForCardNo: the answer arrives in the Value of the
            // caller's allowed parameter, and the int returned is only the affected-row count.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspIsPersonAllowedOnDevice", refPersonParameter, refDeviceParameter, datetimeParameter, allowed);
        }

        /// <summary>
        /// The time type of an absence account for a person (0 days, 1 hours).
        /// </summary>
        public virtual ObjectResult<Nullable<int>> uspIsAbsenceAccountInHours(Nullable<int> personId, Nullable<int> absenceId)
        {
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            var absenceIdParameter = absenceId.HasValue ?
                new ObjectParameter("absenceId", absenceId) :
                new ObjectParameter("absenceId", typeof(int));
    
            // A one-pass result of nullable ints; an empty result or a null element is neither 0
            // nor 1, so the caller must handle that case explicitly.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<Nullable<int>>("uspIsAbsenceAccountInHours", personIdParameter, absenceIdParameter);
        }

        /// <summary>
        /// Who of the persons a person may see is present or absent.
        /// </summary>
        public virtual ObjectResult<uspGetAbsencePresenceForPerson_Result> uspGetAbsencePresenceForPerson(Nullable<int> personId, Nullable<bool> viewAll, Nullable<bool> viewGroup, Nullable<bool> onlyPresent, Nullable<System.DateTime> date)
        {
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            // viewAll, viewGroup and onlyPresent are three separate nullable flags; each null is
            // sent as NULL, not as false.
            var viewAllParameter = viewAll.HasValue ?
                new ObjectParameter("viewAll", viewAll) :
                new ObjectParameter("viewAll", typeof(bool));
    
            var viewGroupParameter = viewGroup.HasValue ?
                new ObjectParameter("viewGroup", viewGroup) :
                new ObjectParameter("viewGroup", typeof(bool));
    
            var onlyPresentParameter = onlyPresent.HasValue ?
                new ObjectParameter("onlyPresent", onlyPresent) :
                new ObjectParameter("onlyPresent", typeof(bool));
    
            var dateParameter = date.HasValue ?
                new ObjectParameter("date", date) :
                new ObjectParameter("date", typeof(System.DateTime));
    
            // Rows map to uspGetAbsencePresenceForPerson_Result by column name; a NULL personID in
            // a row makes the read throw, since that property is not nullable.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetAbsencePresenceForPerson_Result>("uspGetAbsencePresenceForPerson", personIdParameter, viewAllParameter, viewGroupParameter, onlyPresentParameter, dateParameter);
        }

        /// <summary>
        /// Creates or updates the user (and its login) of a person.
        /// </summary>
        public virtual int uspAddOrUpdateUser(Nullable<int> refPerson, string userName, string password, string domainUserName, Nullable<System.DateTime> validFrom, Nullable<System.DateTime> validTo, Nullable<bool> passwordReseted, Nullable<bool> webClient, Nullable<bool> app, Nullable<int> refUserProfile, Nullable<int> refUserProfileElevated, Nullable<bool> withLogin)
        {
            var refPersonParameter = refPerson.HasValue ?
                new ObjectParameter("refPerson", refPerson) :
                new ObjectParameter("refPerson", typeof(int));
    
            var userNameParameter = userName != null ?
                new ObjectParameter("userName", userName) :
                new ObjectParameter("userName", typeof(string));
    
            // password and domainUserName are passed on as given, and each null one is sent as
            // NULL.
            var passwordParameter = password != null ?
                new ObjectParameter("password", password) :
                new ObjectParameter("password", typeof(string));
    
            var domainUserNameParameter = domainUserName != null ?
                new ObjectParameter("domainUserName", domainUserName) :
                new ObjectParameter("domainUserName", typeof(string));
    
            var validFromParameter = validFrom.HasValue ?
                new ObjectParameter("validFrom", validFrom) :
                new ObjectParameter("validFrom", typeof(System.DateTime));
    
            var validToParameter = validTo.HasValue ?
                new ObjectParameter("validTo", validTo) :
                new ObjectParameter("validTo", typeof(System.DateTime));
    
            // passwordReseted, webClient and app are three separate nullable flags, each of which
            // reaches the procedure as NULL when not given.
            var passwordResetedParameter = passwordReseted.HasValue ?
                new ObjectParameter("passwordReseted", passwordReseted) :
                new ObjectParameter("passwordReseted", typeof(bool));
    
            var webClientParameter = webClient.HasValue ?
                new ObjectParameter("webClient", webClient) :
                new ObjectParameter("webClient", typeof(bool));
    
            var appParameter = app.HasValue ?
                new ObjectParameter("app", app) :
                new ObjectParameter("app", typeof(bool));
    
            // refUserProfile and refUserProfileElevated are two independent ids; either may be
            // null.
            var refUserProfileParameter = refUserProfile.HasValue ?
                new ObjectParameter("refUserProfile", refUserProfile) :
                new ObjectParameter("refUserProfile", typeof(int));
    
            var refUserProfileElevatedParameter = refUserProfileElevated.HasValue ?
                new ObjectParameter("refUserProfileElevated", refUserProfileElevated) :
                new ObjectParameter("refUserProfileElevated", typeof(int));
    
            var withLoginParameter = withLogin.HasValue ?
                new ObjectParameter("withLogin", withLogin) :
                new ObjectParameter("withLogin", typeof(bool));
    
            // Runs at once with all twelve parameters; the int is the affected-row count, not the
            // id of the user.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspAddOrUpdateUser", refPersonParameter, userNameParameter, passwordParameter, domainUserNameParameter, validFromParameter, validToParameter, passwordResetedParameter, webClientParameter, appParameter, refUserProfileParameter, refUserProfileElevatedParameter, withLoginParameter);
        }

        /// <summary>
        /// The supervisors (tblSUPERVISOR ids) that follow a supervisor for a person.
        /// </summary>
        public virtual ObjectResult<Nullable<int>> uspGetSupervisorFrom(Nullable<int> supervisorId, Nullable<int> trecProfileId, Nullable<int> personId, Nullable<bool> onlyFirst)
        {
            var supervisorIdParameter = supervisorId.HasValue ?
                new ObjectParameter("supervisorId", supervisorId) :
                new ObjectParameter("supervisorId", typeof(int));
    
            var trecProfileIdParameter = trecProfileId.HasValue ?
                new ObjectParameter("trecProfileId", trecProfileId) :
                new ObjectParameter("trecProfileId", typeof(int));
    
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            // onlyFirst is forwarded as a nullable bool; null reaches the procedure as NULL.
            var onlyFirstParameter = onlyFirst.HasValue ?
                new ObjectParameter("onlyFirst", onlyFirst) :
                new ObjectParameter("onlyFirst", typeof(bool));
    
            // Returns a one-pass sequence of nullable ids; it may hold several values or none, and
            // any element may be null.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<Nullable<int>>("uspGetSupervisorFrom", supervisorIdParameter, trecProfileIdParameter, personIdParameter, onlyFirstParameter);
        }

        /// <summary>
        /// Creates the notifications of an event for the persons to be told.
        /// </summary>
        public virtual int uspGenerateUserNotifications(Nullable<int> refPerson, Nullable<int> eType, Nullable<int> refObject, string text)
        {
            var refPersonParameter = refPerson.HasValue ?
                new ObjectParameter("refPerson", refPerson) :
                new ObjectParameter("refPerson", typeof(int));
    
            // eType and refObject are passed as plain ints; their meaning is decided by the
            // procedure.
            var eTypeParameter = eType.HasValue ?
                new ObjectParameter("eType", eType) :
                new ObjectParameter("eType", typeof(int));
    
            var refObjectParameter = refObject.HasValue ?
                new ObjectParameter("refObject", refObject) :
                new ObjectParameter("refObject", typeof(int));
    
            var textParameter = text != null ?
                new ObjectParameter("text", text) :
                new ObjectParameter("text", typeof(string));
    
            // Runs the procedure immediately and returns the affected-row count; a null text is
            // sent as NULL.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspGenerateUserNotifications", refPersonParameter, eTypeParameter, refObjectParameter, textParameter);
        }

        /// <summary>
        /// Adds a notification of a notification event for a person and day.
        /// </summary>
        public virtual int uspAddNotification(Nullable<int> eType, Nullable<int> refPerson, Nullable<System.DateTime> date, string text, string text2)
        {
            var eTypeParameter = eType.HasValue ?
                new ObjectParameter("eType", eType) :
                new ObjectParameter("eType", typeof(int));
    
            var refPersonParameter = refPerson.HasValue ?
                new ObjectParameter("refPerson", refPerson) :
                new ObjectParameter("refPerson", typeof(int));
    
            var dateParameter = date.HasValue ?
                new ObjectParameter("date", date) :
                new ObjectParameter("date", typeof(System.DateTime));
    
            var textParameter = text != null ?
                new ObjectParameter("text", text) :
                new ObjectParameter("text", typeof(string));
    
            // text2 is a second string of its own, so either text may be null independently of the
            // other.
            var text2Parameter = text2 != null ?
                new ObjectParameter("text2", text2) :
                new ObjectParameter("text2", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspAddNotification", eTypeParameter, refPersonParameter, dateParameter, textParameter, text2Parameter);
        }

        /// <summary>
        /// Sends the notifications that are due.
        /// </summary>
        public virtual int uspNotifyNotifications()
        {
            // With no parameters, ExecuteFunction gets only the name; the call runs synchronously,
            // so the caller waits until the procedure ends.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspNotifyNotifications");
        }

        /// <summary>
        /// Queues the mail about an eAU error.
        /// </summary>
        public virtual int uspSendeAUErrorMail(string subject, string text, Nullable<System.DateTime> errorDate)
        {
            var subjectParameter = subject != null ?
                new ObjectParameter("subject", subject) :
                new ObjectParameter("subject", typeof(string));
    
            var textParameter = text != null ?
                new ObjectParameter("text", text) :
                new ObjectParameter("text", typeof(string));
    
            // A null errorDate goes to the procedure as NULL.
            var errorDateParameter = errorDate.HasValue ?
                new ObjectParameter("errorDate", errorDate) :
                new ObjectParameter("errorDate", typeof(System.DateTime));
    
            // Returns the affected-row count, like the other procedures that return no rows.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspSendeAUErrorMail", subjectParameter, textParameter, errorDateParameter);
        }

        /// <summary>
        /// Queues a licence mail to the administrators.
        /// </summary>
        public virtual int uspSendLicenceExpiringMail(string subject, string body)
        {
            var subjectParameter = subject != null ?
                new ObjectParameter("subject", subject) :
                new ObjectParameter("subject", typeof(string));
    
            var bodyParameter = body != null ?
                new ObjectParameter("body", body) :
                new ObjectParameter("body", typeof(string));
    
            // subject and body are handed on unchanged; a null one is sent as NULL.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspSendLicenceExpiringMail", subjectParameter, bodyParameter);
        }

        /// <summary>
        /// Deletes an absence application with its history and bookings.
        /// </summary>
        public virtual int uspDeleteAbsAppComplete(Nullable<int> absAppId)
        {
            // A null absAppId is sent as NULL; this method does not check whether the id exists.
            var absAppIdParameter = absAppId.HasValue ?
                new ObjectParameter("absAppId", absAppId) :
                new ObjectParameter("absAppId", typeof(int));
    
            // The procedure changes the database directly, outside SaveChanges, so entities this
            // context already tracks still hold their old values until they are reloaded.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspDeleteAbsAppComplete", absAppIdParameter);
        }

        /// <summary>
        /// Approves an absence application.
        /// </summary>
        public virtual int uspViewAbsAppApprove(Nullable<int> id, Nullable<bool> isSuperAdmin, string description)
        {
            var idParameter = id.HasValue ?
                new ObjectParameter("id", id) :
                new ObjectParameter("id", typeof(int));
    
            // isSuperAdmin is passed as the caller supplies it; this method does not work it out.
            var isSuperAdminParameter = isSuperAdmin.HasValue ?
                new ObjectParameter("isSuperAdmin", isSuperAdmin) :
                new ObjectParameter("isSuperAdmin", typeof(bool));
    
            var descriptionParameter = description != null ?
                new ObjectParameter("description", description) :
                new ObjectParameter("description", typeof(string));
    
            // As with the delete, the procedure's changes are not seen by entities this context
            // already tracks until they are reloaded.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspViewAbsAppApprove", idParameter, isSuperAdminParameter, descriptionParameter);
        }

        /// <summary>
        /// Rejects an absence application.
        /// </summary>
        public virtual int uspViewAbsAppReject(Nullable<int> id, Nullable<bool> isSuperAdmin, string description)
        {
            var idParameter = id.HasValue ?
                new ObjectParameter("id", id) :
                new ObjectParameter("id", typeof(int));
    
            var isSuperAdminParameter = isSuperAdmin.HasValue ?
                new ObjectParameter("isSuperAdmin", isSuperAdmin) :
                new ObjectParameter("isSuperAdmin", typeof(bool));
    
            var descriptionParameter = description != null ?
                new ObjectParameter("description", description) :
                new ObjectParameter("description", typeof(string));
    
            // Takes the same three parameters as uspViewAbsAppApprove and differs only in the
            // procedure it runs.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspViewAbsAppReject", idParameter, isSuperAdminParameter, descriptionParameter);
        }

        /// <summary>
        /// Resets the failed logins of a person's user.
        /// </summary>
        public virtual int uspResetFailCounterForUser(Nullable<int> refPerson)
        {
            var refPersonParameter = refPerson.HasValue ?
                new ObjectParameter("refPerson", refPerson) :
                new ObjectParameter("refPerson", typeof(int));
    
            // Runs at once and returns the affected-row count; a null refPerson is sent as NULL.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspResetFailCounterForUser", refPersonParameter);
        }
    }
}
