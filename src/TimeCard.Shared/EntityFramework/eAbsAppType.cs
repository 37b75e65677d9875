using System;

namespace Brabenia.TimeCard.EntityFramework
{
    /// <summary>
    /// Enum für die Typen einer Antragsmeldung: neu vor Bearbeitung, geändert vor Bestätigung, storniert vor Bestätigiung - RC geändert.
    /// </summary>
    public partial class eAbsAppType
    {
        /// <summary>
        /// Numeric values of the request types named in the summary.
        /// </summary>
        public int Creation { get; set; }
        public int Modification { get; set; }
        public int Cancelation { get; set; }
    }
}
