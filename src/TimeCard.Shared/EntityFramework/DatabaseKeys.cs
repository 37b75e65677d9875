/*
 * Supplies two fixed key strings through one static shared instance, so callers read them as
 * DatabaseKeys.tblSYSTEM_STATE_KEYS.ISRUNNINGKEYVALUE without creating objects.
 */
using Newtonsoft.Json;

using System;

namespace Brabenia.TimeCard.EntityFramework
{
    public class DatabaseKeys
    {
        public DatabaseKeys()
        {
        }

        public static tblSYSTEM_STATE_KEYS tblSYSTEM_STATE_KEYS = new tblSYSTEM_STATE_KEYS();
    }

    public class tblSYSTEM_STATE_KEYS
    {
        public readonly String ISRECYKLINGKEYVALUE = "ServerIsRecyclingTimeStamp";

        public readonly String ISRUNNINGKEYVALUE = "ServerIsRuningTimeStamp";
    }
}
