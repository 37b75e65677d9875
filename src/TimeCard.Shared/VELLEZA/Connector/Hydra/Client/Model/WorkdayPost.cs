/*
 * Holds one workday as a data contract: a weekday, references to a working-time profile by guid or
 * by external id, two int values, an optional evaluation window, break-time rules given inline or
 * by external id, and nested child workdays of the same type. ToJson turns it into JSON with
 * Newtonsoft.Json, and Newtonsoft.Json rebuilds it through the protected constructor marked for
 * deserialization. Equals and GetHashCode compare by value rather than by reference, and they
 * recurse into child workdays. This lets instances be compared, or used in sets and as dictionary
 * keys, while their fields stay unchanged.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace VELLEZA.Connector.Hydra.Client.Model
{
    /// <summary>
    /// WorkdayPost
    /// </summary>
    [DataContract]
    public class WorkdayPost :  IEquatable<WorkdayPost>
    { 
    
        /// <summary>
        /// Gets or Sets Weekday
        /// </summary>
        [DataMember(Name="Weekday", EmitDefaultValue=false)]
        public DayOfWeek Weekday { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkdayPost" /> class.
        /// </summary>
        /// <param name="metadata">metadata.</param>
        /// <param name="externalSystem">externalSystem.</param>
        /// <param name="externalId">externalId.</param>
        /// <param name="weekday">weekday.</param>
        /// <param name="workingTimeProfileGuid">workingTimeProfileGuid.</param>
        /// <param name="workingTimeProfileExternalId">workingTimeProfileExternalId.</param>
        /// <param name="allocatedTime">allocatedTime.</param>
        /// <param name="guideline">guideline.</param>
        /// <param name="evaluationFrom">evaluationFrom.</param>
        /// <param name="evaluationUntil">evaluationUntil.</param>
        /// <param name="breaktimeRules">breaktimeRules.</param>
        /// <param name="breaktimeRuleExternalIds">breaktimeRuleExternalIds.</param>
        /// <param name="childWorkdays">childWorkdays.</param>
        [JsonConstructorAttribute]
        protected WorkdayPost() { }
        /// <summary>
        /// Every parameter is optional, so a call from outside the class with no arguments resolves
        /// here. That leaves every reference field null, both ints at 0 and Weekday at Sunday, the
        /// zero value of DayOfWeek. The lists are stored by reference and not copied, so later
        /// changes the caller makes to them show up in this object and in its Equals and
        /// GetHashCode results.
        /// </summary>
        public WorkdayPost(List<KeyValuePair<string, string>> metadata = default(List<KeyValuePair<string, string>>), string externalSystem = default(string), string externalId = default(string), DayOfWeek weekday = default(DayOfWeek), string workingTimeProfileGuid = default(string), string workingTimeProfileExternalId = default(string), int allocatedTime = default(int), int guideline = default(int), DateTime? evaluationFrom = default(DateTime?), DateTime? evaluationUntil = default(DateTime?), List<BreakTimeRulePost> breaktimeRules = default(List<BreakTimeRulePost>), List<string> breaktimeRuleExternalIds = default(List<string>), List<WorkdayPost> childWorkdays = default(List<WorkdayPost>))
        {
            this.MetaData = metadata;
            this.Weekday = weekday;
            this.WorkingTimeProfileGuid = workingTimeProfileGuid;
            this.AllocatedTime = allocatedTime;
            this.Guideline = guideline;
            this.ExternalSystem = externalSystem;
            this.ExternalId = externalId;
            this.WorkingTimeProfileExternalId = workingTimeProfileExternalId;
            this.EvaluationFrom = evaluationFrom;
            this.EvaluationUntil = evaluationUntil;
            // BreaktimeRules and BreaktimeRuleExternalIds are set independently as given. Nothing
            // here requires that only one of them is used or that the two agree.
            this.BreaktimeRules = breaktimeRules;
            this.BreaktimeRuleExternalIds = breaktimeRuleExternalIds;
            // ChildWorkdays holds items of this same type, so workdays can form a tree that
            // Equals, GetHashCode and ToJson all walk. A child list that contains one of its own
            // ancestors would make Equals and GetHashCode recurse without end.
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
        /// Gets or Sets Guideline
        /// </summary>
        [DataMember(Name="Guideline", EmitDefaultValue=false)]
        public int Guideline { get; set; }

        /// <summary>
        /// Gets or Sets EvaluationFrom
        /// </summary>
        [DataMember(Name="EvaluationFrom", EmitDefaultValue=false)]
        public DateTime? EvaluationFrom { get; set; }

        /// <summary>
        /// Gets or Sets EvaluationUntil
        /// </summary>
        [DataMember(Name="EvaluationUntil", EmitDefaultValue=false)]
        public DateTime? EvaluationUntil { get; set; }

        /// <summary>
        /// Gets or Sets BreaktimeRules
        /// </summary>
        [DataMember(Name="BreaktimeRules", EmitDefaultValue=false)]
        public List<BreakTimeRulePost> BreaktimeRules { get; set; }

        /// <summary>
        /// Gets or Sets BreaktimeRuleExternalIds
        /// </summary>
        [DataMember(Name="BreaktimeRuleExternalIds", EmitDefaultValue=false)]
        public List<string> BreaktimeRuleExternalIds { get; set; }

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
            // MetaData is left out of this text.
            StringBuilder sb = new StringBuilder();
            sb.Append("class WorkdayPost {\n");
            sb.Append("  ExternalSystem: ").Append(ExternalSystem).Append("\n");
            sb.Append("  ExternalId: ").Append(ExternalId).Append("\n");
            // The weekday is appended by its enum name, for example Monday, not by its number.
            sb.Append("  Weekday: ").Append(Weekday).Append("\n");
            sb.Append("  WorkingTimeProfileGuid: ").Append(WorkingTimeProfileGuid).Append("\n");
            sb.Append("  WorkingTimeProfileExternalId: ").Append(WorkingTimeProfileExternalId).Append("\n");
            sb.Append("  AllocatedTime: ").Append(AllocatedTime).Append("\n");
            sb.Append("  Guideline: ").Append(Guideline).Append("\n");
            // A null nullable DateTime appends nothing, so an unset bound shows as an empty value
            // after its label. A set bound uses the current culture's date format.
            sb.Append("  EvaluationFrom: ").Append(EvaluationFrom).Append("\n");
            sb.Append("  EvaluationUntil: ").Append(EvaluationUntil).Append("\n");
            // StringBuilder.Append on a list calls List<T>.ToString, which gives the type name
            // rather than the items. These three lines therefore only show whether each list is
            // set, and a null list appends nothing.
            sb.Append("  BreaktimeRules: ").Append(BreaktimeRules).Append("\n");
            sb.Append("  BreaktimeRuleExternalIds: ").Append(BreaktimeRuleExternalIds).Append("\n");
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
            // Newtonsoft.Json honours the DataContract attributes: only DataMember properties are
            // written, under their given names. Because of EmitDefaultValue=false, null fields and
            // fields holding their type's default are dropped, so an AllocatedTime or Guideline of
            // 0 and a Weekday of Sunday do not appear in the output. By default Newtonsoft.Json
            // writes an enum as its number, for example 1 for Monday.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // The as cast gives null for any object that is not a WorkdayPost, including null
            // itself. The typed overload then returns false, so comparing against another type
            // never throws.
            return this.Equals(input as WorkdayPost);
        }

        /// <summary>
        /// Returns true if WorkdayPost instances are equal
        /// </summary>
        /// <param name="input">Instance of WorkdayPost to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(WorkdayPost input)
        {
            // Without this guard, the first property read on input below would throw a
            // NullReferenceException when the argument is null.
            if (input == null)
                return false;

            // The property checks are joined with &&, so the first mismatch ends the comparison.
            // Strings compare by value with ordinal, case-sensitive equality, and a null on only
            // one side counts as unequal. Lists match when both are null, are the same list, or
            // hold equal items in the same order through SequenceEqual. So [a, b] differs from [b,
            // a], and an empty list differs from null. Child workdays are compared through this
            // same method, field by field down the tree. MetaData plays no part, so two instances
            // that differ only in MetaData are equal.
            return 
                (
                    this.ExternalId == input.ExternalId ||
                    (this.ExternalId != null &&
                    this.ExternalId.Equals(input.ExternalId))
                ) && 
                (
                    this.ExternalSystem == input.ExternalSystem ||
                    (this.ExternalSystem != null &&
                    this.ExternalSystem.Equals(input.ExternalSystem))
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
                    this.Guideline == input.Guideline ||
                    (this.Guideline.Equals(input.Guideline))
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
                    this.BreaktimeRuleExternalIds == input.BreaktimeRuleExternalIds ||
                    this.BreaktimeRuleExternalIds != null && input.BreaktimeRuleExternalIds != null &&
                    this.BreaktimeRuleExternalIds.SequenceEqual(input.BreaktimeRuleExternalIds)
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
                // The hash starts at 41 and folds in each non-null reference field as hash*59 +
                // fieldHash, in a fixed order. A null field is skipped rather than mixed in as 0.
                // As a result, ExternalId "x" with everything else null and ExternalSystem "x"
                // with everything else null both give 41*59 + hash("x"). Weekday, AllocatedTime
                // and Guideline are left out here. Equal instances still get equal hashes, since
                // Equals checks those fields as well.
                int hashCode = 41;
                if (this.ExternalId != null)
                    hashCode = hashCode * 59 + this.ExternalId.GetHashCode();
                if (this.ExternalSystem != null)
                    hashCode = hashCode * 59 + this.ExternalSystem.GetHashCode();
                if (this.WorkingTimeProfileGuid != null)
                    hashCode = hashCode * 59 + this.WorkingTimeProfileGuid.GetHashCode();
                if (this.WorkingTimeProfileExternalId != null)
                    hashCode = hashCode * 59 + this.WorkingTimeProfileExternalId.GetHashCode();
                // GetHashCode on a Nullable<DateTime> that has a value returns the hash of the
                // DateTime inside it.
                if (this.EvaluationFrom != null)
                    hashCode = hashCode * 59 + this.EvaluationFrom.GetHashCode();
                if (this.EvaluationUntil != null)
                    hashCode = hashCode * 59 + this.EvaluationUntil.GetHashCode();
                // Each list is first reduced to one value, starting from 0 and applying h*31 +
                // itemHash, with a null item counting as 0. That value is then mixed in with *59.
                // For item hashes 5 and 7 the reduction is 0*31+5 = 5, then 5*31+7 = 162. Leading
                // null items keep the reduction at 0, so [null, x] and [x] reduce alike. An empty
                // list reduces to 0, which still multiplies the hash by 59, unlike a null list,
                // which is skipped.
                if (this.BreaktimeRules != null)
                    hashCode = hashCode * 59 + this.BreaktimeRules.Aggregate(0, (h, r) => unchecked(h * 31 + (r == null ? 0 : r.GetHashCode())));
                if (this.BreaktimeRuleExternalIds != null)
                    hashCode = hashCode * 59 + this.BreaktimeRuleExternalIds.Aggregate(0, (h, s) => unchecked(h * 31 + (s == null ? 0 : s.GetHashCode())));
                // Each child's hash comes from this same method, so the cost grows with the size
                // of the whole workday tree.
                if (this.ChildWorkdays != null)
                    hashCode = hashCode * 59 + this.ChildWorkdays.Aggregate(0, (h, w) => unchecked(h * 31 + (w == null ? 0 : w.GetHashCode())));
                return hashCode;
            }
        }
    }
}
