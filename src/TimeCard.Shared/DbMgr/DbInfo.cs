/*
 * Holds summary facts about a database, such as its name, version, size, file count and creation
 * time. ToString formats the size in MB together with the file count and creation time.
 */
using System;
using System.Data.SqlClient;
using Microsoft.SqlServer.Management.Smo;

namespace Brabenia.TimeCard.DbMgr
{
    public class DbInfo
    {
        public string Name { get; set; }
        public Version DatabaseVersion { get; set; }
        public int Size { get; set; }
        public int Files { get; set; }
        public string CreationDateTime { get; set; }

        public override string ToString()
        {
            return String.Format("Size: {0} MB, Files: {1}, Created: {2}", Size, Files, CreationDateTime);
        }
    }
}
