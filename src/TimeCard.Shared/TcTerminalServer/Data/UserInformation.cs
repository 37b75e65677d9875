/*
 * Gathers what a terminal shows about one user into one data contract, reusing Project, Activity,
 * Person, MonthlyBalance and UserPermissions. The explicit Name values match the property names,
 * so wire names stay fixed if a property is renamed.
 */
using Brabenia.TimeCard.TerminalServer.Models.Terminal.Data;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace Brabenia.TimeCard.TcTerminalServer.Data
{
    [DataContract]
    public class UserInformation
    {
        [DataMember(Name = "NextBooking")]
        public string NextBooking { get; set; }
        [DataMember(Name = "ApplicationsCount")]
        public int ApplicationsCount { get; set; }
        [DataMember(Name = "Locale")]
        public string Locale { get; set; }
        [DataMember(Name = "CurrentProject")]
        public Project CurrentProject { get; set; }
        [DataMember(Name = "CurrentActivity")]
        public Activity CurrentActivity { get; set; }
        [DataMember(Name = "Permissions")]
        public IList<UserPermissions> Permissions { get; set; }
        [DataMember]
        public MonthlyBalance MonthlyBalance { get; set; }
        [DataMember]
        public Person Person { get; set; }
        [DataMember]
        public int UnreadMailsCount { get; set; }
        [DataMember]
        public IList<BalanceNameUnitValue> Ballance { get; set; }
    }
}
