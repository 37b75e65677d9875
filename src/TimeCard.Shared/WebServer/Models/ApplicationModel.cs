using System;
using System.Collections.Generic;
using Brabenia.TimeCard.EntityFramework;

namespace Brabenia.TimeCard.WebServer.Models
{
    /// <summary>
    /// One application (absence or, with a negative AppId, correction) as the application lists
    /// of AbsenceApplicationView gather it before they build their views.
    /// </summary>
    public class ApplicationModel
    {
        public int AppId { get; set; }
        public int DetailsId { get; set; }
        /// <summary>The action type of the last history entry of a correction application.</summary>
        public int AppType { get; set; }
        public int PersonNo { get; set; }
        public string PersonName { get; set; }
        public string PersonNameSort { get; set; }
        public int AbsenceId { get; set; }
        public string AbsenceName { get; set; }
        public DateTime Begin { get; set; }
        public DateTime End { get; set; }
        /// <summary>The kind of the application (new, change, cancellation).</summary>
        public int Type { get; set; }
        public int QueueNo { get; set; }
        /// <summary>The action type of the last history entry (created, edited, rejected, approved ...).</summary>
        public int HistoryTyp { get; set; }
        public bool Finished { get; set; }
        public int Duration { get; set; }
        public bool isChangable { get; set; }
    }

    /// <summary>
    /// One booking of an absence application (temporary while it waits for approval), as
    /// AbsenceApplicationView counts and shows them.
    /// </summary>
    public class ApplicationBookingModel
    {
        /// <summary>The day of the booking.</summary>
        public DateTime AbsAppDays { get; set; }
        /// <summary>The colour of the absence.</summary>
        public int RGB { get; set; }
        /// <summary>True for the temporary bookings of an application not yet approved.</summary>
        public bool temp { get; set; }
        /// <summary>The duration state (1 seconds, 2 percent, 3 half day, 4 full day).</summary>
        public int typ { get; set; }
        /// <summary>The duration in seconds of a booking of duration state 1.</summary>
        public int duration { get; set; }
        /// <summary>The start time of a booking of duration state 1.</summary>
        public TimeSpan? starttime { get; set; }
    }

    /// <summary>An absence application (its last history entry) with its applicant and absence.</summary>
    public class ApplicationDataBaseCancelation
    {
        public viewABSAPP_LAST_HISTORY Application { get; set; }
        public tblPERSON Person { get; set; }
        public tblABSENCE Absence { get; set; }
    }

    /// <summary>An absence application (its last history entry) with its applicant and absence.</summary>
    public class ApplicationDataBaseModification
    {
        public viewABSAPP_LAST_HISTORY Application { get; set; }
        public tblPERSON Person { get; set; }
        public tblABSENCE Absence { get; set; }
    }

    /// <summary>An absence application (its last history entry) with its applicant and absence.</summary>
    public class ApplicationDataBaseChange
    {
        public viewABSAPP_LAST_HISTORY Application { get; set; }
        public tblPERSON Person { get; set; }
        public tblABSENCE Absence { get; set; }
    }

    /// <summary>Two application models are the same application when their AppId is the same.</summary>
    public class ComparerApplicationModel : IEqualityComparer<ApplicationModel>
    {
        public bool Equals(ApplicationModel x, ApplicationModel y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x == null || y == null)
                return false;
            return x.AppId == y.AppId;
        }

        public int GetHashCode(ApplicationModel obj)
        {
            return obj == null ? 0 : obj.AppId.GetHashCode();
        }
    }
}
