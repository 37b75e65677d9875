/*
 * Declares three transfer types. Activity is a Response describing one work operation, Alerts is a
 * table of integer alert codes, and AppData pairs a Person with a username, password reset token
 * and URL.
 */
using System;
using System.Runtime.Serialization;
using Brabenia.TimeCard.TcTerminalServer.Responses;

namespace Brabenia.TimeCard.TcTerminalServer.Data
{
    [Serializable]
    [DataContract]
    public class Activity : Response
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int Number { get; set; }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public bool IsActiv { get; set; }=false;
        
        
        /// <summary>
        /// Number keeps its default 0 here, unlike the entity constructor below, which uses -1 for
        /// a missing number.
        /// </summary>
        public Activity(int id, string name)
        {
            this.Id = id;
            this.Name = name;
        }

        /// <summary>
        /// Leaves Id and Number at 0 and sets Name to an empty string rather than null.
        /// </summary>
        public Activity()
        {
            Name = string.Empty;
        }

        public Activity(EntityFramework.tblWORK_OPERATIONS act)
        {
            Name = act.Name;
            // A null Number on the entity becomes -1; for example, an operation with Number 7
            // gives 7 and one without a number gives -1.
            Number = act.Number.HasValue? act.Number.Value : -1;
            IsActiv = act.Active;
            Id = act.Id;

        }
    }



     [DataContract]
    public class Alerts
    {
        public Alerts()
        {
        }

        /// <summary>
        /// Fixed codes grouped in the ranges 20 to 26, 30 to 32 and 37 to 46. Being static they
        /// belong to the type, and an Alerts instance holds no data.
        /// </summary>
        public static readonly int RC_MSG_DEVICE_OPEN = 20;
        public static readonly int RC_MSG_DEVICE_CLOSE = 21;
        public static readonly int RC_MSG_EXT_SENSEOR_FAIL = 22;
        public static readonly int RC_MSG_EXT_SENSEOR_KURZ = 23;
        public static readonly int RC_MSG_EXT_SENSEOR_OK = 24;
        public static readonly int RC_MSG_TUER_OFFEN_ERR = 25;
        public static readonly int RC_MSG_TUER_FREIGABE_ERR = 26;


        public static readonly int RC_MSG_APP_CLOSE = 30;
        public static readonly int RC_MSG_TUER_OFFEN = 31;
        public static readonly int RC_MSG_TUER_ZU = 32;


        public static readonly int RC_MSG_ACCESS_HW_UPDATE_OK = 37;
        public static readonly int RC_MSG_ACCESS_HW_UPDATE_FAIL = 38;
        public static readonly int RC_MSG_ACCESS_DATA_UPDATE_OK = 39;
        public static readonly int RC_MSG_ACCESS_DATA_UPDATE_FAIL = 40;
        public static readonly int RC_MSG_ACCESS_DATA_OLD = 41;

        public static readonly int RC_MSG_ACCESS_HW_CONNECTED = 42;
        public static readonly int RC_MSG_ACCESS_HW_DISCONNECTED = 43;

        public static readonly int RC_MSG_APP_UPDATE_OK = 44;
        public static readonly int RC_MSG_APP_UPDATE_FAIL = 45;
        public static readonly int RC_MSG_APP_RESTART = 46;
    }


    [DataContract]
    public sealed class AppData
    {
        public AppData()
        {
        }

        [DataMember]
        public Person Person { get; set; }
        [DataMember]
        public string Username { get; set; }

        [DataMember]
        public string PasswordResetToken { get; set; }

        [DataMember]
        public string Url { get; set; }
    }
}
