/*
 * A plain data shape for a permission with id, name, description, and the same two visitor-use and
 * generation flags.
 */
using Newtonsoft.Json;

using NLog;
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
    public class viewVISITORPERMISSION
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool FreeForVisitors { get; set; }

        public bool Generated { get; set; }
    }
}
