/*
 * Values are implicit, from Kernel = 0 to Web_Applic = 7. As a result, Sensor is 2 here, while
 * TargetApp.ID_SENSOR is 3.
 */
namespace SeltaVia.mb90574based
{
    public enum UpdateModul
    {
        Kernel,
        Applic,
        Sensor,
        RFID_Device,
        RFID_Sensor,
        Sensor2,
        RFID_Sensor2,
        Web_Applic
    }
}
