/*
 * Carries the fields of one timestamp record for a create or update request. It identifies the
 * employee, time account and project each by several alternative keys, next to a booking type, a
 * value stage, a description and metadata pairs. The public constructor refuses a null DateTime,
 * but the protected parameterless constructor used by Json.NET sets nothing, so deserialized
 * instances can still hold a null DateTime. ToJson writes the object as indented JSON under its
 * DataMember names, and ToString gives a readable multi-line dump. Equals and GetHashCode give
 * value equality over every field except MetaData, so two instances built from the same values
 * compare equal.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using VELLEZA.Connector.Hydra.Library;

namespace VELLEZA.Connector.Hydra.Client.Model
{
    /// <summary>
    /// Describes how timestamp entity data should look when creating/updating.
    /// </summary>
    [DataContract]
    public class TimestampPut :  IEquatable<TimestampPut>
    {
        /// <summary>
        /// Gets or Sets ConnectorIdentifier
        /// </summary>
        [DataMember(Name="ConnectorIdentifier", EmitDefaultValue=false)]
        public string ConnectorIdentifier { get; set; }

        /// <summary>
        /// Gets or Sets MetaData
        /// </summary>
        [DataMember(Name="MetaData", EmitDefaultValue=false)]
        public List<KeyValuePair<string, string>> MetaData { get; set; }

        /// <summary>
        /// Gets or Sets ExternalId
        /// </summary>
        [DataMember(Name="ExternalId", EmitDefaultValue=false)]
        public string ExternalId { get; set; }

        /// <summary>
        /// Gets or Sets DateTime
        /// </summary>
        [DataMember(Name="DateTime", EmitDefaultValue=false)]
        public DateTime? DateTime { get; set; }

        /// <summary>
        /// Gets or Sets EmployeeGuid
        /// </summary>
        [DataMember(Name="EmployeeGuid", EmitDefaultValue=false)]
        public string EmployeeGuid { get; set; }

        /// <summary>
        /// Gets or Sets EmployeePersonnelNumber
        /// </summary>
        [DataMember(Name="EmployeePersonnelNumber", EmitDefaultValue=false)]
        public string EmployeePersonnelNumber { get; set; }

        /// <summary>
        /// Gets or Sets EmployeeExternalId
        /// </summary>
        [DataMember(Name="EmployeeExternalId", EmitDefaultValue=false)]
        public string EmployeeExternalId { get; set; }

        /// <summary>
        /// Gets or Sets BookingType
        /// </summary>
        [DataMember(Name="Type", EmitDefaultValue=false)]
        public TimeStamp_BookingType BookingType { get; set; }

        /// <summary>
        /// Gets or Sets BookingValueStage
        /// </summary>
        [DataMember(Name="BookingValueStage", EmitDefaultValue=false)]
        public TimeStamp_ValueStage BookingValueStage { get; set; }

        /// <summary>
        /// Gets or Sets Description
        /// </summary>
        [DataMember(Name="Description", EmitDefaultValue=false)]
        public string Description { get; set; }

        /// <summary>
        /// Gets or Sets TimeAccountGuid
        /// </summary>
        [DataMember(Name="TimeAccountGuid", EmitDefaultValue=false)]
        public string TimeAccountGuid { get; set; }

        /// <summary>
        /// Gets or Sets TimeAccountExternalId
        /// </summary>
        [DataMember(Name="TimeAccountExternalId", EmitDefaultValue=false)]
        public string TimeAccountExternalId { get; set; }

        /// <summary>
        /// Gets or Sets TimeAccountExternalAbbreviation
        /// </summary>
        [DataMember(Name="TimeAccountExternalAbbreviation", EmitDefaultValue=false)]
        public string TimeAccountExternalAbbreviation { get; set; }

        /// <summary>
        /// Gets or Sets ProjectGuid
        /// </summary>
        [DataMember(Name="ProjectGuid", EmitDefaultValue=false)]
        public string ProjectGuid { get; set; }

        /// <summary>
        /// Gets or Sets ProjectExternalId
        /// </summary>
        [DataMember(Name="ProjectExternalId", EmitDefaultValue=false)]
        public string ProjectExternalId { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimestampPut" /> class.
        /// </summary>
        /// <param name="metadata">metadata.</param>
        /// <param name="externalId">externalId.</param>
        /// <param name="dateTime">dateTime (required).</param>
        /// <param name="employeeGuid">employeeGuid.</param>
        /// <param name="employeePersonnelNumber">employeePersonnelNumber.</param>
        /// <param name="employeeExternalId">employeeExternalId.</param>
        /// <param name="bookingtype">bookingtype.</param>
        /// <param name="valuestage">valuestage.</param>
        /// <param name="description">description.</param>
        /// <param name="timeAccountGuid">timeAccountGuid.</param>
        /// <param name="timeAccountExternalId">timeAccountExternalId.</param>
        /// <param name="timeAccountExternalAbbreviation">timeAccountExternalAbbreviation.</param>
        /// <param name="projectGuid">projectGuid.</param>
        /// <param name="projectExternalId">projectExternalId.</param>
        public TimestampPut(List<KeyValuePair<string, string>> metadata = default(List<KeyValuePair<string, string>>), string externalId = default(string), DateTime? dateTime = default(DateTime?), string employeeGuid = default(string), string employeePersonnelNumber = default(string), string employeeExternalId = default(string), TimeStamp_BookingType bookingtype = default(TimeStamp_BookingType), TimeStamp_ValueStage valuestage = default(TimeStamp_ValueStage), string description = default(string), string timeAccountGuid = default(string), string timeAccountExternalId = default(string), string timeAccountExternalAbbreviation = default(string), string projectGuid = default(string), string projectExternalId = default(string))
        {
            // to ensure "dateTime" is required (not null)
            if (dateTime == null)
            {
                // Thrown before any other property is assigned, so a failed construction leaves no
                // partly filled object. Callers must always pass dateTime even though the
                // signature defaults it to null; for example new TimestampPut(externalId: "x")
                // throws here.
                throw new InvalidDataException("dateTime is a required property for TimestampPut and cannot be null");
            }
            else
            {
                // Only this constructor guards DateTime. The protected deserialization constructor
                // skips the check and the public setter accepts null later, so code reading
                // DateTime cannot assume it has a value.
                this.DateTime = dateTime;
            }
            // The remaining arguments are stored without validation, and any combination of null
            // identifiers is accepted. MetaData keeps the caller's list reference, so later
            // changes to that list show up in this object and in its JSON.
            this.MetaData = metadata;
            // Stays at default(TimeStamp_BookingType) when the argument is omitted. With
            // EmitDefaultValue=false Json.NET leaves a default value out, so the JSON key "Type"
            // (not "BookingType") appears only for a non-default booking type.
            this.BookingType = bookingtype;
            // Same rule as the booking type: the BookingValueStage key is dropped from the JSON
            // while the value is the default.
            this.BookingValueStage = valuestage;
            this.ExternalId = externalId;
            // The employee can be referenced by guid, personnel number or external id; the
            // constructor neither requires one of them nor checks that several given ones agree.
            this.EmployeeGuid = employeeGuid;
            this.EmployeePersonnelNumber = employeePersonnelNumber;
            this.EmployeeExternalId = employeeExternalId;
            this.Description = description;
            // The time account likewise has three alternative keys (guid, external id, external
            // abbreviation), all optional here.
            this.TimeAccountGuid = timeAccountGuid;
            this.TimeAccountExternalId = timeAccountExternalId;
            this.TimeAccountExternalAbbreviation = timeAccountExternalAbbreviation;
            // The project has two alternative keys, guid and external id, both optional.
            this.ProjectGuid = projectGuid;
            this.ProjectExternalId = projectExternalId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimestampPut" /> class.
        /// for deserialization.
        /// </summary>
        [JsonConstructorAttribute]
        protected TimestampPut() {
        }
        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Builds one "  Name: value" line per property inside a "class TimestampPut { }"
            // frame; MetaData is not listed.
            var sb = new StringBuilder();
            sb.Append("class TimestampPut {\n");
            // A null string appends nothing, so a missing value shows as an empty text after the
            // colon.
            sb.Append("  ExternalId: ").Append(ExternalId).Append("\n");
            // The nullable DateTime goes through Append(object), so it is formatted with the
            // current culture's date format, and null appends nothing.
            sb.Append("  DateTime: ").Append(DateTime).Append("\n");
            sb.Append("  EmployeeGuid: ").Append(EmployeeGuid).Append("\n");
            sb.Append("  EmployeePersonnelNumber: ").Append(EmployeePersonnelNumber).Append("\n");
            sb.Append("  EmployeeExternalId: ").Append(EmployeeExternalId).Append("\n");
            // The booking type and value stage are appended through their own ToString.
            sb.Append("  BookingType: ").Append(BookingType).Append("\n");
            sb.Append("  BookingValueStage: ").Append(BookingValueStage).Append("\n");
            sb.Append("  Description: ").Append(Description).Append("\n");
            sb.Append("  TimeAccountGuid: ").Append(TimeAccountGuid).Append("\n");
            sb.Append("  TimeAccountExternalId: ").Append(TimeAccountExternalId).Append("\n");
            sb.Append("  TimeAccountExternalAbbreviation: ").Append(TimeAccountExternalAbbreviation).Append("\n");
            sb.Append("  ProjectGuid: ").Append(ProjectGuid).Append("\n");
            sb.Append("  ProjectExternalId: ").Append(ProjectExternalId).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Json.NET honours the DataContract and DataMember attributes, so only the marked
            // properties are written, under their Name values. BookingType becomes "Type", and
            // null or default values are omitted because of EmitDefaultValue=false.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // The as cast yields null for a null argument or an object of another type, and the
            // typed overload then returns false. A subclass instance still casts and is compared
            // field by field.
            return this.Equals(input as TimestampPut);
        }

        /// <summary>
        /// Returns true if TimestampPut instances are equal
        /// </summary>
        /// <param name="input">Instance of TimestampPut to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(TimestampPut input)
        {
            // This uses reference comparison, since the class defines no == operator.
            if (input == null)
                return false;

            // Each clause is true when both values are equal by ==, which covers both being null,
            // or when this side is non-null and Equals the other side. For example, ExternalId
            // null vs null is true by ==; "A" vs null is false because "A".Equals(null) is false;
            // null vs "A" is false because this side is null. MetaData takes no part, so two
            // timestamps that differ only in metadata are equal.
            return 
                (
                    this.ExternalId == input.ExternalId ||
                    (this.ExternalId != null &&
                    this.ExternalId.Equals(input.ExternalId))
                ) && 
                (
                    this.DateTime == input.DateTime ||
                    (this.DateTime != null &&
                    this.DateTime.Equals(input.DateTime))
                ) && 
                (
                    this.EmployeeGuid == input.EmployeeGuid ||
                    (this.EmployeeGuid != null &&
                    this.EmployeeGuid.Equals(input.EmployeeGuid))
                ) && 
                (
                    this.EmployeePersonnelNumber == input.EmployeePersonnelNumber ||
                    (this.EmployeePersonnelNumber != null &&
                    this.EmployeePersonnelNumber.Equals(input.EmployeePersonnelNumber))
                ) && 
                (
                    this.EmployeeExternalId == input.EmployeeExternalId ||
                    (this.EmployeeExternalId != null &&
                    this.EmployeeExternalId.Equals(input.EmployeeExternalId))
                ) && 
                (
                    this.BookingType == input.BookingType ||
                    (this.BookingType.Equals(input.BookingType))
                ) && 
                (
                    this.BookingValueStage == input.BookingValueStage ||
                    (this.BookingValueStage.Equals(input.BookingValueStage))
                ) && 
                (
                    this.Description == input.Description ||
                    (this.Description != null &&
                    this.Description.Equals(input.Description))
                ) && 
                (
                    this.TimeAccountGuid == input.TimeAccountGuid ||
                    (this.TimeAccountGuid != null &&
                    this.TimeAccountGuid.Equals(input.TimeAccountGuid))
                ) && 
                (
                    this.TimeAccountExternalId == input.TimeAccountExternalId ||
                    (this.TimeAccountExternalId != null &&
                    this.TimeAccountExternalId.Equals(input.TimeAccountExternalId))
                ) && 
                (
                    this.TimeAccountExternalAbbreviation == input.TimeAccountExternalAbbreviation ||
                    (this.TimeAccountExternalAbbreviation != null &&
                    this.TimeAccountExternalAbbreviation.Equals(input.TimeAccountExternalAbbreviation))
                ) && 
                (
                    this.ProjectGuid == input.ProjectGuid ||
                    (this.ProjectGuid != null &&
                    this.ProjectGuid.Equals(input.ProjectGuid))
                ) && 
                (
                    this.ProjectExternalId == input.ProjectExternalId ||
                    (this.ProjectExternalId != null &&
                    this.ProjectExternalId.Equals(input.ProjectExternalId))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-add wrap around the int range instead of throwing
            // when the build enables overflow checking.
            unchecked // Overflow is fine, just wrap
            {
                // Starts from 41; each non-null field multiplies the running value by 59 and adds
                // its own hash. If only ExternalId is set with hash h, the result is 41*59 + h =
                // 2419 + h; if every field is null, it is 41. Null fields are skipped rather than
                // counted as 0, so they add no multiply step.
                int hash = 41;
                // Suitable nullity checks etc, of course :)
                if (this.ExternalId != null)
                    hash = hash * 59 + this.ExternalId.GetHashCode();
                // The null check means a DateTime without a value adds no step, the same as the
                // null string fields.
                if (this.DateTime != null)
                    hash = hash * 59 + this.DateTime.GetHashCode();
                if (this.EmployeeGuid != null)
                    hash = hash * 59 + this.EmployeeGuid.GetHashCode();
                if (this.EmployeePersonnelNumber != null)
                    hash = hash * 59 + this.EmployeePersonnelNumber.GetHashCode();
                if (this.EmployeeExternalId != null)
                    hash = hash * 59 + this.EmployeeExternalId.GetHashCode();
                // BookingType, BookingValueStage and MetaData are never mixed in. This stays
                // consistent with Equals because every field hashed here is also compared there,
                // so equal instances always get equal hashes.
                if (this.Description != null)
                    hash = hash * 59 + this.Description.GetHashCode();
                if (this.TimeAccountGuid != null)
                    hash = hash * 59 + this.TimeAccountGuid.GetHashCode();
                if (this.TimeAccountExternalId != null)
                    hash = hash * 59 + this.TimeAccountExternalId.GetHashCode();
                if (this.TimeAccountExternalAbbreviation != null)
                    hash = hash * 59 + this.TimeAccountExternalAbbreviation.GetHashCode();
                if (this.ProjectGuid != null)
                    hash = hash * 59 + this.ProjectGuid.GetHashCode();
                if (this.ProjectExternalId != null)
                    hash = hash * 59 + this.ProjectExternalId.GetHashCode();
                // Because every step multiplies by 59 before adding, the same string placed in a
                // different field usually yields a different hash.
                return hash;
            }
        }
    }
}
