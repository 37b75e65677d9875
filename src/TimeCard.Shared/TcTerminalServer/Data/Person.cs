/*
 * Person data sent to terminals, built from a tblPERSON row plus a card id converted to text.
 */
using Brabenia.TimeCard.EntityFramework;
using System;
using System.Runtime.Serialization;

namespace Brabenia.TimeCard.TcTerminalServer.Data
{
    [DataContract]
    public class Person
    {
        [DataMember]
        public string CardId { get; set; }
        [DataMember]
        public string Surename { get; set; }
        [DataMember]
        public string FirstName { get; set; }
        [DataMember]
        public string WorkerNumber { get; set; }
        [DataMember]
        public string NameAffix { get; set; }
        [DataMember]
        public string NamePrefix { get; set; }

        /// <summary>
        /// Not a data member. Concatenation turns null parts into empty text, so a Surename of "X"
        /// with a null FirstName gives "X, ".
        /// </summary>
        public string CompleteName
        {
            get
            {
                String name;
                try
                {
                    name = this.Surename + ", " + this.FirstName;
                }
                catch
                {
                    name = null;
                }
                return name;
            }
        }

        public Person() { }

        /// <summary>
        /// A null person throws NullReferenceException; a cardid of 42 becomes "42".
        /// </summary>
        public Person(tblPERSON person, int cardid)
        {
            this.FirstName = person.Firstname;
            this.CardId = cardid.ToString();
            this.Surename = person.Surname;
            this.NameAffix = person.NameAffix;
            this.NamePrefix = person.NamePrefix;
            this.WorkerNumber = person.PersonalNo.ToString();
        }
    }
}
