/*
 * Holds file attachment metadata: name, description, type codes, creation time, uploader name and
 * an optional size. Linked persons and illness states sit in collections that start empty.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    
    public partial class tblFILEATTACHMENT
    {
        public tblFILEATTACHMENT()
        {
            this.tblPERSON = new HashSet<tblPERSON>();
            this.ltblILLNESS_STATE = new HashSet<ltblILLNESS_STATE>();
        }
    
        public int Id { get; set; }
        public string Filename { get; set; }
        public string Description { get; set; }
        public int eMimeType { get; set; }
        public int eDocumentType { get; set; }
        public System.DateTime CreateDate { get; set; }
        /// <summary>
        /// As a nullable int, FileSize tops out at 2,147,483,647, and null means no size is
        /// recorded.
        /// </summary>
        public Nullable<int> FileSize { get; set; }
        public string UploadingUser { get; set; }
    
        public virtual ICollection<tblPERSON> tblPERSON { get; set; }
        public virtual ICollection<ltblILLNESS_STATE> ltblILLNESS_STATE { get; set; }
    }
}
