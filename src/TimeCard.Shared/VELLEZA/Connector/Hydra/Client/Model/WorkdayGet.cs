using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace VELLEZA.Connector.Hydra.Client.Model
{
    /// <summary>
    /// Describes how entity data looks when returned.
    /// </summary>
    [DataContract]
    public class WorkdayGet :  IEquatable<WorkdayGet>
    {
        /// <summary>
        /// Gets or Sets MetaData
        /// </summary>
        [DataMember(Name="MetaData", EmitDefaultValue=false)]
        public List<KeyValuePair<string, string>> MetaData { get; set; }

        /// <summary>
        /// Gets or Sets Guid
        /// </summary>
        [DataMember(Name="Guid", EmitDefaultValue=false)]
        public string Guid { get; set; }

        /// <summary>
        /// Gets or Sets ExternalSystem
        /// </summary>
        [DataMember(Name="ExternalSystem", EmitDefaultValue=false)]
        public string ExternalSystem { get; set; }

        /// <summary>
        /// Gets or Sets ExternalId
        /// </summary>
        [DataMember(Name="ExternalId", EmitDefaultValue=false)]
        public string ExternalId { get; set; }

        /// <summary>
        /// Gets or Sets Weekday
        /// </summary>
        [DataMember(Name="Weekday", EmitDefaultValue=false)]
        public DayOfWeek Weekday { get; set; }

        /// <summary>
        /// Gets or Sets WorkingTimeProfileGuid
        /// </summary>
        [DataMember(Name="WorkingTimeProfileGuid", EmitDefaultValue=false)]
        public string WorkingTimeProfileGuid { get; set; }

        /// <summary>
        /// Gets or Sets WorkingTimeProfileExternalId
        /// </summary>
        [DataMember(Name="WorkingTimeProfileExternalId", EmitDefaultValue=false)]
        public string WorkingTimeProfileExternalId { get; set; }

        /// <summary>
        /// Gets or Sets AllocatedTime
        /// </summary>
        [DataMember(Name="AllocatedTime", EmitDefaultValue=false)]
        public int AllocatedTime { get; set; }

        /// <summary>
        /// Gets or Sets EvaluationFrom
        /// </summary>
        [DataMember(Name="EvaluationFrom", EmitDefaultValue=false)]
        public string EvaluationFrom { get; set; }

        /// <summary>
        /// Gets or Sets EvaluationUntil
        /// </summary>
        [DataMember(Name="EvaluationUntil", EmitDefaultValue=false)]
        public string EvaluationUntil { get; set; }

        /// <summary>
        /// Gets or Sets BreaktimeRules
        /// </summary>
        [DataMember(Name="BreaktimeRules", EmitDefaultValue=false)]
        public List<BreakTimeRuleGet> BreaktimeRules { get; set; }

        /// <summary>
        /// Gets or Sets ChildWorkdays
        /// </summary>
        [DataMember(Name="ChildWorkdays", EmitDefaultValue=false)]
        public List<WorkdayGet> ChildWorkdays { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkdayGet" /> class.
        /// for deserialization.
        /// </summary>
        [JsonConstructorAttribute]
        protected WorkdayGet() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkdayGet" /> class.
        /// </summary>
        /// <param name="metadata">metadata.</param>
        /// <param name="guid">guid.</param>
        /// <param name="externalId">externalId.</param>
        /// <param name="weekday">weekday.</param>
        /// <param name="workingTimeProfileGuid">WorkingTimeProfileGuid.</param>
        /// <param name="workingTimeProfileExternalId">WorkingTimeProfileExternalId.</param>
        /// <param name="allocatedTime">AllocatedTime.</param>
        /// <param name="evaluationFrom">evaluationFrom.</param>
        /// <param name="evaluationUntil">evaluationUntil.</param>
        /// <param name="breaktimeRules">breaktimeRules.</param>
        /// <param name="childWorkdays">childWorkdays.</param>
        public WorkdayGet(List<KeyValuePair<string, string>> metadata = default(List<KeyValuePair<string, string>>), string guid = default(string), string externalId = default(string), DayOfWeek weekday = default(DayOfWeek), string workingTimeProfileGuid = default(string), string workingTimeProfileExternalId = default(string), int allocatedTime = default(int), string evaluationFrom = default(string), string evaluationUntil = default(string), List<BreakTimeRuleGet> breaktimeRules = default(List<BreakTimeRuleGet>), List<WorkdayGet> childWorkdays = default(List<WorkdayGet>))
        {
            // The lists are stored as passed, not copied. ExternalSystem has no parameter and is
            // filled only by deserialization or by setting it afterwards. Neither it nor MetaData
            // is printed, compared or hashed.
            this.MetaData = metadata;
            // DayOfWeek.Sunday is the enum's zero value, so with EmitDefaultValue=false a Sunday
            // workday is omitted when serialized. A payload without Weekday reads back as Sunday.
            // AllocatedTime behaves the same way with 0.
            this.Weekday = weekday;
            this.AllocatedTime = allocatedTime;
            this.Guid = guid;
            this.ExternalId = externalId;
            this.WorkingTimeProfileGuid = workingTimeProfileGuid;
            this.WorkingTimeProfileExternalId = workingTimeProfileExternalId;
            this.EvaluationFrom = evaluationFrom;
            this.EvaluationUntil = evaluationUntil;
            this.BreaktimeRules = breaktimeRules;
            this.ChildWorkdays = childWorkdays;
        }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // BreaktimeRules and ChildWorkdays print the list type name, not their items, so
            // nested workdays do not appear in this text.
            var sb = new StringBuilder();
            sb.Append("class WorkdayGet {\n");
            sb.Append("  Guid: ").Append(Guid).Append("\n");
            sb.Append("  ExternalId: ").Append(ExternalId).Append("\n");
            sb.Append("  Weekday: ").Append(Weekday).Append("\n");
            sb.Append("  WorkingTimeProfileGuid: ").Append(WorkingTimeProfileGuid).Append("\n");
            sb.Append("  WorkingTimeProfileExternalId: ").Append(WorkingTimeProfileExternalId).Append("\n");
            sb.Append("  AllocatedTime: ").Append(AllocatedTime).Append("\n");
            sb.Append("  EvaluationFrom: ").Append(EvaluationFrom).Append("\n");
            sb.Append("  EvaluationUntil: ").Append(EvaluationUntil).Append("\n");
            sb.Append("  BreaktimeRules: ").Append(BreaktimeRules).Append("\n");
            sb.Append("  ChildWorkdays: ").Append(ChildWorkdays).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Child workdays are written recursively under ChildWorkdays. If a workday appears
            // inside its own child chain, serialization with default settings fails with a
            // self-referencing loop error.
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
            return this.Equals(input as WorkdayGet);
        }

        /// <summary>
        /// Returns true if WorkdayGet instances are equal
        /// </summary>
        /// <param name="input">Instance of WorkdayGet to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(WorkdayGet input)
        {
            if (input == null)
                return false;

            // Weekday and AllocatedTime are value types, so the == test alone settles them.
            // EvaluationFrom and EvaluationUntil are compared as text, not as parsed times, so two
            // spellings of the same time are unequal. ChildWorkdays goes through SequenceEqual,
            // which calls this Equals on each child, so the comparison walks the whole nested tree
            // in order.
            return 
                (
                    this.Guid == input.Guid ||
                    (this.Guid != null &&
                    this.Guid.Equals(input.Guid))
                ) && 
                (
                    this.ExternalId == input.ExternalId ||
                    (this.ExternalId != null &&
                    this.ExternalId.Equals(input.ExternalId))
                ) && 
                (
                    this.Weekday == input.Weekday ||
                    (this.Weekday.Equals(input.Weekday))
                ) && 
                (
                    this.WorkingTimeProfileGuid == input.WorkingTimeProfileGuid ||
                    (this.WorkingTimeProfileGuid != null &&
                    this.WorkingTimeProfileGuid.Equals(input.WorkingTimeProfileGuid))
                ) && 
                (
                    this.WorkingTimeProfileExternalId == input.WorkingTimeProfileExternalId ||
                    (this.WorkingTimeProfileExternalId != null &&
                    this.WorkingTimeProfileExternalId.Equals(input.WorkingTimeProfileExternalId))
                ) && 
                (
                    this.AllocatedTime == input.AllocatedTime ||
                    (this.AllocatedTime.Equals(input.AllocatedTime))
                ) && 
                (
                    this.EvaluationFrom == input.EvaluationFrom ||
                    (this.EvaluationFrom != null &&
                    this.EvaluationFrom.Equals(input.EvaluationFrom))
                ) && 
                (
                    this.EvaluationUntil == input.EvaluationUntil ||
                    (this.EvaluationUntil != null &&
                    this.EvaluationUntil.Equals(input.EvaluationUntil))
                ) && 
                (
                    this.BreaktimeRules == input.BreaktimeRules ||
                    this.BreaktimeRules != null &&
                    this.BreaktimeRules.SequenceEqual(input.BreaktimeRules)
                ) && 
                (
                    this.ChildWorkdays == input.ChildWorkdays ||
                    this.ChildWorkdays != null &&
                    this.ChildWorkdays.SequenceEqual(input.ChildWorkdays)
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
                // Start at 41 and fold each non-null field in as hash * 59 + fieldHash. With only
                // Guid set, the result is 41 * 59 + Guid's hash, that is 2419 plus that hash.
                // Weekday and AllocatedTime are compared in Equals but do not feed the hash.
                int hash = 41;
                // Suitable nullity checks etc, of course :)
                if (this.Guid != null)
                    hash = hash * 59 + this.Guid.GetHashCode();
                if (this.ExternalId != null)
                    hash = hash * 59 + this.ExternalId.GetHashCode();
                if (this.WorkingTimeProfileGuid != null)
                    hash = hash * 59 + this.WorkingTimeProfileGuid.GetHashCode();
                if (this.WorkingTimeProfileExternalId != null)
                    hash = hash * 59 + this.WorkingTimeProfileExternalId.GetHashCode();
                if (this.EvaluationFrom != null)
                    hash = hash * 59 + this.EvaluationFrom.GetHashCode();
                if (this.EvaluationUntil != null)
                    hash = hash * 59 + this.EvaluationUntil.GetHashCode();
                if (this.BreaktimeRules != null)
                    hash = hash * 59 + this.BreaktimeRules.GetHashCode();
                if (this.ChildWorkdays != null)
                    hash = hash * 59 + this.ChildWorkdays.GetHashCode();
                return hash;
            }
        }
    }
}
