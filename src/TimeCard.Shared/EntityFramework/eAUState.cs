using System;

namespace Brabenia.TimeCard.EntityFramework
{
    /// <summary>
    /// Enum des Arbeitsunfähigkeitsstatus. RC finished.
    /// </summary>
    public partial class eAUState
    {
        /// <summary>
        /// Numeric values of the incapacity states listed in the summary.
        /// </summary>
        public int AUNotRequired { get; set; }
        public int AUAvailable { get; set; }
        public int AUNotAvailable { get; set; }
    }

}
