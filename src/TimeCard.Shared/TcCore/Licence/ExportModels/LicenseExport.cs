/*
 * Bundles license rows and their tokens as one object, which LicenseExportUtils writes to and
 * reads from JSON.
 */
using Brabenia.TimeCard.EntityFramework;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TcCore.Licence.ExportModels
{
    [DataContract]
    public class LicenseExport
    {
        [DataMember]
        public List<tblLICENSE> Licence { get; set; }

        [DataMember]
        public List<tblLICENSETOKEN> Token { get; set; }
    }
}
