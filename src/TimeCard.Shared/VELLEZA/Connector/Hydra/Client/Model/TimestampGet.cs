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
    public class TimestampGet :  IEquatable<TimestampGet>
    { 
        /// <summary>
        /// Initializes a new instance of the <see cref="TimestampGet" /> class.
        /// </summary>
        /// <param name="MetaData">Externe Metadaten.</param>
        /// <param name="Guid">Eindeutiger Identifier für ein Objekt, von Hydra generiert. Wenn nicht gesetzt, sollte ExternalId buchungsweit eindeutig sein. Von Hydra generierte Werte.  .</param>
        /// <param name="ExternalId">External ID (eindeutiger Schlüssel über das Gesamtsystem hinweg). Wenn nicht gesetzt, sollte Nummer buchungsweit eindeutig sein..</param>
        /// <param name="DateTime">Buchungszeitpunkt. Die Zeit ist für den Startzeitpunkt der Buchung. Bei TimestampGet kann z.B. bei technisch generierten Buchungen (Pausenbuchungen) DateTime auf datetime.MinValue sein.</param>
        /// <param name="EmployeeGuid">Guid des Mitarbeiters (exklusiv). Dies oder entweder die Personelnummer oder (ExternalId) sollte gesetzt sein..</param>
        /// <param name="EmployeePersonnelNumber">Personalnummer des Mitarbeiters (exklusiv). Dies oder entweder die Guid oder (ExternalId) sollte gesetzt sein. Empfehlung: Immer die Guid senden.</param>
        /// <param name="EmployeeExternalId">Externe ID des Ansprechpartners (exklusiv). Dies oder entweder die Guid oder Personalnummer sollte gesetzt sein. Empfehlung: Immer die Guid senden..</param>
        /// <param name="BookingType">BookingType.</param>
        /// <param name="BookingValueStage">BookingValueStage.</param>
        /// <param name="Description">Freier Text, Grund für den Eintrag. Optional. Soll z.B. bei manuellen Änderungen direkt beim Ändern die Ursache vom Anwender hinterlegt werden. .</param>
        /// <param name="TimeAccountGuid">Guid des Zeitkontos (exklusiv). Dies oder entweder die ExternalId oder ExternalAbbreviation sollte gesetzt werden. Empfehlung: TimeAccountGuid senden, wenn möglich. .</param>
        /// <param name="TimeAccountExternalId">Externe Id des Buchungsarten (exklusiv). Dies oder entweder die TimeAccountGuid oder ExternalAbbreviation sollte gesetzt werden. Empfehlung: TimeAccountGuid senden, wenn möglich. .</param>
        /// <param name="TimeAccountExternalAbbreviation">Externe Abkürzung der Buchungsarten (exklusiv). Dies oder entweder die TimeAccountGuid oder ExternalId sollte gesetzt werden. Empfehlung: TimeAccountGuid senden, wenn möglich. .</param>
        /// <param name="ProjectGuid">Guid of the Project (dominant to ProjectExternalId).</param>
        /// <param name="ProjectExternalId">ExternalId of the Project. In case ProjectGuid or ProjectExternalId they are interpreted as Guid·.</param>
        public TimestampGet(List<KeyValuePair<string, string>> metadata = default(List<KeyValuePair<string, string>>), string guid = default(string), string externalId = default(string), Nullable<DateTime> dateTime = default(Nullable<DateTime>), string employeeGuid = default(string), string employeePersonnelNumber = default(string), string employeeExternalId = default(string), TimeStamp_BookingType type = default(TimeStamp_BookingType), TimeStamp_ValueStage valuestage = default(TimeStamp_ValueStage), string description = default(string), string timeAccountGuid = default(string), string timeAccountExternalId = default(string), string timeAccountExternalAbbreviation = default(string), string projectGuid = default(string), string projectExternalId = default(string))
        {
            // There is no parameterless constructor, so Newtonsoft has to build instances through
            // this one. Every argument is optional. ConnectorIdentifier has no parameter and stays
            // null unless assigned afterwards.
            MetaData = metadata;
            Guid = guid;
            ExternalId = externalId;
            // dateTime defaults to null, not DateTime.MinValue. ToJson omits a null but still
            // writes MinValue, which the property docs allow for generated break bookings.
            DateTime = dateTime;
            EmployeeGuid = employeeGuid;
            EmployeePersonnelNumber = employeePersonnelNumber;
            EmployeeExternalId = employeeExternalId;
            // The booking type arrives through the parameter named type and the value stage
            // through valuestage. Both are left out by ToJson while at enum value 0.
            BookingType = type;
            BookingValueStage = valuestage;
            Description = description;
            TimeAccountGuid = timeAccountGuid;
            TimeAccountExternalId = timeAccountExternalId;
            TimeAccountExternalAbbreviation = timeAccountExternalAbbreviation;
            ProjectGuid = projectGuid;
            ProjectExternalId = projectExternalId;
        }
        
        /// <summary>
        /// Externe Metadaten
        /// </summary>
        /// <value>Externe Metadaten</value>
        [DataMember(Name="MetaData", EmitDefaultValue=false)]
        public List<KeyValuePair<string, string>> MetaData { get; set; }
        /// <summary>
        /// Eindeutiger Identifier für ein Objekt, von Hydra generiert. Wenn nicht gesetzt, sollte ExternalId buchungsweit eindeutig sein. Von Hydra generierte Werte.  
        /// </summary>
        /// <value>Eindeutiger Identifier für ein Objekt, von Hydra generiert. Wenn nicht gesetzt, sollte ExternalId buchungsweit eindeutig sein. Von Hydra generierte Werte.  </value>
        [DataMember(Name="Guid", EmitDefaultValue=false)]
        public string Guid { get; set; }
        /// <summary>
        /// External ID (eindeutiger Schlüssel über das Gesamtsystem hinweg). Wenn nicht gesetzt, sollte Nummer buchungsweit eindeutig sein.
        /// </summary>
        /// <value>External ID (eindeutiger Schlüssel über das Gesamtsystem hinweg). Wenn nicht gesetzt, sollte Nummer buchungsweit eindeutig sein.</value>
        [DataMember(Name="ExternalId", EmitDefaultValue=false)]
        public string ExternalId { get; set; }
        /// <summary>
        /// Buchungszeitpunkt. Die Zeit ist für den Startzeitpunkt der Buchung. Bei TimestampGet kann z.B. bei technisch generierten Buchungen (Pausenbuchungen) DateTime auf datetime.MinValue sein
        /// </summary>
        /// <value>Buchungszeitpunkt. Die Zeit ist für den Startzeitpunkt der Buchung. Bei TimestampGet kann z.B. bei technisch generierten Buchungen (Pausenbuchungen) DateTime auf datetime.MinValue sein</value>
        [DataMember(Name="DateTime", EmitDefaultValue=false)]
        public Nullable<DateTime> DateTime { get; set; }
        /// <summary>
        /// Guid des Mitarbeiters (exklusiv). Dies oder entweder die Personelnummer oder (ExternalId) sollte gesetzt sein.
        /// </summary>
        /// <value>Guid des Mitarbeiters (exklusiv). Dies oder entweder die Personelnummer oder (ExternalId) sollte gesetzt sein.</value>
        [DataMember(Name="EmployeeGuid", EmitDefaultValue=false)]
        public string EmployeeGuid { get; set; }
        /// <summary>
        /// Personalnummer des Mitarbeiters (exklusiv). Dies oder entweder die Guid oder (ExternalId) sollte gesetzt sein. Empfehlung: Immer die Guid senden
        /// </summary>
        /// <value>Personalnummer des Mitarbeiters (exklusiv). Dies oder entweder die Guid oder (ExternalId) sollte gesetzt sein. Empfehlung: Immer die Guid senden</value>
        [DataMember(Name="EmployeePersonnelNumber", EmitDefaultValue=false)]
        public string EmployeePersonnelNumber { get; set; }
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
        /// Externe Id des Buchungsarten (exklusiv). Dies oder entweder die TimeAccountGuid oder ExternalAbbreviation sollte gesetzt werden. Empfehlung: TimeAccountGuid senden, wenn möglich. 
        /// </summary>
        /// <value>Externe Id des Buchungsarten (exklusiv). Dies oder entweder die TimeAccountGuid oder ExternalAbbreviation sollte gesetzt werden. Empfehlung: TimeAccountGuid senden, wenn möglich. </value>
        [DataMember(Name="TimeAccountExternalId", EmitDefaultValue=false)]
        public string TimeAccountExternalId { get; set; }
        /// <summary>
        /// Externe Abkürzung der Buchungsarten (exklusiv). Dies oder entweder die TimeAccountGuid oder ExternalId sollte gesetzt werden. Empfehlung: TimeAccountGuid senden, wenn möglich. 
        /// </summary>
        /// <value>Externe Abkürzung der Buchungsarten (exklusiv). Dies oder entweder die TimeAccountGuid oder ExternalId sollte gesetzt werden. Empfehlung: TimeAccountGuid senden, wenn möglich. </value>
        [DataMember(Name="TimeAccountExternalAbbreviation", EmitDefaultValue=false)]
        public string TimeAccountExternalAbbreviation { get; set; }
        /// <summary>
        /// Guid of the Project (dominant to ProjectExternalId)
        /// </summary>
        /// <value>Guid of the Project (dominant to ProjectExternalId)</value>
        [DataMember(Name="ProjectGuid", EmitDefaultValue=false)]
        public string ProjectGuid { get; set; }
        /// <summary>
        /// ExternalId of the Project. In case ProjectGuid or ProjectExternalId they are interpreted as Guid·
        /// </summary>
        /// <value>ExternalId of the Project. In case ProjectGuid or ProjectExternalId they are interpreted as Guid·</value>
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
            // Debug text only. MetaData, BookingValueStage and ConnectorIdentifier are not
            // printed, and a null DateTime or string prints as an empty value after its label.
            var sb = new StringBuilder();
            sb.Append("class TimestampGet {\n");
            sb.Append("  Guid: ").Append(Guid).Append("\n");
            sb.Append("  ExternalId: ").Append(ExternalId).Append("\n");
            // The date is formatted with the current thread culture, so the text differs between
            // machines.
            sb.Append("  DateTime: ").Append(DateTime).Append("\n");
            sb.Append("  EmployeeGuid: ").Append(EmployeeGuid).Append("\n");
            sb.Append("  EmployeePersonnelNumber: ").Append(EmployeePersonnelNumber).Append("\n");
            sb.Append("  EmployeeExternalId: ").Append(EmployeeExternalId).Append("\n");
            // An enum prints by member name; a number not defined in the enum prints as the
            // number.
            sb.Append("  BookingType: ").Append(BookingType).Append("\n");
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
            // Newtonsoft honours the DataContract attributes. Only [DataMember] properties are
            // written, under their Name, and each is dropped while at the default of its type. For
            // the nullable DateTime that default is null, so a MinValue is still sent. For
            // BookingType and BookingValueStage it is enum value 0. No date converter is attached
            // here.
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
            return this.Equals(input as TimestampGet);
        }

        /// <summary>
        /// Returns true if TimestampGet instances are equal
        /// </summary>
        /// <param name="input">Instance of TimestampGet to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(TimestampGet input)
        {
            // The class does not overload ==, so this is a reference check against null only.
            if (input == null)
                return false;

            // Value equality over every property except MetaData and ConnectorIdentifier, so
            // bookings differing only in those count as equal. Strings compare ordinally and
            // case-sensitively, and two nulls are equal. DateTime uses the Nullable == operator:
            // both null is equal, one null is not, and two values compare by ticks only, ignoring
            // DateTimeKind. Enums compare by numeric value.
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
            // unchecked lets the multiply-and-add wrap around instead of throwing when the build
            // enables overflow checking.
            unchecked // Overflow is fine, just wrap
            {
                // Each non-null field multiplies the running value by 59 and adds its own hash.
                // With Guid hashing to g and ExternalId null, the value after the first two fields
                // is 41 * 59 + g = 2419 + g.
                int hashCode = 41;
                if (this.Guid != null)
                    hashCode = hashCode * 59 + this.Guid.GetHashCode();
                if (this.ExternalId != null)
                    hashCode = hashCode * 59 + this.ExternalId.GetHashCode();
                // A null DateTime is skipped, while DateTime.MinValue is hashed like any other
                // date.
                if (this.DateTime != null)
                    hashCode = hashCode * 59 + this.DateTime.GetHashCode();
                if (this.EmployeeGuid != null)
                    hashCode = hashCode * 59 + this.EmployeeGuid.GetHashCode();
                if (this.EmployeePersonnelNumber != null)
                    hashCode = hashCode * 59 + this.EmployeePersonnelNumber.GetHashCode();
                if (this.EmployeeExternalId != null)
                    hashCode = hashCode * 59 + this.EmployeeExternalId.GetHashCode();
                // BookingType and BookingValueStage are compared by Equals but not hashed. Equal
                // objects still hash alike, and bookings differing only in type or stage share a
                // hash.
                if (this.Description != null)
                    hashCode = hashCode * 59 + this.Description.GetHashCode();
                if (this.TimeAccountGuid != null)
                    hashCode = hashCode * 59 + this.TimeAccountGuid.GetHashCode();
                if (this.TimeAccountExternalId != null)
                    hashCode = hashCode * 59 + this.TimeAccountExternalId.GetHashCode();
                if (this.TimeAccountExternalAbbreviation != null)
                    hashCode = hashCode * 59 + this.TimeAccountExternalAbbreviation.GetHashCode();
                if (this.ProjectGuid != null)
                    hashCode = hashCode * 59 + this.ProjectGuid.GetHashCode();
                if (this.ProjectExternalId != null)
                    hashCode = hashCode * 59 + this.ProjectExternalId.GetHashCode();
                // String hash codes can differ between processes and platforms, so keep the result
                // to in-memory sets and dictionaries. Do not change a hashed field while the
                // object is stored in one.
                return hashCode;
            }
        }
    }

}
