/*
 * A plain data shape pairing a user profile with one function, giving its name, number, licence
 * type, nullable insert, update, delete and select rights, and an own-entries flag.
 */
using Newtonsoft.Json;

using NLog;

namespace Brabenia.TimeCard.EntityFramework
{
    public class viewUSERPROFILE_FUNCTION
    {
        public int UserProfileId { get; set; }

        public int FunctionId { get; set; }

        public string Name { get; set; }

        public int No { get; set; }

        public int LicenceType { get; set; }

        public bool? CanInsert { get; set; }

        public bool? CanUpdate { get; set; }

        public bool? CanDelete { get; set; }

        public bool? CanSelect { get; set; }

        public bool OnlySelfEntries { get; set; }
    }
}
