/*
 * Models for a device settings screen. DeviceSettingsView carries one device both as nested
 * objects and as flat fields for binding, along with license values. Each nested class wraps one
 * EntityFramework table: its parameterless constructor gives defaults for a new record, and its
 * table constructor copies a row column by column. The refDevice fields hold the owning device's
 * Id, which ACSettings calls DeviceId. DomainView and EMailView are small id/value pairs.
 */
using System;
using Brabenia.TimeCard.EntityFramework;

namespace Brabenia.TimeCard.WebServer.Models
{
    public class DeviceSettingsView
    {
        public int Id { get; set; }
        /// <summary>
        /// Device, DisplayLine, Bonobox, NewDevice and ACSettings hold the same settings as the
        /// flat fields below, but nothing in this class copies between the two forms, so code that
        /// reads both must fill both.
        /// </summary>
        public Device Device { get; set; }
        public DisplayLine DisplayLine { get; set; }
        public BranetorBox Bonobox { get; set; }
        public Gen3Device NewDevice { get; set; }
        public ACSettings ACSettings { get; set; }

        public int DeviceId { get; set; }        
        public int DeviceType { get; set; }
        public string DeviceName { get; set; }
        public string Description { get; set; }
        public string DeviceVersion { get; set; }
        public int MaxInterruptionTimeInSec { get; set; }
        public int PoolingTimeInSec { get; set; }
        public bool Active { get; set; }
        public string RestartTimeAsString { get; set; }
        

        public int SettingsId { get; set; }
        public int Relais1 { get; set; }
        public int Relais2 { get; set; }
        /// <summary>
        /// DoorOpenTime is an int here but a short on ACSettings, so values above 32767 do not fit
        /// there.
        /// </summary>
        public int DoorOpenTime { get; set; }
        public bool VCCGND { get; set; }
        public bool Relais2BlockingTime { get; set; }
        public bool Relais2OpenCase { get; set; }
        public bool Relais2OpenDoor { get; set; }
        public bool AlarmOpenCase { get; set; }
        public bool AlarmOpenDoor { get; set; }

        public string TerminalTextLeft { get; set; }
        public string TerminalTextRight { get; set; }

        /// <summary>
        /// ImagePath and DeviceTypeName start as empty strings, so they are not null unless set to
        /// null.
        /// </summary>
        public string ImagePath { get; set; } = "";
        public int Port { get; set; }
        public string Ip { get; set; }
        public string DeviceTypeName { get; set; } = "";

        public int T3DeviceID { get; set; }
        public int BonoboxDeviceID { get; set; }
        public bool T3Initialized { get; set; }
        /// <summary>
        /// PIN is an int here but a string on Gen3Device, so moving it between them needs a
        /// conversion.
        /// </summary>
        public int PIN { get; set; }

        public int SpecialModeOneProject { get; set; }
        public int[] RestrictedDepartments { get; set; }
        public int[] RestrictedGroups { get; set; }

        //LicenseInfos
        public int freelics { get; set; }
        public bool licActivated { get; set; }
        public bool IsLogLevelDetailed { get; set; }

    }


    public class Device
    {
        /// <summary>
        /// Defaults for a device not yet stored: Id -1 instead of a real id, type SeltaVia as its
        /// int value, empty texts, a 10-second maximum interruption, 3-second polling, active and
        /// not deleted. eInterface is not set and stays 0.
        /// </summary>
        public Device()
        {
            Id = -1;
            eType = (int)DeviceType.SeltaVia;
            Name = "";
            Description = "";
            Version = "";
            Language = "";
            MaxInterruptionTimeInSec = 10;
            PoolingTimeInSec = 3;
            Active = true;
            Deleted = false;
            LastOnlineTimeStamp = null;
        }

        /// <summary>
        /// Copies each column of the tblDEVICE row one to one, including the nullable
        /// LastOnlineTimeStamp.
        /// </summary>
        public Device(EntityFramework.tblDEVICE device)
        {
            Id = device.Id;
            eType = device.eType;  
            eInterface = device.eInterface;
            Name = device.Name;
            Description = device.Description;
            Version = device.Version;
            Language = device.Language;
            MaxInterruptionTimeInSec = device.MaxInterruptionTimeInSec;
            PoolingTimeInSec = device.PoolingTimeInSec;
            Active = device.Active;
            Deleted = device.Deleted;
            LastOnlineTimeStamp = device.LastOnlineTimeStamp;
        }

        public int Id { get; set; }
        /// <summary>
        /// Holds a DeviceType value as a plain int, as the default constructor shows.
        /// </summary>
        public int eType { get; set; }
        public int eInterface { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Version { get; set; }
        public string Language { get; set; }
        public int MaxInterruptionTimeInSec { get; set; }
        public int PoolingTimeInSec { get; set; }
        public bool Active { get; set; }
        public bool Deleted { get; set; }
        public DateTime? LastOnlineTimeStamp { get; set; }
    }


    public class ACSettings
    {
        /// <summary>
        /// Defaults for settings not yet stored: Id -1, DeviceId 0, both Relais values 5,
        /// DoorOpenTime 60, and every flag off.
        /// </summary>
        public ACSettings()
        {
            Id = -1;
            DeviceId = 0;

            Relais1 = 5;
            Relais2 = 5;
            DoorOpenTime = 60;

            VCCGND = false;
            Relais2BlockingTime = false;
            Relais2OpenCase = false;
            Relais2OpenDoor = false;
            AlarmOpenCase = false;
            AlarmOpenDoor = false;
        }

        /// <summary>
        /// Copies a tblDEVICE_AC_SETTINGS row; refDevice becomes DeviceId and DoorSensorOpenTime
        /// becomes DoorOpenTime, the two columns whose names differ.
        /// </summary>
        public ACSettings(EntityFramework.tblDEVICE_AC_SETTINGS settings)
        {
            Id = settings.Id;
            DeviceId = settings.refDevice;
            Relais1 = settings.Relais1;
            Relais2 = settings.Relais2;
            
            DoorOpenTime = settings.DoorSensorOpenTime;

            VCCGND = settings.VCCGND;
            Relais2BlockingTime = settings.Relais2BlockingTime;
            Relais2OpenCase = settings.Relais2OpenCase;
            Relais2OpenDoor = settings.Relais2OpenDoor;
            AlarmOpenCase = settings.AlarmOpenCase;
            AlarmOpenDoor = settings.AlarmOpenDoor;
        }

        public int Id { get; set; }
        public int DeviceId { get; set; }

        public int Relais1 { get; set; }
        public int Relais2 { get; set; }
        public short DoorOpenTime { get; set; }

        public bool VCCGND { get; set; }
        public bool Relais2BlockingTime { get; set; }
        public bool Relais2OpenCase { get; set; }
        public bool Relais2OpenDoor { get; set; }
        public bool AlarmOpenCase { get; set; }
        public bool AlarmOpenDoor { get; set; }
    }

    public class DisplayLine
    {
        /// <summary>
        /// Fills both texts with fixed defaults; Id, refDevice and LineNo stay 0.
        /// </summary>
        public DisplayLine()
        {
            TextLeft = "NORDWIND TIME";
            TextRight = "timeCard 10";
        }

        /// <summary>
        /// Copies a tblDEVICE_DISPLAYLINE row field for field.
        /// </summary>
        public DisplayLine(EntityFramework.tblDEVICE_DISPLAYLINE line)
        {
            Id = line.Id;
            refDevice = line.refDevice;
            LineNo = line.LineNo;
            TextLeft = line.TextLeft;
            TextRight = line.TextRight;

        }

        public int Id { get; set; }
        public int refDevice { get; set; }
        /// <summary>
        /// LineNo is a byte, so it ranges from 0 to 255.
        /// </summary>
        public byte LineNo { get; set; }
        public string TextLeft { get; set; }
        public string TextRight { get; set; }
    }

    /// <summary>
    /// Connection settings for a SeltaVia device.
    /// </summary>
    public class BranetorBox
    {
        public BranetorBox()
        {
            Ip = "0.0.0.0";
            Port = 6001;
        }

        /// <summary>
        /// Copies a tblDEVICE_SELTAVIA row; Certificate is not among the copied columns and stays
        /// null.
        /// </summary>
        public BranetorBox(EntityFramework.tblDEVICE_SELTAVIA branetor)
        {
            Id = branetor.Id;
            refDevice = branetor.refDevice;
            eCommuType = branetor.eCommuType;
            Port = branetor.Port;
            Ip = branetor.Ip;
            Password = branetor.Password;
            IsOffline = branetor.IsOffline;
            AddTimeIsSec = branetor.AddTimeIsSec;
        }

        public int Id { get; set; }
        public int refDevice { get; set; }
        public int eCommuType { get; set; }
        public int Port { get; set; }
        public string Ip { get; set; }
        public string Certificate { get; set; }
        public string Password { get; set; }
        public bool IsOffline { get; set; }
        /// <summary>
        /// Nullable byte, so it can be absent or hold 0 to 255.
        /// </summary>
        public byte? AddTimeIsSec { get; set; }
    }

    public class Gen3Device
    {
        /// <summary>
        /// Leaves every member at its default, so Restart is TimeSpan.Zero and RestartAsString
        /// gives 00:00.
        /// </summary>
        public Gen3Device()
        {
        }

        /// <summary>
        /// Copies a tblDEVICE_TSERVER row; Bondingmaterial and Password are not copied and stay
        /// null.
        /// </summary>
        public Gen3Device(EntityFramework.tblDEVICE_TSERVER device)
        {
            Id = device.Id;
            refDevice = device.refDevice;
            Initialized = device.Initialized;
            Restart = device.Restart;
            Ip = device.Ip;
            SerialNumber = device.SerialNumber;
            PIN = device.PIN;
        }

        public int Id { get; set; }
        public int refDevice { get; set; }
        public bool Initialized { get; set; }
        public TimeSpan Restart { get; set; }
        public string Ip { get; set; }
        public string Bondingmaterial { get; set; }
        public string Password { get; set; }
        public string SerialNumber { get; set; }
        public string PIN { get; set; }
        /// <summary>
        /// Formats Restart as hours and minutes with an escaped colon, so 6 hours 5 minutes gives
        /// 06:05. hh shows only the hours part, so 1 day 2 hours 30 minutes gives 02:30.
        /// </summary>
        public string RestartAsString { get { return Restart.ToString("hh\\:mm"); } }
    }

    /// <summary>
    /// Id and name of a domain.
    /// </summary>
    public class DomainView
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
    /// <summary>
    /// Id and address of an email entry.
    /// </summary>
    public class EMailView
    {
        public int Id { get; set; }
        public string Address { get; set; }
    }
    
}
