using System;
using System.Data.Entity;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Brabenia.TimeCard.EntityFramework
{
    /// <summary>
    /// Info-Table about running exports for external purposes.
    /// </summary>
    public class tblWAGEEXPORTFILES
    {
        /// <summary>
        /// Key of one export run; FileName, ExportMonth and Client are plain strings with no link
        /// to a profile record, so the profile is only tied by LohnProfileName.
        /// </summary>
        public int Id { get; set; }
        public string LohnProfileName { get; set; }
        public System.DateTime Created { get; set; }
        public string FileType { get; set; }
        /// <summary>
        /// None = 0, 
        /// VersionIntegralGehaltssysteme = 1,
        /// VersionDatevLoga = 2,
        /// VersionKOSTOfuerMCSformat1DC = 3,
        /// VersionKOSTOKOXformat2DBF = 4,
        /// VersionKOSTOfuerMCSformat3COMMA = 5,
        /// VersionGuentnerBeratung = 6,
        /// VersionGuentnerOnlineBeratung = 7
        /// </summary>
        public string ExportType { get; set; }
        /// <summary>
        /// Kept as a string, so the month format is set by whatever writes the row, not by this
        /// class.
        /// </summary>
        public string ExportMonth { get; set; }
        public string Client { get; set; }
        /// <summary>
        ///  If is ready exported, no other Export is allowed.
        /// </summary>
        public bool ExportNotAllowed { get; set; }
        public string FileName { get; set; }
    }
}
