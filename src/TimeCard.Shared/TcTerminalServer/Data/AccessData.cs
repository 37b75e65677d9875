/*
 * Bundles the settings and access lists one access terminal needs, serialized as a Response. The
 * outer class keeps the R1, R2, open-time, external-sensor and alarm settings in private fields
 * with defaults. It exposes each one through a DataMember property and carries lists of
 * TerminalAccessPerson entries, visitor cards, LockTimes windows and locked key strings. TimeStamp
 * and MaxValidDate come from the clock when the object is constructed. The nested types are plain
 * serialized records with no logic.
 */
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.TcTerminalServer.Responses;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace Brabenia.TimeCard.TcTerminalServer.Data
{
    [DataContract]
    public sealed class AccessData : Response
    {

        public AccessData()
        {
        }

        [DataContract]
        public sealed class VisitorccessDataWrapper
        {
            public VisitorccessDataWrapper() { }

            [DataMember]
            public int Card_key { get => this.card_key; set => this.card_key = value; }
            [DataMember]
            public DateTimeOffset Start { get => this.start; set => this.start = value; }
            [DataMember]
            public DateTimeOffset End { get => this.end; set => this.end = value; }

            private int card_key = 0;
            private DateTimeOffset start = default(DateTimeOffset);
            private DateTimeOffset end = default(DateTimeOffset);
        }





        /// <summary>
        /// Backing fields for the DataMember properties below. The initial numbers are what a
        /// freshly constructed object sends when nothing is assigned, e.g. R1Time 5, R2Time 10 and
        /// OpenTime 10.
        /// </summary>
        String name = String.Empty;
        String desc = String.Empty;
        int r1Time = 5;
        int r1Flag = 0;
        int r1Flag2 = 0;
        int r2Time = 10;
        int r2Flag = 0;
        int r2Flag2 = 0;
        int openTime = 10;
        int openFlagMode = 0;
        int openTimeFlag = 129;
        bool deviceAlarmToMsg = false;
        int extSensor = 0;
        int extSensorFlag = 129;
        bool sensorAlertToMsg = false;
        int addFlag = 0;
        int state = 0;
        BluetoothZukoData bluetoothData = new BluetoothZukoData();
        List<LockTimes> lockTimes = new List<LockTimes>();
        List<string> lockedKeys = new List<string>();
        List<VisitorccessDataWrapper> visitorList = new List<VisitorccessDataWrapper>();



        /// <summary>
        /// Set from DateTime.Now, in local time, when the object is constructed.
        /// </summary>
        [DataMember]
        public System.DateTime TimeStamp = DateTime.Now;

        /// <summary>
        /// Computed by its own DateTime.Now call at construction, 365 days ahead of that moment.
        /// </summary>
        [DataMember]
        public DateTime MaxValidDate = DateTime.Now.AddDays(365);

        /// <summary>
        /// Each property only reads and writes its backing field, so the setters accept any value
        /// without checks, including null for the lists.
        /// </summary>
        [DataMember]
        public List<TerminalAccessPerson> AccessPersons { get => this.accessPersons; set => this.accessPersons = value; }
        [DataMember]
        public List<VisitorccessDataWrapper> VisitorList { get => this.visitorList; set => this.visitorList = value; }
        [DataMember]
        public string Name { get => this.name; set => this.name = value; }
        [DataMember]
        public string Desc { get => this.desc; set => this.desc = value; }
        [DataMember]
        public int R1Time { get => this.r1Time; set => this.r1Time = value; }
        [DataMember]
        public int R1Flag { get => this.r1Flag; set => this.r1Flag = value; }
        [DataMember]
        public int R1Flag2 { get => this.r1Flag2; set => this.r1Flag2 = value; }
        [DataMember]
        public int R2Time { get => this.r2Time; set => this.r2Time = value; }
        [DataMember]
        public int R2Flag { get => this.r2Flag; set => this.r2Flag = value; }
        [DataMember]
        public int R2Flag2 { get => this.r2Flag2; set => this.r2Flag2 = value; }
        [DataMember]
        public int OpenTime { get => this.openTime; set => this.openTime = value; }
        [DataMember]
        public int OpenFlagMode { get => this.openFlagMode; set => this.openFlagMode = value; }
        [DataMember]
        public int OpenTimeFlag { get => this.openTimeFlag; set => this.openTimeFlag = value; }
        [DataMember]
        public bool DeviceAlarmToMsg { get => this.deviceAlarmToMsg; set => this.deviceAlarmToMsg = value; }
        [DataMember]
        public int ExtSensor { get => this.extSensor; set => this.extSensor = value; }
        [DataMember]
        public int ExtSensorFlag { get => this.extSensorFlag; set => this.extSensorFlag = value; }
        [DataMember]
        public bool SensorAlertToMsg { get => this.sensorAlertToMsg; set => this.sensorAlertToMsg = value; }


        /// <summary>
        /// AddFlag and State pass through unchanged like the other int settings; a new object sends
        /// 0 for both.
        /// </summary>
        [DataMember]
        public int AddFlag { get => this.addFlag; set => this.addFlag = value; }
        [DataMember]
        public int State { get => this.state; set => this.state = value; }
        [DataMember]
        public List<LockTimes> Locktimes { get => this.lockTimes; set => this.lockTimes = value; }
        [DataMember]
        public List<string> LockedKeys { get => this.lockedKeys; set => this.lockedKeys = value; }




        [DataContract]
        public sealed class LockTimes
        {
            [DataMember]
            public int Id { get; set; }
            [DataMember]
            public string Name { get; set; }
            [DataMember]
            public string Description { get; set; }
            [DataMember]
            public TimeSpan From { get; set; }
            [DataMember]
            public TimeSpan To { get; set; }
            [DataMember]
            public bool Allowed { get; set; }
            [DataMember]
            public DateTime Begin { get; set; }
            [DataMember]
            public Nullable<DateTime> End { get; set; }
            [DataMember]
            public int Iteration { get; set; }
            [DataMember]
            public int WeekDayMask { get; set; }
          }

        [DataContract]
        public sealed class AccessKey
        {
            [DataMember]
            public string Key { get; set; }
            [DataMember]
            public BluetoothZukoData.AccessKeyType Type { get; set; } = BluetoothZukoData.AccessKeyType.RFID;
        }
        [DataContract]
        public sealed class TerminalAccessPerson
        {
            [DataMember]
            public int Id { get; set; }
            [DataMember]
            public string Name { get; set; }
            [DataMember]
            public string Description { get; set; }
            [DataMember]
            public TimeSpan From { get; set; }
            [DataMember]
            public TimeSpan To { get; set; }
            [DataMember]
            public bool Allowed { get; set; }
            [DataMember]
            public DateTime Begin { get; set; }
            [DataMember]
            public Nullable<DateTime> End { get; set; }
            [DataMember]
            public int Iteration { get; set; }
            [DataMember]
            public int WeekDayMask { get; set; }
            [DataMember]
            public Nullable<int> refPerson { get; set; }
            [DataMember]
            public String Firstname { get; set; }
            [DataMember]
            public String Surname { get; set; }
            [DataMember]
            public String accesskey { get; set; }
            [DataMember]
            public DateTime AcpersValidFrom { get; set; }
            [DataMember]
            public Nullable<DateTime> AcpersValidTo { get; set; }
            [DataMember]
            public DateTime PersongValidFrom { get; set; }
            [DataMember]
            public Nullable<DateTime> PersongValidTo { get; set; }
            [DataMember]
            public DateTime AcKeyValidFrom { get; set; }
            [DataMember]
            public Nullable<DateTime> AcKeyValidTo { get; set; }
        }

        /// <summary>
        /// Unlike the visitor, lock-time and locked-key lists, this field has no initializer, so
        /// AccessPersons returns null until a list is assigned.
        /// </summary>
        private List<TerminalAccessPerson> accessPersons;
    }
}
