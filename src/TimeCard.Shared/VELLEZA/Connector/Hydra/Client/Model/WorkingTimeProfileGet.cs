/*
 * Holds a working-time profile as a data contract. It carries identity and naming strings, two int
 * settings, a type value, a nullable flag and a list of WorkdayGet items. There is no
 * parameterless constructor. Every constructor parameter is optional, though, so a call with no
 * arguments still works, and Newtonsoft.Json can use this constructor when deserializing by
 * matching its parameter names to JSON property names. Equals and GetHashCode compare by value and
 * include the workday list item by item. Unlike the workday types, the workday list is hashed by
 * mixing each item straight into the running hash.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using VELLEZA.Connector.Hydra.Client;
using VELLEZA.Connector.Hydra.Library;
using Environment = System.Environment;

namespace VELLEZA.Connector.Hydra.Client.Model
{
    /// <summary>
    /// WorkingTimeProfileGet
    /// </summary>
    [DataContract]
    public class WorkingTimeProfileGet :  IEquatable<WorkingTimeProfileGet>
    { 
             
        /// <summary>
        /// Gets or Sets Type
        /// </summary>
        [DataMember(Name="Type", EmitDefaultValue=false)]
        public WorkingTimeProfile_Type Type { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkingTimeProfileGet" /> class.
        /// </summary>
        public WorkingTimeProfileGet(List<KeyValuePair<string, string>> metadata = default(List<KeyValuePair<string, string>>), string guid = default(string), string externalId = default(string), string abbreviation = default(string), string name = default(string), string description = default(string), int rounding = default(int), WorkingTimeProfile_Type type = default(WorkingTimeProfile_Type), int startOfDayOffset = default(int), bool? nextDayBookings = default(bool?), List<WorkdayGet> workdays = default(List<WorkdayGet>))
        {
            // ExternalSystem has no parameter, so it stays null until its property is set. The
            // lists are kept by reference, so later changes to the caller's list show through
            // here.
            this.MetaData = metadata;
            this.Guid = guid;
            this.ExternalId = externalId;
            this.Abbreviation = abbreviation;
            this.Name = name;
            this.Description = description;
            this.Rounding = rounding;
            this.Type = type;
            this.StartOfDayOffset = startOfDayOffset;
            // NextDayBookings is nullable, so leaving it unset gives null, which is kept distinct
            // from false. Under EmitDefaultValue=false a null is omitted from the JSON, but false
            // is written, because the default for a bool? is null.
            this.NextDayBookings = nextDayBookings;
            this.Workdays = workdays;
        }
        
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
        /// Gets or Sets Abbreviation
        /// </summary>
        [DataMember(Name="Abbreviation", EmitDefaultValue=false)]
        public string Abbreviation { get; set; }

        /// <summary>
        /// Gets or Sets Name
        /// </summary>
        [DataMember(Name="Name", EmitDefaultValue=false)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or Sets Description
        /// </summary>
        [DataMember(Name="Description", EmitDefaultValue=false)]
        public string Description { get; set; }

        /// <summary>
        /// Gets or Sets Rounding
        /// </summary>
        [DataMember(Name="Rounding", EmitDefaultValue=false)]
        public int Rounding { get; set; }

        /// <summary>
        /// Gets or Sets StartOfDayOffset
        /// </summary>
        [DataMember(Name="StartOfDayOffset", EmitDefaultValue=false)]
        public int StartOfDayOffset { get; set; }

        /// <summary>
        /// Gets or Sets NextDayBookings
        /// </summary>
        [DataMember(Name="NextDayBookings", EmitDefaultValue=false)]
        public bool? NextDayBookings { get; set; }

        /// <summary>
        /// Gets or Sets Workdays
        /// </summary>
        [DataMember(Name="Workdays", EmitDefaultValue=false)]
        public List<WorkdayGet> Workdays { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // MetaData and ExternalSystem are not printed. Workdays shows the list's type name
            // rather than its items, or nothing when it is null. NextDayBookings shows True, False
            // or nothing.
            StringBuilder sb = new StringBuilder();
            sb.Append("class WorkingTimeProfileGet {\n");
            sb.Append("  Guid: ").Append(Guid).Append("\n");
            sb.Append("  ExternalId: ").Append(ExternalId).Append("\n");
            sb.Append("  Abbreviation: ").Append(Abbreviation).Append("\n");
            sb.Append("  Name: ").Append(Name).Append("\n");
            sb.Append("  Description: ").Append(Description).Append("\n");
            sb.Append("  Rounding: ").Append(Rounding).Append("\n");
            sb.Append("  Type: ").Append(Type).Append("\n");
            sb.Append("  StartOfDayOffset: ").Append(StartOfDayOffset).Append("\n");
            sb.Append("  NextDayBookings: ").Append(NextDayBookings).Append("\n");
            sb.Append("  Workdays: ").Append(Workdays).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }
  
        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Under EmitDefaultValue=false, a Rounding or StartOfDayOffset of 0 is omitted. A
            // reader therefore sees such a field as absent rather than as 0, and an absent field
            // deserializes back to 0.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // The as cast turns a null argument, or an object of another type, into null, which
            // the typed overload reports as unequal.
            return this.Equals(input as WorkingTimeProfileGet);
        }

        /// <summary>
        /// Returns true if WorkingTimeProfileGet instances are equal
        /// </summary>
        /// <param name="input">Instance of WorkingTimeProfileGet to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(WorkingTimeProfileGet input)
        {
            // This guard keeps the property reads below from throwing when the argument is null.
            if (input == null)
                return false;

            // Ten properties are compared in order, and the first mismatch ends the check. Strings
            // use ordinal equality, and a null on only one side is unequal. Workdays match only
            // when both are null, are the same list, or hold items that are equal by the element
            // type's default equality in the same order. ExternalSystem and MetaData are not
            // compared.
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
                    this.Abbreviation == input.Abbreviation ||
                    (this.Abbreviation != null &&
                    this.Abbreviation.Equals(input.Abbreviation))
                ) && 
                (
                    this.Name == input.Name ||
                    (this.Name != null &&
                    this.Name.Equals(input.Name))
                ) && 
                (
                    this.Description == input.Description ||
                    (this.Description != null &&
                    this.Description.Equals(input.Description))
                ) && 
                (
                    this.Rounding == input.Rounding ||
                    (this.Rounding.Equals(input.Rounding))
                ) && 
                (
                    this.Type == input.Type ||
                    (this.Type.Equals(input.Type))
                ) && 
                (
                    this.StartOfDayOffset == input.StartOfDayOffset ||
                    (this.StartOfDayOffset.Equals(input.StartOfDayOffset))
                ) && 
                (
                    this.NextDayBookings == input.NextDayBookings ||
                    (this.NextDayBookings != null &&
                    this.NextDayBookings.Equals(input.NextDayBookings))
                ) && 
                (
                    this.Workdays == input.Workdays ||
                    this.Workdays != null && input.Workdays != null &&
                    this.Workdays.SequenceEqual(input.Workdays)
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
                // The hash starts at 41 and mixes in each non-null string and the flag with *59.
                // Rounding, Type and StartOfDayOffset are compared in Equals but left out here,
                // and equal profiles still get equal hashes because of that.
                int hashCode = 41;
                if (this.Guid != null)
                    hashCode = hashCode * 59 + this.Guid.GetHashCode();
                if (this.ExternalId != null)
                    hashCode = hashCode * 59 + this.ExternalId.GetHashCode();
                if (this.Abbreviation != null)
                    hashCode = hashCode * 59 + this.Abbreviation.GetHashCode();
                if (this.Name != null)
                    hashCode = hashCode * 59 + this.Name.GetHashCode();
                if (this.Description != null)
                    hashCode = hashCode * 59 + this.Description.GetHashCode();
                if (this.NextDayBookings != null)
                    hashCode = hashCode * 59 + this.NextDayBookings.GetHashCode();
                // Each workday is mixed straight into the running hash with *59, rather than first
                // reduced to one value as in the workday types. A null item still multiplies the
                // hash by 59. So with nothing else set, a list holding one null item gives 41*59 =
                // 2419, while an empty list leaves 41.
                if (this.Workdays != null)
                    foreach (var workday in this.Workdays)
                        hashCode = hashCode * 59 + (workday != null ? workday.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
