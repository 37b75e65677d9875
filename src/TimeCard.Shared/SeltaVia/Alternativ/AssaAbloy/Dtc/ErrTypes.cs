/*
 * Defines byte-sized diagnostic codes. SourceType names the component a fault comes from, and the
 * other enums name fault kinds grouped by category. Each category enum sits in its own block of
 * sixteen values keyed by the upper nibble, with GEN_FAILURE at the block base, so no two
 * fault-kind enums share a number. SourceType reuses the same byte values as the fault kinds, so a
 * raw byte only decodes correctly against the enum it was meant for.
 */
namespace SeltaVia.Alternativ.AssaAbloy.Dtc
{
    /// <summary>
    /// Category-independent fault kinds in the lowest block, 0x00–0x09. Several names repeat in
    /// category enums, such as OP_TIME_TOO_LONG, which is MechanicalType 0x72, so one meaning
    /// carries different numbers per enum.
    /// </summary>
    public enum GenericType
    {
        GEN_FAILURE = 0x00,
        VAL_BELOW_MIN = 0x01,
        VAl_ABOVE_MAX = 0x02,
        OP_TIME_TOO_LONG = 0x03,
        OP_TIME_TOO_SHORT = 0x04,
        OP_UNEXPECTED = 0x05,
        OP_MAX_RETRIES = 0x06,
        OP_ABORTED = 0x07,
        OP_NONE = 0x08,
        TIME_OUT = 0x09,
    }

    /// <summary>
    /// Component identifiers: 0x01 and 0x02 are followed by an unused gap up to 0x0F, and the
    /// remaining sources run contiguously from 0x10 to 0x37.
    /// </summary>
    public enum SourceType
    {
        GENERIC_SOURCE = 0x01,
        HIO = 0x02,
        POWER_SUPPLY = 0x10,
        BACKUP_BATTERY = 0x11,
        BOLT_SENSOR = 0x12,
        MANUAL_OVERRIDE = 0x13,
        CARD_READER = 0x14,
        KEYPAD = 0x15,
        RFID = 0x16,
        CRED_DB = 0x17,
        EEPROM = 0x18,
        FLASH = 0x19,
        RAM = 0x1A,
        MEM_CARD = 0x1B,
        SW_RESET = 0x1C,
        WATCHDOG = 0x1D,
        BOOTLOADER = 0x1E,
        NVM = 0x1F,
        HUMIDITY = 0x20,
        BOLT_MOTOR = 0x21,
        SOLENOID = 0x22,
        CAN = 0x23,
        ETHERNET = 0x24,
        LED = 0x25,
        DISPLAY = 0x26,
        BUZZER = 0x27,
        CASE = 0x28,
        HACK = 0x29,
        DECRYPTION = 0x2A,
        REMOTE_DEV = 0x2B,
        ENCRYPTION = 0x2C,
        TEMP_SENSOR = 0x2D,
        DEF_ID = 0x2E,
        DOOR_SENSOR = 0x2F,
        KEY_CYLINDER = 0x30,
        HANDLE = 0x31,
        SWITCH = 0x32,
        USAGE_COUNTER = 0x33,
        RS485 = 0x34,
        RS232 = 0x35,
        FAN = 0x36,
        MOTOR = 0x37,
    }

    /// <summary>
    /// User faults in block 0x20. OP_ABORT is spelled differently from GenericType.OP_ABORTED.
    /// </summary>
    public enum UserType
    {
        GEN_FAILURE = 0x20,
        OP_UNEXPECTED = 0x21,
        OP_MAX_RETRIES = 0x22,
        OP_ABORT = 0x23,
        VAL_BELOW_MIN = 0x24,
        VAL_ABOVE_MAX = 0x25,
    }

    public enum CredentialType
    {
        GEN_FAILURE = 0x30,
        READ_FAIL = 0x31,
    }

    /// <summary>
    /// Memory faults in block 0x40. CHECKSUM_FAIL also exists as CommunicationType 0x85, so only
    /// the value tells the two apart.
    /// </summary>
    public enum MemoryType
    {
        GEN_FAILURE = 0x40,
        READ_FAIL = 0x41,
        WRITE_FAIL = 0x42,
        MEMORY_FULL = 0x43,
        CHECKSUM_FAIL = 0x44,
    }

    /// <summary>
    /// Electrical faults run 0x10–0x1C, the same numbers as SourceType POWER_SUPPLY through
    /// SW_RESET.
    /// </summary>
    public enum ElectricalType
    {
        GEN_FAILURE = 0x10,
        VOLTAGE_BELOW_MIN = 0x11,
        VOLTAGE_ABOVE_MAX = 0x12,
        CURRENT_BELOW_MIN = 0x13,
        CURRENT_ABOVE_MAX = 0x14,
        SHORT_TO_GND = 0x15,
        SHORT_TO_SUPPLY = 0x16,
        RES_BELOW_MIN = 0x17,
        RES_ABOVE_MAX = 0x18,
        OPEN_CIRCUIT = 0x19,
        VOLTAGE_NEAR_MIN = 0x1A,
        FUSE_FAIL = 0x1B,
        FAN_FAIL = 0x1C,
    }

    /// <summary>
    /// Mechanical faults in block 0x70. Enum declaration order does not follow block order.
    /// </summary>
    public enum MechanicalType
    {
        GEN_FAILURE = 0x70,
        COMP_FAIL = 0x71,
        OP_TIME_TOO_LONG = 0x72,
        OP_TIME_TOO_SHORT = 0x73,
        ACT_STUCK_OPEN = 0x74,
        ACT_STUCK_CLOSED = 0x75,
        ACT_STUCK_JAMMED = 0x76,
        LINKAGE_FAIL = 0x77,
    }

    public enum EnvironmentType
    {
        GEN_FAILURE = 0x60,
        TEMP_BELOW_MIN = 0x61,
        TEMP_ABOVE_MAX = 0x62,
        HUMIDITY_BELOW_MIN = 0x63,
        HUMIDITY_ABOVE_MAX = 0x64,
    }

    public enum SoftwareType
    {
        GEN_FAILURE = 0x50,
        PARAM_ERROR = 0x51,
        STUCK_IN_MODE = 0x52,
        UNEXP_TERMINATION = 0x53,
        RESET = 0x54,
    }

    public enum HmiType
    {
        GEN_FAILURE = 0x90,
        TIME_OUT = 0x91,
        INPUT_FAIL = 0x92,
        OUTPUT_FAIL = 0x93,
    }

    public enum SecurityType
    {
        GEN_FAILURE = 0xA0,
        BREACH = 0xA1,
        TAMPER = 0xA2,
    }

    public enum InputOutputType
    {
        GEN_FAILURE = 0xB0,
        SIGNAL_LOW = 0xB1,
        SIGNAL_HIGH = 0xB2,
        SIGNAL_ROC_LOW = 0xB3,
        SIGNAL_ROC_HIGH = 0xB4,
        SIGNAL_INVALID = 0xB5,
        SIGNAL_ERRATIC = 0xB6,
    }

    /// <summary>
    /// Communication faults in block 0x80. TIME_OUT also appears as GenericType 0x09 and HmiType
    /// 0x91.
    /// </summary>
    public enum CommunicationType
    {
        GEN_FAILURE = 0x80,
        ADDRESS_COLLISION = 0x81,
        BROKEN_LINK = 0x82,
        HBEAT_MISSING = 0x83,
        TIME_OUT = 0x84,
        CHECKSUM_FAIL = 0x85,
        TX_BUF_OVERFLOW = 0x86,
        RX_BUF_OVERFLOW = 0x87,
        TOO_MANY_DEVICES = 0x88,
        NO_ADDRESS = 0x89,
    }
}
