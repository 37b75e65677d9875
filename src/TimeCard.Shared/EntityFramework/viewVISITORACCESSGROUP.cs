/*
 * A plain data shape for an access group: id, name, byte level, access type, description, and two
 * flags for visitor use and generation.
 */
using Newtonsoft.Json;

using NLog;
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
    public class viewVISITORACCESSGROUP
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public byte Level { get; set; }

        public string AccessType { get; set; }

        public string Description { get; set; }
        public bool FreeForVisitors { get; set; }
        public bool Generated { get; set; }
    }
}
