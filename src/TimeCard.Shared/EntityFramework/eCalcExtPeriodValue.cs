using System;

namespace Brabenia.TimeCard.EntityFramework
{
    /// <summary>
    /// Enum der Berechnungsstatus intern und extern einer Gruppe.
    /// </summary>
    public partial class eCalcExtPeriodValue
    {
        /// <summary>
        /// Numeric values of the group calculation states named in the summary.
        /// </summary>
        public int Total { get; set; }
        public int Calculated { get; set; }
        public int Different { get; set; }
        public int Threshold { get; set; }
        public int ThresholdDiff { get; set; }
        public int DifferentLower { get; set; }
    }
}
