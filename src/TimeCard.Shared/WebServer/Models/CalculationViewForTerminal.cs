using Brabenia.TimeCard.Core.UtilityClasses;
using Brabenia.TimeCard.EntityFramework;

namespace Brabenia.TimeCard.WebServer.Models
{

    /// <summary>
    /// Reduziert den Rückgabetyp des CalculationView auf die wesentlichen Infos, um Performanceund Datenvolumen zu reduzieren
    /// </summary>
    public class CalculationViewForTerminal : CalculationView
    {
        /// <summary>
        /// Adds the two type enums so the terminal can classify an account without loading its
        /// template.
        /// </summary>
        public CalculationType CalcType { get; set; }
        public CalculationTargetType CalcTargetType { get; set; }
    }
}
