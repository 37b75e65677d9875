/*
 * Holds a workday with almost the same shape as WorkdayPost. The differences are that the
 * evaluation bounds are plain strings, no guideline or break-time rule id list is kept, and the
 * child workdays are WorkdayPost items. The public constructor rejects a null working-time profile
 * guid. Newtonsoft.Json deserialization, however, goes through the protected parameterless
 * constructor and sets properties directly, so that null check does not apply to parsed JSON.
 * ToJson, Equals and GetHashCode follow the same pattern as in WorkdayPost, over this type's own
 * set of fields.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace VELLEZA.Connector.Hydra.Client.Model
{
    /// <summary>
    /// WorkdayPut
    /// </summary>
    [DataContract]
    public class WorkdayPut :  IEquatable<WorkdayPut>
    { 
    
        /// <summary>
        /// Gets or Sets Weekday
        /// </summary>
        [DataMember(Name="Weekday", EmitDefaultValue=false)]
        public DayOfWeek Weekday { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkdayPut" /> class.
        /// </summary>
        /// <param name="metadata">metadata.</param>
        /// <param name="externalId">externalId.</param>
        /// <param name="weekday">weekday.</param>
        /// <param name="workingTimeProfileGuid">workingTimeProfileGuid (required).</param>
        /// <param name="workingTimeProfileExternalId">workingTimeProfileExternalId.</param>
        /// <param name="allocatedTime">allocatedTime.</param>
        /// <param name="evaluationFrom">evaluationFrom.</param>
        /// <param name="evaluationUntil">evaluationUntil.</param>
        /// <param name="breaktimeRules">breaktimeRules.</param>
        /// <param name="childWorkdays">childWorkdays.</param>
        [JsonConstructorAttribute]
        protected WorkdayPut() { }
        /// <summary>
        /// Only workingTimeProfileGuid is checked, and only against null; a null value throws
        /// before any property is set. ExternalSystem has no parameter, so it stays null unless it
        /// is set through its property afterwards.
        /// </summary>
        public WorkdayPut(List<KeyValuePair<string, string>> metadata = default(List<KeyValuePair<string, string>>), string externalId = default(string), DayOfWeek weekday = default(DayOfWeek), string workingTimeProfileGuid = default(string), string workingTimeProfileExternalId = default(string), int allocatedTime = default(int), string evaluationFrom = default(string), string evaluationUntil = default(string), List<BreakTimeRulePost> breaktimeRules = default(List<BreakTimeRulePost>), List<WorkdayPost> childWorkdays = default(List<WorkdayPost>))
        {
            // to ensure "workingTimeProfileGuid" is required (not null)
            if (workingTimeProfileGuid == null) {
                // InvalidDataException comes from System.IO, which is why that namespace is
                // imported. It does not derive from ArgumentException, so callers that catch only
                // ArgumentException will not catch it.
                throw new InvalidDataException("workingTimeProfileGuid is a required property for WorkdayPut and cannot be null");
            }
            else
            {
                this.WorkingTimeProfileGuid = workingTimeProfileGuid;
            }
            this.MetaData = metadata;
            this.AllocatedTime = allocatedTime;
            this.Weekday = weekday;
            this.ExternalId = externalId;
            this.WorkingTimeProfileExternalId = workingTimeProfileExternalId;
            // Both bounds are stored exactly as given, with no parsing or format check. Any string
            // is accepted and serialized as written.
            this.EvaluationFrom = evaluationFrom;
            this.EvaluationUntil = evaluationUntil;
            this.BreaktimeRules = breaktimeRules;
            // The children are WorkdayPost objects, so they are built without this type's null
            // check on the profile guid. They are also compared and hashed with WorkdayPost's
            // rules.
            this.ChildWorkdays = childWorkdays;
        }
        
        /// <summary>
        /// Gets or Sets MetaData
        /// </summary>
        [DataMember(Name="MetaData", EmitDefaultValue=false)]
        public List<KeyValuePair<string, string>> MetaData { get; set; }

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
        public List<BreakTimeRulePost> BreaktimeRules { get; set; }

        /// <summary>
        /// Gets or Sets ChildWorkdays
        /// </summary>
        [DataMember(Name="ChildWorkdays", EmitDefaultValue=false)]
        public List<WorkdayPost> ChildWorkdays { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // ExternalSystem and MetaData are not printed. Each list shows only its type name, or
            // nothing when it is null, because List<T>.ToString does not list the items.
            StringBuilder sb = new StringBuilder();
            sb.Append("class WorkdayPut {\n");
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
            // The same attribute rules apply as in WorkdayPost. With EmitDefaultValue=false,
            // nulls, an AllocatedTime of 0 and a Weekday of Sunday are left out of the JSON.
            // ExternalSystem is written only when it has been set through its property.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // A null argument, or an object of another type, becomes null through the as cast and
            // compares as unequal without throwing.
            return this.Equals(input as WorkdayPut);
        }

        /// <summary>
        /// Returns true if WorkdayPut instances are equal
        /// </summary>
        /// <param name="input">Instance of WorkdayPut to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(WorkdayPut input)
        {
            // This guard stops the property reads below from throwing when the argument is null.
            if (input == null)
                return false;

            // The properties are compared in order, and the first mismatch ends the check. Lists
            // match only when both are null, are the same list, or hold equal items in the same
            // order. EvaluationFrom and EvaluationUntil are compared as exact, case-sensitive
            // strings, so two different spellings of the same date are unequal. ExternalSystem and
            // MetaData are not compared, so instances that differ only in those fields count as
            // equal.
            return 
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
                    this.BreaktimeRules != null && input.BreaktimeRules != null &&
                    this.BreaktimeRules.SequenceEqual(input.BreaktimeRules)
                ) && 
                (
                    this.ChildWorkdays == input.ChildWorkdays ||
                    this.ChildWorkdays != null && input.ChildWorkdays != null &&
                    this.ChildWorkdays.SequenceEqual(input.ChildWorkdays)
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                // The hash starts at 41 and folds in each non-null reference field with *59.
                // Weekday and AllocatedTime are left out, and equal objects still get equal hashes
                // because Equals checks those fields too. For example, with only
                // WorkingTimeProfileGuid set, to a string whose hash is 3, the result is 41*59+3 =
                // 2422.
                int hashCode = 41;
                if (this.ExternalId != null)
                    hashCode = hashCode * 59 + this.ExternalId.GetHashCode();
                if (this.WorkingTimeProfileGuid != null)
                    hashCode = hashCode * 59 + this.WorkingTimeProfileGuid.GetHashCode();
                if (this.WorkingTimeProfileExternalId != null)
                    hashCode = hashCode * 59 + this.WorkingTimeProfileExternalId.GetHashCode();
                // The bounds are strings here, so the hash is taken over their exact text,
                // matching the exact-string comparison in Equals.
                if (this.EvaluationFrom != null)
                    hashCode = hashCode * 59 + this.EvaluationFrom.GetHashCode();
                if (this.EvaluationUntil != null)
                    hashCode = hashCode * 59 + this.EvaluationUntil.GetHashCode();
                // The list is reduced to one value, starting from 0 and applying h*31 + itemHash,
                // with null items counting as 0, and that value is then mixed in with *59. With
                // nothing else set, an empty list gives 41*59 = 2419, while a null list is skipped
                // and leaves 41.
                if (this.BreaktimeRules != null)
                    hashCode = hashCode * 59 + this.BreaktimeRules.Aggregate(0, (h, r) => unchecked(h * 31 + (r == null ? 0 : r.GetHashCode())));
                // Each child's hash comes from WorkdayPost.GetHashCode, which in turn walks that
                // child's own children.
                if (this.ChildWorkdays != null)
                    hashCode = hashCode * 59 + this.ChildWorkdays.Aggregate(0, (h, w) => unchecked(h * 31 + (w == null ? 0 : w.GetHashCode())));
                return hashCode;
            }
        }
    }
}
