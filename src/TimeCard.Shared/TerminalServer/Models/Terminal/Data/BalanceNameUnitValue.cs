/*
 * Holds a balance entry as name, unit and value, all kept as strings, plus a timestamp. Only the
 * three string properties are data members, so the timestamp stays local and is not serialized by
 * contract-aware serializers.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;
using System.Web.Http.Description;

namespace Brabenia.TimeCard.TerminalServer.Models.Terminal.Data
{
    [DataContract]
    public class BalanceNameUnitValue
    {
        /// <summary>
        /// All arguments default to null, and a call with no arguments binds to the parameterless
        /// constructor instead.
        /// </summary>
        public BalanceNameUnitValue(string name = null, string unit = null, string value = null)
        {
            Name = name;
            Unit = unit;
            Value = value;
        }

        public BalanceNameUnitValue()
        {
        }

        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Unit { get; set; }
        [DataMember]
        public string Value { get; set; }

        /// <summary>
        /// Without DataMember this property is left out of the data contract.
        /// </summary>
        public DateTime TimeStamp { get; set; }
    }
}
