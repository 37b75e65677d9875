using System;

namespace Brabenia.TimeCard.EntityFramework
{
    /// <summary>
    /// Enum der Typen von Zeit-Meldungen: Stunden freie Eintragung, halber TAg, ganzer Tag, Sollzeit - RC geändert.
    /// </summary>
    public partial class eAbsAppTimeType
    {
        /// <summary>
        /// Numeric values of the time types; fields are properties, not enum constants.
        /// </summary>
        public int Manual { get; set; }
        public int HalfDay { get; set; }
        public int FullTime { get; set; }
        public int TargetTime { get; set; }
    }
}
