using System.Collections.Generic;
using Brabenia.TimeCard.EntityFramework;

namespace SeltaVia
{
    /// <summary>
    /// Access-control operations on top of the basic device application.
    /// </summary>
    public interface IAccDeviceApplication : IDeviceApplication
    {
        /// <summary>
        ///     Überprüft, ob es sich um einen Besuchstransponder handelt.
        ///     Muss in PRJ implementiert werden.
        /// </summary>
        bool IsVisitor(int cardNo, out string visitorName);

        /// <summary>
        ///     Prüft Zugriffsberechtigung des Transponders (vom Terminal geleiert) und
        ///     erstellt passende Meldung für die Verbuchungs-tblMESSAGE
        /// </summary>
        AccessCode IsAccessAllowed(Device device, int cardNo, EndDevice endDevice = null);

        AccessCode IsAccessAllowed(Device device, int cardNo);

        /// <summary>
        ///     Liest alle Transponder, für die ein Zutrittschlüssel aktualisiert werden muss.
        /// </summary>
        List<int> GetAccKeysToSave(Device device);

        /// <summary>
        ///     Liest Zutrittsschlüssel
        /// </summary>
        AccessDay[] GetWeekAccess(string ackey);

        /// <summary>
        ///     Liste aller Zutrittsschlüssel
        /// </summary>
        AccessTimeList[] GetTimeListsToSave(Device device);

        /// <summary>
        ///     Liefert alle DeviceEinstellungen für Zutrittkontrolle.
        /// </summary>
        AccessSettings GetAccDeviceSettingsToSave(Device device);

        /// <summary>
        /// Signs access data before it is sent to a device.
        /// </summary>
        byte[] SignAccessData(byte[] data);
    }
}
