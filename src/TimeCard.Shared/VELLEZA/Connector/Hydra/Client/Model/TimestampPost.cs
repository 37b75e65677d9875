using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using SwaggerDateConverter = VELLEZA.Connector.Hydra.Client.Client.HydraDateConverter;
using VELLEZA.Connector.Hydra.Library;

namespace VELLEZA.Connector.Hydra.Client.Model
{
    /// <summary>
    /// 
    /// </summary>
    [DataContract]
    public class TimeStampPost :  IEquatable<TimeStampPost>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TimestampPost" /> class.
        /// </summary>
        /// <param name="MetaData">Externe Metadaten.</param>
        /// <param name="ExternalId">ExternalId of the period (Schlüsselfeld).</param>
        /// <param name="externalSystem">Externes System.</param>
        /// <param name="dateTime">Zeit der Buchung. Die Zeit ist für den Startzeitpunkt der Buchung. Es sind keine Buchungen auf 0:00:00 zulässig, um für technisch generierte Buchungen auf datetime.minvalue zu setzen (Schlüsselfeld)..</param>
        /// <param name="record">Datum der Erfassung (Schlüsselfeld).</param>
        /// <param name="employeeGuid">Guid des Mitarbeiters (exklusiv). Dies oder entweder die Personelnummer oder (ExternalId) sollte gesetzt sein..</param>
        /// <param name="employeeExternalId">Externe ID des Ansprechpartners (exklusiv). Dies oder entweder die Guid oder Personalnummer sollte gesetzt sein. Empfehlung: Immer die Guid senden..</param>
        /// <param name="bookingtype">BookingType.</param>
        /// <param name="bookingValuestage">bookingValuestage.</param>
        /// <param name="description">Freier Text, Grund für den Eintrag. Optional. Soll z.B. bei manuellen Änderungen direkt beim Ändern die Ursache vom Anwender hinterlegt werden. .</param>
        /// <param name="timeAccountGuid">Guid des Zeitkontos (exklusiv). Dies oder entweder die ExternalId oder ExternalAbbreviation sollte gesetzt werden. Empfehlung: TimeAccountGuid senden, wenn möglich. .</param>
        /// <param name="projectGuid">Guid of the Project (dominant to ProjectExternalId)..</param>
        /// <param name="projectExternalId">ExternalId of the Project. In case ProjectGuid or ProjectExternalId they are interpreted as Guid..</param>
        /// <param name="connectorIdentifier">connectorIdentifier.</param>
        [JsonConstructorAttribute]
        protected TimeStampPost() {}
        /// <summary>
        /// Every argument is optional and is stored as given; none of the rules in the property
        /// docs is checked. In particular, a DateTime at 0:00:00 is accepted, although the docs
        /// reserve that for generated bookings set to DateTime.MinValue. externalSystem precedes
        /// externalId and both are strings, so positional arguments in the wrong order compile and
        /// swap silently. JSON deserialization uses the protected parameterless constructor instead
        /// of this one.
        /// </summary>
        public TimeStampPost(List<KeyValuePair<string, string>> metadata = default(List<KeyValuePair<string, string>>), string externalSystem = default(string), string externalId = default(string), DateTime dateTime = default(DateTime), DateTime record = default(DateTime), string employeeGuid = default(string), string employeeExternalId = default(string), TimeStamp_BookingType bookingtype = default(TimeStamp_BookingType), TimeStamp_ValueStage bookingValuestage = default(TimeStamp_ValueStage), string description = default(string), string timeAccountGuid = default(string), string projectGuid = default(string), string projectExternalId = default(string), string connectorIdentifier = default(string))
        {
            // dateTime and record default to DateTime.MinValue, and ToJson then leaves them out of
            // the payload entirely.
            DateTime = dateTime;
            Record = record;
            MetaData = metadata;
            // BookingType and BookingValueStage at enum value 0 are also left out by ToJson.
            BookingType = bookingtype;
            BookingValueStage = bookingValuestage;
            ExternalSystem = externalSystem;
            ExternalId = externalId;
            EmployeeGuid = employeeGuid;
            EmployeeExternalId = employeeExternalId;
            Description = description;
            TimeAccountGuid = timeAccountGuid;
            ProjectGuid = projectGuid;
            ProjectExternalId = projectExternalId;
            ConnectorIdentifier = connectorIdentifier;
        }
        
        /// <summary>
        /// Externe Metadaten
        /// </summary>
        /// <value>Externe Metadaten</value>
        [DataMember(Name="MetaData", EmitDefaultValue=false)]
        public List<KeyValuePair<string, string>> MetaData { get; set; }

        /// <summary>
        /// Externes System
        /// </summary>
        /// <value>Externes System</value>
        [DataMember(Name="ExternalSystem", EmitDefaultValue=false)]
        public string ExternalSystem { get; set; }
        /// <summary>
        /// ExternalId of the period (Schlüsselfeld)
        /// </summary>
        /// <value>ExternalId of the period (Schlüsselfeld)</value>
        [DataMember(Name="ExternalId", EmitDefaultValue=false)]
        public string ExternalId { get; set; }

        /// <summary>
        /// Zeit der Buchung. Die Zeit ist für den Startzeitpunkt der Buchung. Es sind keine Buchungen auf 0:00:00 zulässig, um für technisch generierte Buchungen auf datetime.minvalue zu setzen (Schlüsselfeld).
        /// </summary>
        /// <value>Zeit der Buchung. Die Zeit ist für den Startzeitpunkt der Buchung. Es sind keine Buchungen auf 0:00:00 zulässig, um für technisch generierte Buchungen auf datetime.minvalue zu setzen (Schlüsselfeld).</value>
        [DataMember(Name="DateTime", EmitDefaultValue=false)]
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Datum der Erfassung (Schlüsselfeld)
        /// </summary>
        /// <value>Datum der Erfassung (Schlüsselfeld)</value>
        [DataMember(Name="Record", EmitDefaultValue=false)]
        public DateTime Record { get; set; }

        /// <summary>
        /// Guid des Mitarbeiters (exklusiv). Dies oder entweder die Personelnummer oder (ExternalId) sollte gesetzt sein.
        /// </summary>
        /// <value>Guid des Mitarbeiters (exklusiv). Dies oder entweder die Personelnummer oder (ExternalId) sollte gesetzt sein.</value>
        [DataMember(Name="EmployeeGuid", EmitDefaultValue=false)]
        public string EmployeeGuid { get; set; }

        /// <summary>
        /// Externe ID des Ansprechpartners (exklusiv). Dies oder entweder die Guid oder Personalnummer sollte gesetzt sein. Empfehlung: Immer die Guid senden.
        /// </summary>
        /// <value>Externe ID des Ansprechpartners (exklusiv). Dies oder entweder die Guid oder Personalnummer sollte gesetzt sein. Empfehlung: Immer die Guid senden.</value>
        [DataMember(Name="EmployeeExternalId", EmitDefaultValue=false)]
        public string EmployeeExternalId { get; set; }
        /// <summary>
        /// Gets or Sets BookingType
        /// </summary>
        [DataMember(Name="BookingType", EmitDefaultValue=false)]
        public TimeStamp_BookingType BookingType { get; set; }
        /// <summary>
        /// Gets or Sets BookingValueStage
        /// </summary>
        [DataMember(Name="BookingValueStage", EmitDefaultValue=false)]
        public TimeStamp_ValueStage BookingValueStage { get; set; }

        /// <summary>
        /// Freier Text, Grund für den Eintrag. Optional. Soll z.B. bei manuellen Änderungen direkt beim Ändern die Ursache vom Anwender hinterlegt werden. 
        /// </summary>
        /// <value>Freier Text, Grund für den Eintrag. Optional. Soll z.B. bei manuellen Änderungen direkt beim Ändern die Ursache vom Anwender hinterlegt werden. </value>
        [DataMember(Name="Description", EmitDefaultValue=false)]
        public string Description { get; set; }

        /// <summary>
        /// Guid des Zeitkontos (exklusiv). Dies oder entweder die ExternalId oder ExternalAbbreviation sollte gesetzt werden. Empfehlung: TimeAccountGuid senden, wenn möglich. 
        /// </summary>
        /// <value>Guid des Zeitkontos (exklusiv). Dies oder entweder die ExternalId oder ExternalAbbreviation sollte gesetzt werden. Empfehlung: TimeAccountGuid senden, wenn möglich. </value>
        [DataMember(Name="TimeAccountGuid", EmitDefaultValue=false)]
        public string TimeAccountGuid { get; set; }
        /// <summary>
        /// Guid of the Project (dominant to ProjectExternalId).
        /// </summary>
        /// <value>Guid of the Project (dominant to ProjectExternalId).</value>
        [DataMember(Name="ProjectGuid", EmitDefaultValue=false)]
        public string ProjectGuid { get; set; }
        /// <summary>
        /// ExternalId of the Project. In case ProjectGuid or ProjectExternalId they are interpreted as Guid.
        /// </summary>
        /// <value>ExternalId of the Project. In case ProjectGuid or ProjectExternalId they are interpreted as Guid.</value>
        [DataMember(Name="ProjectExternalId", EmitDefaultValue=false)]
        public string ProjectExternalId { get; set; }
        /// <summary>
        /// Gets or Sets ConnectorIdentifier
        /// </summary>
        [DataMember(Name="ConnectorIdentifier", EmitDefaultValue=false)]
        public string ConnectorIdentifier { get; set; }
        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Debug text only. MetaData and Record are not printed, so two objects differing only
            // in Record print the same. The date uses the current thread culture, and null strings
            // print as an empty value after their label.
            var sb = new StringBuilder();
            sb.Append("class TimestampPost {\n");
            sb.Append("  ExternalId: ").Append(ExternalId).Append("\n");
            sb.Append("  ExternalSystem: ").Append(ExternalSystem).Append("\n");
            sb.Append("  DateTime: ").Append(DateTime).Append("\n");
            sb.Append("  EmployeeGuid: ").Append(EmployeeGuid).Append("\n");
            sb.Append("  EmployeeExternalId: ").Append(EmployeeExternalId).Append("\n");
            sb.Append("  BookingType: ").Append(BookingType).Append("\n");
            sb.Append("  BookingValueStage: ").Append(BookingValueStage).Append("\n");
            sb.Append("  Description: ").Append(Description).Append("\n");
            sb.Append("  TimeAccountGuid: ").Append(TimeAccountGuid).Append("\n");
            sb.Append("  ProjectGuid: ").Append(ProjectGuid).Append("\n");
            sb.Append("  ProjectExternalId: ").Append(ProjectExternalId).Append("\n");
            sb.Append("  ConnectorIdentifier: ").Append(ConnectorIdentifier).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }
  
        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Newtonsoft honours the DataContract attributes. Only [DataMember] properties are
            // written, under their Name, and each is dropped at its default: null strings and
            // lists, DateTime.MinValue for DateTime and Record, and 0 for the two enums. A booking
            // built without dateTime therefore goes out with no DateTime field at all.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // An object of any other type, and null, becomes a null input and compares unequal.
            return this.Equals(input as TimeStampPost);
        }

        /// <summary>
        /// Returns true if TimestampPost instances are equal
        /// </summary>
        /// <param name="input">Instance of TimestampPost to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(TimeStampPost input)
        {
            // The class does not overload ==, so this is a reference check against null only.
            if (input == null)
                return false;

            // Value equality over every property except MetaData. Strings compare ordinally and
            // case-sensitively, and two nulls are equal. DateTime and Record compare by ticks
            // only, ignoring DateTimeKind, so a UTC and a local value with the same ticks are
            // equal. Enums compare by numeric value.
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
                    this.DateTime == input.DateTime ||
                    (this.DateTime != null &&
                    this.DateTime.Equals(input.DateTime))
                ) && 
                (
                    this.Record == input.Record ||
                    (this.Record != null &&
                    this.Record.Equals(input.Record))
                ) && 
                (
                    this.EmployeeGuid == input.EmployeeGuid ||
                    (this.EmployeeGuid != null &&
                    this.EmployeeGuid.Equals(input.EmployeeGuid))
                ) && 
                (
                    this.EmployeeExternalId == input.EmployeeExternalId ||
                    (this.EmployeeExternalId != null &&
                    this.EmployeeExternalId.Equals(input.EmployeeExternalId))
                ) && 
                (
                    this.BookingType == input.BookingType ||
                    (this.BookingType != null &&
                    this.BookingType.Equals(input.BookingType))
                ) && 
                (
                    this.BookingValueStage == input.BookingValueStage ||
                    (this.BookingValueStage != null &&
                    this.BookingValueStage.Equals(input.BookingValueStage))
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
                    this.ProjectGuid == input.ProjectGuid ||
                    (this.ProjectGuid != null &&
                    this.ProjectGuid.Equals(input.ProjectGuid))
                ) && 
                (
                    this.ProjectExternalId == input.ProjectExternalId ||
                    (this.ProjectExternalId != null &&
                    this.ProjectExternalId.Equals(input.ProjectExternalId))
                ) && 
                (
                    this.ConnectorIdentifier == input.ConnectorIdentifier ||
                    (this.ConnectorIdentifier != null &&
                    this.ConnectorIdentifier.Equals(input.ConnectorIdentifier))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-add wrap around instead of throwing when the build
            // enables overflow checking.
            unchecked // Overflow is fine, just wrap
            {
                // Each hashed field multiplies the running value by 59 and adds its hash. With
                // ExternalId hashing to h, the first step gives 41 * 59 + h = 2419 + h. A null
                // ExternalId skips the step and leaves 41 for ExternalSystem.
                int hashCode = 41;
                if (this.ExternalId != null)
                    hashCode = hashCode * 59 + this.ExternalId.GetHashCode();
                if (this.ExternalSystem != null)
                    hashCode = hashCode * 59 + this.ExternalSystem.GetHashCode();
                // DateTime and Record are never null, so they are always hashed, including at
                // DateTime.MinValue.
                if (this.DateTime != null)
                    hashCode = hashCode * 59 + this.DateTime.GetHashCode();
                if (this.Record != null)
                    hashCode = hashCode * 59 + this.Record.GetHashCode();
                if (this.EmployeeGuid != null)
                    hashCode = hashCode * 59 + this.EmployeeGuid.GetHashCode();
                if (this.EmployeeExternalId != null)
                    hashCode = hashCode * 59 + this.EmployeeExternalId.GetHashCode();
                // BookingType and BookingValueStage are compared by Equals but not hashed. Equal
                // objects still hash alike, and bookings differing only in type or stage share a
                // hash.
                if (this.Description != null)
                    hashCode = hashCode * 59 + this.Description.GetHashCode();
                if (this.TimeAccountGuid != null)
                    hashCode = hashCode * 59 + this.TimeAccountGuid.GetHashCode();
                if (this.ProjectGuid != null)
                    hashCode = hashCode * 59 + this.ProjectGuid.GetHashCode();
                if (this.ProjectExternalId != null)
                    hashCode = hashCode * 59 + this.ProjectExternalId.GetHashCode();
                if (this.ConnectorIdentifier != null)
                    hashCode = hashCode * 59 + this.ConnectorIdentifier.GetHashCode();
                // String hash codes can differ between processes and platforms, so keep the result
                // to in-memory sets and dictionaries. Do not change a hashed field while the
                // object is stored in one.
                return hashCode;
            }
        }
    }

}
