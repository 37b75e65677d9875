/*
 * Combines personal details (names, birthday, image, personal number) with employment dates and
 * license flags for one person in a flat row.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewEMPLOYEE
        {
            /// <summary>
            /// pID, Id and refPerson are three separate int columns; none is derived from another
            /// here.
            /// </summary>
            public int pID { get; set; }
            public Nullable<System.DateTime> Birthday { get; set; }
            public string Birthname { get; set; }
            public string Firstname { get; set; }
            /// <summary>
            /// Image is a byte array, so it may be null and is shared by reference with any code
            /// that holds the same array.
            /// </summary>
            public byte[] Image { get; set; }
            public string NameAffix { get; set; }
            public string NamePrefix { get; set; }
            public Nullable<long> PersonalNo { get; set; }
            public Nullable<int> Sex { get; set; }
            public string Surname { get; set; }
            public string Title { get; set; }
            public int Id { get; set; }
            public System.DateTime DateOfEntry { get; set; }
            /// <summary>
            /// DateOfTermination is nullable, so an open employment reads as null; nothing checks
            /// it against DateOfEntry.
            /// </summary>
            public Nullable<System.DateTime> DateOfTermination { get; set; }
            public System.DateTime RecordingBegin { get; set; }
            public int refPerson { get; set; }
            /// <summary>
            /// Each license flag is an independent bool defaulting to false.
            /// </summary>
            public bool UseEAULicense { get; set; }
            public bool UseEmployeeLicense { get; set; }
            public bool UseWageLicence { get; set; }
        }
    
}
