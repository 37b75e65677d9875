using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using VELLEZA.Connector.Hydra.Client.Client;

namespace VELLEZA.Connector.Hydra.Client.Model
{
    /// <summary>
    /// Payload that carries bookings, periods, working-time and holiday profiles and daily rules
    /// for the range from Begin to End in one request. Unlike the other models, it has no
    /// parameterless constructor.
    /// </summary>
    [DataContract]
    public class TransactionDataPost : IEquatable<TransactionDataPost>
    {
        /// <summary>
        /// Gets or Sets MetaData
        /// </summary>
        [DataMember(Name="MetaData", EmitDefaultValue=false)]
        public List<KeyValuePair<string, string>> MetaData { get; set; }

        /// <summary>
        /// Gets or Sets Begin
        /// </summary>
        [DataMember(Name="Begin", EmitDefaultValue=false)]
        [JsonConverter(typeof(HydraDateConverter))]
        public DateTime Begin { get; set; }

        /// <summary>
        /// Gets or Sets End
        /// </summary>
        [DataMember(Name="End", EmitDefaultValue=false)]
        [JsonConverter(typeof(HydraDateConverter))]
        public DateTime End { get; set; }

        /// <summary>
        /// Gets or Sets TimeStamps
        /// </summary>
        [DataMember(Name="TimeStamps", EmitDefaultValue=false)]
        public List<TimeStampPost> TimeStamps { get; set; }

        /// <summary>
        /// Gets or Sets TimePeriods
        /// </summary>
        [DataMember(Name="TimePeriods", EmitDefaultValue=false)]
        public List<TimePeriodPost> TimePeriods { get; set; }

        /// <summary>
        /// Gets or Sets DailyWorkingTimeProfiles
        /// </summary>
        [DataMember(Name="DailyWorkingTimeProfiles", EmitDefaultValue=false)]
        public List<DailyWorkingTimeProfilePost> DailyWorkingTimeProfiles { get; set; }

        /// <summary>
        /// Gets or Sets DailyHolidayProfiles
        /// </summary>
        [DataMember(Name="DailyHolidayProfiles", EmitDefaultValue=false)]
        public List<DailyHolidayProfilePost> DailyHolidayProfiles { get; set; }

        /// <summary>
        /// Gets or Sets DailyRules
        /// </summary>
        [DataMember(Name="DailyRules", EmitDefaultValue=false)]
        public List<DailyRulePost> DailyRules { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransactionDataPost" /> class.
        /// </summary>
        /// <param name="metadata">metadata.</param>
        /// <param name="begin">begin.</param>
        /// <param name="end">end.</param>
        /// <param name="timeStamps">timeStamps.</param>
        /// <param name="timePeriods">timePeriods.</param>
        /// <param name="dailyWorkingTimeProfiles">dailyWorkingTimeProfiles.</param>
        /// <param name="dailyRules">dailyRules.</param>
        /// <param name="dailyHolidayProfiles">dailyHolidayProfiles.</param>
        public TransactionDataPost(List<KeyValuePair<string, string>> metadata = default(List<KeyValuePair<string, string>>), DateTime begin = default(DateTime), DateTime end = default(DateTime), List<TimeStampPost> timeStamps = default(List<TimeStampPost>), List<TimePeriodPost> timePeriods = default(List<TimePeriodPost>), List<DailyWorkingTimeProfilePost> dailyWorkingTimeProfiles = default(List<DailyWorkingTimeProfilePost>), List<DailyRulePost> dailyRules = default(List<DailyRulePost>), List<DailyHolidayProfilePost> dailyHolidayProfiles = default(List<DailyHolidayProfilePost>))
        {
            this.MetaData = metadata;
            // Begin and End are non-nullable and written through HydraDateConverter. Left at
            // default(DateTime), which is DateTime.MinValue, they are omitted from the JSON
            // because of EmitDefaultValue=false.
            this.Begin = begin;
            this.End = end;
            // The lists are stored as given, not copied. A null list is left out of the JSON,
            // while an empty list is still written as [].
            this.TimeStamps = timeStamps;
            this.TimePeriods = timePeriods;
            this.DailyWorkingTimeProfiles = dailyWorkingTimeProfiles;
            this.DailyHolidayProfiles = dailyHolidayProfiles;
            this.DailyRules = dailyRules;
        }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("class TransactionDataPost {\n");
            // Begin and End print in the current culture's format. The lists print
            // List<T>.ToString(), which gives the type name, not the items. MetaData is not
            // printed.
            sb.Append("  Begin: ").Append(Begin).Append("\n");
            sb.Append("  End: ").Append(End).Append("\n");
            sb.Append("  TimeStamps: ").Append(TimeStamps).Append("\n");
            sb.Append("  TimePeriods: ").Append(TimePeriods).Append("\n");
            sb.Append("  DailyWorkingTimeProfiles: ").Append(DailyWorkingTimeProfiles).Append("\n");
            sb.Append("  DailyHolidayProfiles: ").Append(DailyHolidayProfiles).Append("\n");
            sb.Append("  DailyRules: ").Append(DailyRules).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // A null argument or an object of another type gives false.
            return this.Equals(input as TransactionDataPost);
        }

        /// <summary>
        /// Returns true if TransactionDataPost instances are equal
        /// </summary>
        /// <param name="input">Instance of TransactionDataPost to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(TransactionDataPost input)
        {
            if (input == null)
                return false;

            // Lists are compared element by element and in order with SequenceEqual, so the same
            // items in a different order make two batches unequal. Each element is compared by its
            // own Equals. MetaData is not compared.
            return 
                (
                    this.Begin == input.Begin ||
                    (this.Begin != null &&
                    this.Begin.Equals(input.Begin))
                ) && 
                (
                    this.End == input.End ||
                    (this.End != null &&
                    this.End.Equals(input.End))
                ) && 
                (
                    this.TimeStamps == input.TimeStamps ||
                    this.TimeStamps != null &&
                    this.TimeStamps.SequenceEqual(input.TimeStamps)
                ) && 
                (
                    this.TimePeriods == input.TimePeriods ||
                    this.TimePeriods != null &&
                    this.TimePeriods.SequenceEqual(input.TimePeriods)
                ) && 
                (
                    this.DailyWorkingTimeProfiles == input.DailyWorkingTimeProfiles ||
                    this.DailyWorkingTimeProfiles != null &&
                    this.DailyWorkingTimeProfiles.SequenceEqual(input.DailyWorkingTimeProfiles)
                ) && 
                (
                    this.DailyHolidayProfiles == input.DailyHolidayProfiles ||
                    this.DailyHolidayProfiles != null &&
                    this.DailyHolidayProfiles.SequenceEqual(input.DailyHolidayProfiles)
                ) && 
                (
                    this.DailyRules == input.DailyRules ||
                    this.DailyRules != null &&
                    this.DailyRules.SequenceEqual(input.DailyRules)
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-add wrap instead of throwing when overflow checking
            // is on.
            unchecked // Overflow is fine, just wrap
            {
                // Start at 41; each set field folds in as hash * 59 + its hash. Begin and End are
                // value types and always pass the null test, so two otherwise empty instances hash
                // to (41 * 59 + h) * 59 + h, where h is the hash of DateTime.MinValue.
                int hash = 41;
                // Suitable nullity checks etc, of course :)
                if (this.Begin != null)
                    hash = hash * 59 + this.Begin.GetHashCode();
                if (this.End != null)
                    hash = hash * 59 + this.End.GetHashCode();
                if (this.TimeStamps != null)
                    hash = hash * 59 + this.TimeStamps.GetHashCode();
                if (this.TimePeriods != null)
                    hash = hash * 59 + this.TimePeriods.GetHashCode();
                if (this.DailyWorkingTimeProfiles != null)
                    hash = hash * 59 + this.DailyWorkingTimeProfiles.GetHashCode();
                if (this.DailyHolidayProfiles != null)
                    hash = hash * 59 + this.DailyHolidayProfiles.GetHashCode();
                if (this.DailyRules != null)
                    hash = hash * 59 + this.DailyRules.GetHashCode();
                return hash;
            }
        }
    }
}
