using System;
using System.Data.Entity;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;

namespace Brabenia.TimeCard.EntityFramework
{
    public class tblWAGEEXPORTPARAMETER
    {
        /// <summary>
        /// Navigation sets start empty so new rows can have links added before saving without a
        /// null check.
        /// </summary>
        public tblWAGEEXPORTPARAMETER()
        {
            this.ltblWAGEEXPORT_ABSENCE = new HashSet<ltblWAGEEXPORT_ABSENCE>();
            this.ltblWAGEEXPORT_CALCULATION = new HashSet<ltblWAGEEXPORT_CALCULATION>();
        }
    
        public int Id { get; set; }
        /// <summary>
        /// Foreign key to tblWAGEEXPORTPROFILE; it must match the Id of the navigation property
        /// below, or saving the link fails.
        /// </summary>
        public int refWageExportProfile { get; set; }
        /// <summary>
        /// empty or null if not used
        /// </summary>
        public string Lohnartnummer { get; set; }
        /// <summary>
        /// empty or null if not used
        /// </summary>
        public string Bearbeitungsschluessel { get; set; }
        /// <summary>
        /// empty or null if not used
        /// </summary>
        public string Ausfallschluessel { get; set; }
        /// <summary>
        /// empty or null if not used
        /// </summary>
        public string Kostenstelle { get; set; }
        /// <summary>
        /// -1, 0 or empty (free field)
        /// </summary>
        public int WageExportType { get; set; }
        /// <summary>
        ///  1 to use positive for absence and 2 to convert flexi-/attendance-time amount.
        /// </summary>
        public Nullable<int> WageExportTimeType { get; set; }
        /// <summary>
        ///  only used if wageExportType = 0
        /// </summary>
        public Nullable<int> TestReportFieldID { get; set; }
        /// <summary>
        /// Inactive parameters stay stored; the flag only marks them, it does not remove their
        /// absence or calculation links.
        /// </summary>
        public bool WageExportActive { get; set; }
        /// <summary>
        /// Reverses the sign of exported values; combined with WageExportTimeType it decides
        /// whether absence amounts leave as positive or negative numbers.
        /// </summary>
        public bool InvertExportValues { get; set; }
        /// <summary>
        /// This flag indicates if the export values must be increased with a additional day for the case export period is equal the end of the month
        /// </summary>
        public bool ExportLastMonth { get; set; }
        /// <summary>
        ///  this text show where this Lohnart-Setting need 
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        ///  show the wage parameter only for the test report without export
        /// </summary>
        public Nullable<bool> OnlyForTestReport { get; set; }
    
        /// <summary>
        /// Link rows to absences and calculations that feed this parameter; an empty set means no
        /// source is attached.
        /// </summary>
        public virtual ICollection<ltblWAGEEXPORT_ABSENCE> ltblWAGEEXPORT_ABSENCE { get; set; }
        public virtual ICollection<ltblWAGEEXPORT_CALCULATION> ltblWAGEEXPORT_CALCULATION { get; set; }
        public virtual tblWAGEEXPORTPROFILE tblWAGEEXPORTPROFILE { get; set; }
    }
}
