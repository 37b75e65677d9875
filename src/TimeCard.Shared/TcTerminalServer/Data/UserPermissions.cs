/*
 * The permission flags of one user profile for one function, copied from an
 * ltblUSERPROFILE_FUNCTION row.
 */
using Brabenia.TimeCard.EntityFramework;
using System;
using System.Runtime.Serialization;

namespace Brabenia.TimeCard.TcTerminalServer.Data
{
    [System.Serializable,DataContract]
    public class UserPermissions
    {
        [DataMember]
        public int RefUserProfile { get; set; }

        [DataMember]
        public int RefFunction { get; set; }

        [DataMember]
        public bool CanInsert { get; set; }

        [DataMember]
        public bool CanUpdate { get; set; }

        [DataMember]
        public bool CanDelete { get; set; }

        [DataMember]
        public bool CanSelect { get; set; }

        [DataMember]
        public bool OnlySelfEntries { get; set; }

        /// <summary>
        /// A null nullable flag becomes false, so a missing entry denies that operation, and
        /// OnlySelfEntries is copied as is. A null row throws NullReferenceException. With no
        /// parameterless constructor, instances come from this constructor or from a serializer.
        /// </summary>
        public UserPermissions(ltblUSERPROFILE_FUNCTION userProfileFunktion)
        {
            this.RefUserProfile = userProfileFunktion.refUserProfile;
            this.RefFunction = userProfileFunktion.refFunction;
            this.CanInsert = null != userProfileFunktion.CanInsert ? userProfileFunktion.CanInsert.Value : false;
            this.CanUpdate = null != userProfileFunktion.CanUpdate ? userProfileFunktion.CanUpdate.Value : false;
            this.CanDelete = null != userProfileFunktion.CanDelete ? userProfileFunktion.CanDelete.Value : false;
            this.CanSelect = null != userProfileFunktion.CanSelect ? userProfileFunktion.CanSelect.Value : false;
            this.OnlySelfEntries = userProfileFunktion.OnlySelfEntries;
        }
    }
}
