using System;
using SeltaVia.Alternativ.AssaAbloy;

namespace SeltaVia
{
    /// <summary>
    ///     Flags zur Steuerung von Melderelais Nutzung
    /// </summary>
    [Flags]
    public enum AlarmFlags
    {
        /// <summary>
        ///     Melderelais ist aktiv
        /// </summary>
        RelaisAlarm = 0x1,

        /// <summary>
        ///     Zweites Melderelais ist aktiv
        /// </summary>
        RelaisAlarm_2 = 0x100,

        /// <summary>
        ///     Gerät versendet Alarmmeldungen an das Zutrittkontrollterminal
        /// </summary>
        AccAlarmMsg = 0x80
    }


    /// <summary>
    ///     Signalisierungszustände für Zusatzrelais
    /// </summary>
    public enum RelaisSignal
    {
        /// <summary>
        /// Values 0, 1 and 0xff are the values used on the device; 0xff marks an unused relay.
        /// </summary>
        SignalHorn = 0,
        SignalClose = 1,
        NotUsed = 0xff
    }

    /// <summary>
    ///     Genutzte Sensorpegel
    /// </summary>
    public enum SensorPegel
    {
        GND = 0x0,
        ACC = 0x1
    }

    /// <summary>
    ///     Bonobox Geräteklassen
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// Numeric values are device type codes and must not be renumbered.
        /// </summary>
        Unknow = 0x00,
        Bonobox = 0x01,
        ZetBB = 0x02,
        ZetBBa_DS = 0x03,
        ZetBBa_RO = 0x04,
        ZetBBa_CA = 0x05,
        ABOX1 = 0x06,
        MTTime = 0x07,
        Select = 0x08,
        Terminal3 = 0x09,
        AA_IP_HUB = 0x14,
        UZ_LAN_MODUL = 0x1E,
        // The name the version telegram uses for a type it cannot tell.
        None = Unknow
    }


    /// <summary>
    ///     Bonobox Teiledienste
    /// </summary>
    public enum DeviceComponent
    {
        /// <summary>
        /// Values identify device components numerically and must keep their codes.
        /// </summary>
        Kernel = 0x00,
        Application = 0x01,
        RFIDIntern = 0x02,
        ExternalSensor = 0x03,
        RFIDExtern = 0x04,
        ExternalSensor2 = 0x05,
        RFIDExtern2 = 0x06,
        WebApplication = 0x07
    }


    /// <summary>
    ///     Endgeräteklassen
    /// </summary>
    public enum EndDeviceClass
    {
        /// <summary>
        /// Device classes keep their numeric codes; zero means unknown.
        /// </summary>
        Unknow = 0x00,
        LockUnit = 0x01,
        DoorFittingAssembly = 0x02,
        OpenDetector = 0x03,
        Buzzer = 0x04
    }


    /// <summary>
    ///     Transponderart
    /// </summary>
    [Flags]
    public enum TransponderType
    {
        /// <summary>
        /// Flag values combine, so All covers both RFID and Smartcard.
        /// </summary>
        Unknow = 0,
        RFID = 1,
        Smartcard = 2,
        All = RFID | Smartcard
    }
}
