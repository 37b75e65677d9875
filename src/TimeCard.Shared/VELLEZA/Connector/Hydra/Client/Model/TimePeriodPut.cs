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
    public class TimePeriodPut :  IEquatable<TimePeriodPut>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TimePeriodPut" /> class.
        /// </summary>
        /// <param name="MetaData">Externe Metadaten.</param>
        /// <param name="ExternalId">ExternalId of the period (Schlüsselfeld).</param>
        /// <param name="record">Datum der Erfassung (Schlüsselfeld).</param>
        /// <param name="Datetime">In case of add a booking, you should append this timestamp. In case of append only overtime to the booking, you should append this timestamp of the first booking (generated booking). In case of append break(s) to the booking, you should append this timestamp of the first booking (booking before the break)..</param>
        /// <param name="start">Beginn der Buchung, ausgewertet wird nur die Zeit, optional. Wichtig für die spätere Auswertung der Pausenabzüge, in der Hydra sollte kein Start und ein Ende sondern nur eine Dauer gebucht werden. Deshalb: Dauer = Ende der Arbeit minus Beginn der Arbeit minus Pausenabzüge..</param>
        /// <param name="end">Ende der Buchung, ausgewertet wird nur die Zeit, optional. Wichtig für die spätere Auswertung der Pausenabzüge, in der Hydra sollte kein Start und ein Ende sondern nur eine Dauer gebucht werden. Deshalb: Dauer = Ende der Arbeit minus Beginn der Arbeit minus Pausenabzüge..</param>
        /// <param name="EmployeeGuid">Guid des Mitarbeiters (exklusiv). Dies oder entweder die Personelnummer oder (ExternalId) sollte gesetzt sein..</param>
        /// <param name="EmployeePersonnelNumber">Personalnummer des Mitarbeiters (exklusiv). Dies oder entweder die Guid oder (ExternalId) sollte gesetzt sein. Empfehlung: Immer die Guid senden.</param>
        /// <param name="EmployeeExternalId">Externe ID des Ansprechpartners (exklusiv). Dies oder entweder die Guid oder Personalnummer sollte gesetzt sein. Empfehlung: Immer die Guid senden..</param>
        /// <param name="Seconds">Dauer in Sekunden. Wenn gesetzt, sollte Days auf 0 sein..</param>
        /// <param name="Days">Dauer in Tagen. Wenn gesetzt, sollte Seconds auf 0 sein..</param>
        /// <param name="TimeAccountGuid">Guid des Zeitkontos (exklusiv). Dies oder entweder die ExternalId oder ExternalAbbreviation sollte gesetzt werden. Empfehlung: TimeAccountGuid senden, wenn möglich. .</param>
        /// <param name="TimeAccountExternalId">Externe Id des Buchungsarten (exklusiv). Dies oder entweder die TimeAccountGuid oder ExternalAbbreviation sollte gesetzt werden. Empfehlung: TimeAccountGuid senden, wenn möglich. .</param>
        /// <param name="TimeAccountExternalAbbreviation">Externe Abkürzung der Buchungsarten (exklusiv). Dies oder entweder die TimeAccountGuid oder ExternalId sollte gesetzt werden. Empfehlung: TimeAccountGuid senden, wenn möglich. .</param>
        /// <param name="ProjectGuid">Guid of the Project (dominant to ProjectExternalId)..</param>
        /// <param name="ProjectExternalId">ExternalId of the Project. In case ProjectGuid or ProjectExternalId they are interpreted as Guid..</param>
        /// <param name="costunit1">Reference to CostUnit1. Can have some predefined values c.f. ($ref:CostUnit).</param>
        /// <param name="costunit2">Reference to CostUnit2. Can have some predefined values c.f. ($ref:CostUnit).</param>
        /// <param name="valuetype">Resulting value type c.f.  (TimePeriod_ValueType).</param>
        /// <param name="connectorIdentifier">connectorIdentifier.</param>
        /// <param name="periodType">periodType.</param>
        [JsonConstructorAttribute]
        protected TimePeriodPut()
        {
        }
        /// <summary>
        /// Every argument is optional and is stored as given. The exclusive rules in the property
        /// docs are not checked here: EmployeeGuid and EmployeePersonnelNumber can both be passed,
        /// and so can Seconds and Days, and the object keeps both. JSON deserialization goes
        /// through the protected parameterless constructor, so values read from JSON never pass
        /// through this one.
        /// </summary>
        public TimePeriodPut(List<KeyValuePair<string, string>> metadata = default(List<KeyValuePair<string, string>>), string externalId = default(string), DateTime record = default(DateTime), DateTime datetime = default(DateTime), DateTime start = default(DateTime), DateTime end = default(DateTime), string employeeGuid = default(string), string employeePersonnelNumber = default(string), string employeeExternalId = default(string), int seconds = default(int), float days = default(float), string timeAccountGuid = default(string), string timeAccountExternalId = default(string), string timeAccountExternalAbbreviation = default(string), string projectGuid = default(string), string projectExternalId = default(string), TimePeriod_ValueType valuetype = default(TimePeriod_ValueType), string costunit1 = default(string), string costunit2 = default(string), string connectorIdentifier = default(string), TimePeriod_PeriodType periodType = default(TimePeriod_PeriodType))
        {
            // Record, DateTime, Start and End stay at DateTime.MinValue when omitted. At that
            // value ToJson leaves them out of the payload entirely rather than sending a minimum
            // date.
            Record = record;
            DateTime = datetime;
            Start = start;
            End = end;
            MetaData = metadata;
            ExternalId = externalId;
            EmployeeGuid = employeeGuid;
            EmployeePersonnelNumber = employeePersonnelNumber;
            EmployeeExternalId = employeeExternalId;
            // Seconds and Days default to 0, which ToJson also omits, so a period with neither set
            // goes out without any duration field. For example, seconds = 3600 with days left at 0
            // sends only "Seconds": 3600.
            Seconds = seconds;
            Days = days;
            TimeAccountGuid = timeAccountGuid;
            TimeAccountExternalId = timeAccountExternalId;
            TimeAccountExternalAbbreviation = timeAccountExternalAbbreviation;
            ProjectGuid = projectGuid;
            ProjectExternalId = projectExternalId;
            // ValueType is dropped from JSON while at enum value 0. PeriodType, assigned below,
            // has no such flag and is written even at its default.
            ValueType = valuetype;
            CostUnit1 = costunit1;
            CostUnit2 = costunit2;
            // ConnectorIdentifier is serialised but plays no part in Equals or GetHashCode.
            ConnectorIdentifier = connectorIdentifier;
            PeriodType = periodType;
        }
        
        /// <summary>
        /// Externe Metadaten
        /// </summary>
        /// <value>Externe Metadaten</value>
        [DataMember(Name="MetaData", EmitDefaultValue=false)]
        public List<KeyValuePair<string, string>> MetaData { get; set; }
        /// <summary>
        /// ExternalId of the period (Schlüsselfeld)
        /// </summary>
        /// <value>ExternalId of the period (Schlüsselfeld)</value>
        [DataMember(Name="ExternalId", EmitDefaultValue=false)]
        public string ExternalId { get; set; }

        /// <summary>
        /// Datum der Erfassung (Schlüsselfeld)
        /// </summary>
        /// <value>Datum der Erfassung (Schlüsselfeld)</value>
        [DataMember(Name="Record", EmitDefaultValue=false)]
        public DateTime Record { get; set; }

        /// <summary>
        /// In case of add a booking, you should append this timestamp. In case of append only overtime to the booking, you should append this timestamp of the first booking (generated booking). In case of append break(s) to the booking, you should append this timestamp of the first booking (booking before the break).
        /// </summary>
        /// <value>In case of add a booking, you should append this timestamp. In case of append only overtime to the booking, you should append this timestamp of the first booking (generated booking). In case of append break(s) to the booking, you should append this timestamp of the first booking (booking before the break).</value>
        [DataMember(Name="DateTime", EmitDefaultValue=false)]
        [JsonConverter(typeof(SwaggerDateConverter))]
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Beginn der Buchung, ausgewertet wird nur die Zeit, optional. Wichtig für die spätere Auswertung der Pausenabzüge, in der Hydra sollte kein Start und ein Ende sondern nur eine Dauer gebucht werden. Deshalb: Dauer = Ende der Arbeit minus Beginn der Arbeit minus Pausenabzüge.
        /// </summary>
        /// <value>Beginn der Buchung, ausgewertet wird nur die Zeit, optional. Wichtig für die spätere Auswertung der Pausenabzüge, in der Hydra sollte kein Start und ein Ende sondern nur eine Dauer gebucht werden. Deshalb: Dauer = Ende der Arbeit minus Beginn der Arbeit minus Pausenabzüge.</value>
        [DataMember(Name="Start", EmitDefaultValue=false)]
        public DateTime Start { get; set; }

        /// <summary>
        /// Ende der Buchung, ausgewertet wird nur die Zeit, optional. Wichtig für die spätere Auswertung der Pausenabzüge, in der Hydra sollte kein Start und ein Ende sondern nur eine Dauer gebucht werden. Deshalb: Dauer = Ende der Arbeit minus Beginn der Arbeit minus Pausenabzüge.
        /// </summary>
        /// <value>Ende der Buchung, ausgewertet wird nur die Zeit, optional. Wichtig für die spätere Auswertung der Pausenabzüge, in der Hydra sollte kein Start und ein Ende sondern nur eine Dauer gebucht werden. Deshalb: Dauer = Ende der Arbeit minus Beginn der Arbeit minus Pausenabzüge.</value>
        [DataMember(Name="End", EmitDefaultValue=false)]
        public DateTime End { get; set; }

        /// <summary>
        /// Gets or Sets PeriodType
        /// </summary>
        [DataMember(Name="PeriodType")]
        public TimePeriod_PeriodType PeriodType { get; set; }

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
        /// Dauer in Sekunden. Wenn gesetzt, sollte Days auf 0 sein.
        /// </summary>
        /// <value>Dauer in Sekunden. Wenn gesetzt, sollte Days auf 0 sein.</value>
        [DataMember(Name="Seconds", EmitDefaultValue=false)]
        public int Seconds { get; set; }

        /// <summary>
        /// Dauer in Tagen. Wenn gesetzt, sollte Seconds auf 0 sein.
        /// </summary>
        /// <value>Dauer in Tagen. Wenn gesetzt, sollte Seconds auf 0 sein.</value>
        [DataMember(Name="Days", EmitDefaultValue=false)]
        public float Days { get; set; }

        /// <summary>
        /// Reference to CostUnit1. Can have some predefined values c.f. ($ref:CostUnit)
        /// </summary>
        /// <value>Reference to CostUnit1. Can have some predefined values c.f. ($ref:CostUnit)</value>
        [DataMember(Name="CostUnit1", EmitDefaultValue=false)]
        public string CostUnit1 { get; set; }

        /// <summary>
        /// Reference to CostUnit2. Can have some predefined values c.f. ($ref:CostUnit)
        /// </summary>
        /// <value>Reference to CostUnit2. Can have some predefined values c.f. ($ref:CostUnit)</value>
        [DataMember(Name="CostUnit2", EmitDefaultValue=false)]
        public string CostUnit2 { get; set; }

        /// <summary>
        /// Resulting value type c.f.  (TimePeriod_ValueType)
        /// </summary>
        /// <value>Resulting value type c.f.  (TimePeriod_ValueType)</value>
        [DataMember(Name="ValueType", EmitDefaultValue=false)]
        public TimePeriod_ValueType ValueType { get; set; }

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
            // Debug text, not a format to parse. Only the key, time, employee, duration,
            // time-account and project fields appear. MetaData, PeriodType, ValueType, CostUnit1,
            // CostUnit2 and ConnectorIdentifier are never printed, and a null string prints as an
            // empty value after its label.
            var sb = new StringBuilder();
            sb.Append("class TimePeriodPut {\n");
            sb.Append("  ExternalId: ").Append(ExternalId).Append("\n");
            // Dates are formatted with the current thread culture, so the same object prints
            // differently from machine to machine.
            sb.Append("  Record: ").Append(Record).Append("\n");
            sb.Append("  Datetime: ").Append(DateTime).Append("\n");
            sb.Append("  Start: ").Append(Start).Append("\n");
            sb.Append("  End: ").Append(End).Append("\n");
            sb.Append("  EmployeeGuid: ").Append(EmployeeGuid).Append("\n");
            sb.Append("  EmployeePersonnelNumber: ").Append(EmployeePersonnelNumber).Append("\n");
            sb.Append("  EmployeeExternalId: ").Append(EmployeeExternalId).Append("\n");
            sb.Append("  Seconds: ").Append(Seconds).Append("\n");
            // Days also follows the current culture: 1.5 prints as "1,5" under a German culture
            // and "1.5" under an invariant one.
            sb.Append("  Days: ").Append(Days).Append("\n");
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
            // written, under their Name, and a member marked EmitDefaultValue=false is dropped
            // while at its default: null strings and lists, 0 for Seconds and Days,
            // DateTime.MinValue for the four dates, and 0 for ValueType. PeriodType lacks that
            // flag and is always present. DateTime alone is written through SwaggerDateConverter;
            // the other dates use the serializer's default date handling.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // An object of any other type, and null, becomes a null input here and so compares
            // unequal.
            return this.Equals(input as TimePeriodPut);
        }

        /// <summary>
        /// Returns true if TimePeriodPut instances are equal
        /// </summary>
        /// <param name="input">Instance of TimePeriodPut to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(TimePeriodPut input)
        {
            // The class does not overload ==, so this is a reference check against null only.
            if (input == null)
                return false;

            // Value equality over ExternalId, the four dates, the three employee references,
            // Seconds, Days, the three time-account references and the two project references.
            // MetaData, PeriodType, ValueType, CostUnit1, CostUnit2 and ConnectorIdentifier are
            // ignored, so periods differing only in those count as equal. Strings compare
            // ordinally and case-sensitively, and two nulls are equal. Dates compare by ticks
            // alone, so a UTC and a local value with the same ticks are equal. For Days, == fails
            // for NaN but float.Equals succeeds, so two NaN durations count as equal.
            return 
                (
                    this.ExternalId == input.ExternalId ||
                    (this.ExternalId != null &&
                    this.ExternalId.Equals(input.ExternalId))
                ) && 
                (
                    this.Record == input.Record ||
                    (this.Record != null &&
                    this.Record.Equals(input.Record))
                ) && 
                (
                    this.DateTime == input.DateTime ||
                    (this.DateTime != null &&
                    this.DateTime.Equals(input.DateTime))
                ) && 
                (
                    this.Start == input.Start ||
                    (this.Start != null &&
                    this.Start.Equals(input.Start))
                ) && 
                (
                    this.End == input.End ||
                    (this.End != null &&
                    this.End.Equals(input.End))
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
                    this.Seconds == input.Seconds ||
                    (this.Seconds != null &&
                    this.Seconds.Equals(input.Seconds))
                ) && 
                (
                    this.Days == input.Days ||
                    (this.Days != null &&
                    this.Days.Equals(input.Days))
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
                // Each hashed field multiplies the running value by 59 and adds its own hash. With
                // ExternalId hashing to h, the first step gives 41 * 59 + h = 2419 + h. A null
                // ExternalId skips the step and leaves 41 for Record.
                int hashCode = 41;
                // A null reference field is skipped rather than mixed in as 0, so it leaves the
                // running value untouched.
                if (this.ExternalId != null)
                    hashCode = hashCode * 59 + this.ExternalId.GetHashCode();
                // Record, DateTime, Start and End are DateTime values and are never null, so they
                // always feed the hash, even at DateTime.MinValue.
                if (this.Record != null)
                    hashCode = hashCode * 59 + this.Record.GetHashCode();
                if (this.DateTime != null)
                    hashCode = hashCode * 59 + this.DateTime.GetHashCode();
                if (this.Start != null)
                    hashCode = hashCode * 59 + this.Start.GetHashCode();
                if (this.End != null)
                    hashCode = hashCode * 59 + this.End.GetHashCode();
                if (this.EmployeeGuid != null)
                    hashCode = hashCode * 59 + this.EmployeeGuid.GetHashCode();
                if (this.EmployeePersonnelNumber != null)
                    hashCode = hashCode * 59 + this.EmployeePersonnelNumber.GetHashCode();
                if (this.EmployeeExternalId != null)
                    hashCode = hashCode * 59 + this.EmployeeExternalId.GetHashCode();
                // Seconds and Days are compared by Equals but not hashed. Equal objects therefore
                // still hash alike, and periods differing only in duration share a hash.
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
                // String hash codes can differ between processes and platforms. Use the result
                // only for in-memory sets and dictionaries, not for storage. Changing a hashed
                // field while the object sits in a HashSet or as a Dictionary key makes it
                // unfindable there.
                return hashCode;
            }
        }
    }

}
