using System;

namespace Brabenia.TimeCard.EntityFramework
{
    /// <summary>
    /// Enum der Typen von Aktionen, die eine Person für seine AntragsMeldung setzen kann - RC geändert.
    /// </summary>
    public partial class eAbsAppActionType
    {
        /// <summary>
        /// Each property holds the numeric value of one action type rather than a C# enum member.
        /// </summary>
        public int Created { get; set; }
        public int Edited { get; set; }
        public int Rejected { get; set; }
        public int Approved { get; set; }
        public int Canceled { get; set; }
        public int ResetQueue { get; set; }
    }
}
