/*
 * A worker entry for terminal lists, holding attendance, department and last booking data.
 */
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.TcTerminalServer;
using System;
using System.Runtime.Serialization;
using System.Web;

namespace Brabenia.TimeCard.TcTerminalServer.Data
{
    using DbMgr;
    using Brabenia.TimeCard.TerminalServer;
    using Brabenia.TimeCard.TerminalServer.Models;
    using WebServer.Models;

    [DataContract]
    public sealed class Worker
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string Firstname { get; set; }
        [DataMember]
        public string Surename { get; set; }
        [DataMember]
        public string WorkerNumber { get; set; }
        [DataMember]
        public bool IsAttending { get; set; }
        /// <summary>
        /// Not a data member, and nothing in this class keeps DateBookingTime in step with it.
        /// </summary>
        public DateTimeOffset BookingTime { get; set; }

        [DataMember]
        public string DateBookingTime { get; set; }
        [DataMember]
        public int DepartmentId { get; set; }
        [DataMember]
        public string DepartmentName { get; set; }

        public Worker() { }

        /// <summary>
        /// Not serialized; null name parts become empty text, so a Surename of "X" alone gives "X,
        /// ".
        /// </summary>
        public string CompleteName
        {
            get { return this.Surename + ", " + this.Firstname; }
        }
    }
}
