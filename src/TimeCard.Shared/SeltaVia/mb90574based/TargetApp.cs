namespace SeltaVia.mb90574based
{
    /// <summary>
    /// Zielanwendungen für Fernwartung. (Nachrichten-IDs)
    /// </summary>
    public enum TargetApp
    {
        /// <summary>
        /// Die Kernel-Test Software zum Laden aller Firmware Module.
        /// </summary>
        ID_KERNEL = 0x00,
        /// <summary>
        /// HIO Firmware Hauptmodul.
        /// </summary>
        ID_APPLIC = 0x01,
        /// <summary>
        /// HIO2 Sensormodul (Module Details siehe HIO2 Protokollspezifikation).
        /// </summary>
        ID_SENSOR = 0x03,
        /// <summary>
        /// HIO2 Sensormodul 2 (Module Details siehe HIO2 Protokollspezifikation).
        /// </summary>
        ID_SENSOR2 = 0x04,
    }
}
