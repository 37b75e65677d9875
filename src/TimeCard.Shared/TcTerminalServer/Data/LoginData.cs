/*
 * Holds a username, a password and a server path together. ToString joins them with single spaces,
 * and the string constructor splits that form back apart.
 */
using Brabenia.TimeCard.TerminalServer.Models.Terminal;
using System;
using System.Runtime.Serialization;

namespace Brabenia.TimeCard.TcTerminalServer.Data
{
    [DataContract]
    public class LoginData
    {
        [DataMember]
        public string Username;
        [DataMember]
        public string Password;
        [DataMember]
        public string ServerPath;

        public LoginData()
        {
        }

        /// <summary>
        /// Splits on single spaces and assigns parts 0 to 2 in order; an empty part leaves its
        /// field null, and parts beyond the third are ignored. Null input or fewer than three parts
        /// throw inside the try and are swallowed, so the fields set so far are kept; "user secret"
        /// sets Username and Password and leaves ServerPath null.
        /// </summary>
        public LoginData(string data)
        {
            try
            {
                string[] separatedData = data.Split(' ');
                if (!separatedData[0].Equals(string.Empty))
                    this.Username = separatedData[0];
                if (!separatedData[1].Equals(string.Empty))
                    this.Password = separatedData[1];
                if (!separatedData[2].Equals(string.Empty))
                    this.ServerPath = separatedData[2];
            }
            catch(Exception) { }
        }

        public LoginData(string username, string password, string serverpath)
        {
            this.Username = username;
            this.Password = password;
            this.ServerPath = serverpath;
        }

        /// <summary>
        /// A null field becomes an empty part, which the string constructor reads back as null;
        /// values that contain spaces do not survive the round trip.
        /// </summary>
        public override string ToString()
        {
            return this.Username + " " + this.Password + " " + this.ServerPath;
        }
    }
}
