using System;
using System.Runtime.Serialization;

namespace Brabenia.TimeCard.TcTerminalServer.Data
{
    /// <summary>
    /// Klassendeklaration Mail, enthält Informationen wie Header, Text, Zeitstempel, ID, Read
    /// </summary>
    [DataContract]
    public sealed class Mail
    {
        [DataMember]
        public string Header { get; set; }
        [DataMember]
        public string TimeStamp { get; set; }
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public bool Read { get; set; }
        [DataMember]
        public string Text { get; set; }      
        public Mail() { }
        /// <summary>
        /// Returns this same object, not a copy.
        /// </summary>
        public Mail Instance
        {
            get
            {
                return this;
            }
        }
        /// <summary>
        /// Mail-Konstruktor
        /// </summary>
        /// <param name="betreff">Betreff</param>
        /// <param name="erstellZeit"> Zeit der Erstellung</param>
        /// <param name="ID"> DB ID für die E-Mail\Notification</param>
        /// <param name="read">Notification wurde bereits gelesen</param>
        /// <param name="text"> Text der Notification</param>
        public Mail(string betreff, DateTimeOffset erstellZeit, int ID, bool read, string text)
        {
            this.Header = betreff;
            // Time is stored as text, for example 05.03.2024 14:30, and cannot be parsed back
            // here.
            this.TimeStamp = erstellZeit.ToString("dd.MM.yyyy HH:mm");
            this.Id = ID;
            this.Read = read;
            this.Text = text;
        }
    }
}
