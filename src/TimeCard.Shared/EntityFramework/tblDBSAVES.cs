/*
 * Holds one saved path with its creation time, a version string and an optional deletion time that
 * stays null until it is set.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public partial class tblDBSAVES
    {
        public int Id { get; set; }
        public string Path { get; set; }
        public System.DateTime Created { get; set; }
        public Nullable<System.DateTime> Delete { get; set; }
        public string Version { get; set; }
    }
}
