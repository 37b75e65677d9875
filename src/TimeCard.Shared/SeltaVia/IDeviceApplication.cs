using System;
using System.Collections.Generic;
using System.Data.Entity;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;

namespace SeltaVia
{
    /// <summary>
    ///     Interface für Bonoboxapplikationen
    /// </summary>
    public interface IDeviceApplication
    {
        /// <summary>
        /// Application services that the gateway uses to read and write the time-recording database
        /// for devices.
        /// </summary>
        string Name { get; }

        Version Version { get; }

        /// <summary>
        ///     Liest die Zeit des BONOboxen aus
        ///     <return>BONOboxenzeit</return>
        /// </summary>
        DateTime GetTime(Device device);

        /// <summary>
        ///     Lesen aller Commands für ein Gerät
        ///     <param name="deviceId">Gerät ID</param>
        ///     <return>Liste von allen Commands</return>
        /// </summary>
        List<tblDEVICE_COMMAND> GetCommand(int deviceId);


        /// <summary>
        ///     Löschen eines Commands durch ID
        ///     <param name="DeviceCommandId">ID des Commands</param>
        /// </summary>
        void RemoveCommand(int deviceCommandId);

        /// <summary>
        ///     Alle Commands des Typs löschen
        /// </summary>
        void DeleteCommand(int deviceId, int command);

        /// <summary>
        ///     Lesen der Projekte (Ohne Daten)
        ///     <return>Liste der Projekte</return>
        /// </summary>
        List<tblPROJECT> GetPROJECTs(Device device);


        /// <summary>
        ///     Lesen der Abwesenheiten (Ohne Daten)
        /// </summary>
        /// <returns>Liste der Abwesenheiten</returns>
        tblABSENCE[] GetABSENCEs(Device device, out int checksum);


        /// <summary>
        ///     Lesen einer Person
        /// </summary>
        /// <param name="no">Kartennummer</param>
        /// <param name="cardNo">Suchmodus false = PersonalNummer, true = CardNummer</param>
        /// <returns>Objekt erfolgreich</returns>
        tblPERSON GetPERSON(Device device, int no, bool cardNo);


        /// <summary>
        ///     Lesen des Hauptzugangsschlüssel
        /// </summary>
        /// <param name="person">Person</param>
        /// <returns>Zugangsschlüssel oder NULL</returns>
        tblACCESS_KEY GetPERSON_MAINACCESS(tblPERSON person);


        /// <summary>
        ///     Generiert einen Ergebniscontainer zum Versenden einer Personendaten
        ///     <param name="device">Gerät</param>
        ///     <param name="no">Nummer der Person</param>
        ///     <param name="cardNo">Suchmodus false = PersonalNummer, true = CardNummer</param>
        ///     <return>Containerobjekt</return>
        /// </summary>
        ResponseSendPersonContainer GetPersonResponseContainer(Device device, int no, bool cardNo, string loggername);

        /// <summary>
        ///     Liefert den Pfad auf die BRANETOR-ProgramData
        ///     <return>Statisches FileSystemPath</return>
        /// </summary>
        string GetProgramDataPath();


        /// <summary>
        ///     Setzt ein Command als gelesen
        ///     <param name="DeviceCommandId">ID des Commands</param>
        /// </summary>
        void MarkAsRead(int deviceCommandId);


        /// <summary>
        ///     Sendet eine SMTP Mail nach dem Vorgabeschema.
        ///     <param name="address">Rcpt-TO</param>
        ///     <param name="subject">Kurzbetreff der Meldung</param>
        ///     <param name="text">Text der Meldung</param>
        /// </summary>
        void AddApplicationMessage(string address, string subject, string text);


        /// <summary>
        ///     Erzeugt eine Systemmeldung zur falschen Login PIN
        /// </summary>
        /// <param name="device">Gerät</param>
        /// <param name="cardNo">Nr des Transponders</param>
        /// <param name="time">zeitpunkt der falschen Anmeldung</param>
        /// <param name="reason">Aktueller Grund für eine letzte Abwaertungsflanke des external Sensors 2</param>
        void AddMessage(Device device, uint cardNo, DateTime time, int reason);


        /// <summary>
        ///     Erzeugt eine Systemmeldung im Zusammenhang mit dem Time-Management
        /// </summary>
        /// <param name="device">Gerät</param>
        /// <param name="cardNo">Nr des Transponders</param>
        /// <param name="time">zeitpunkt der falschen Anmeldung</param>
        /// <param name="prjNo">Nr von PRJ</param>
        /// <param name="reason">Grund für die Systemmeldung</param>
        /// <param name="value">Wert zur eindeutigen Benutzung im Customcode</param>
        void AddSystemMessage(Device device, uint cardNo, DateTime time, int prjNo, int reason, int value);


        /// <summary>
        ///     Erzeugt einen Systemmeldung im Zusammenhang mit der Zutrittskontrolle
        /// </summary>
        /// <param name="device">Gerät</param>
        /// <param name="cardNo">Nr des Transponders</param>
        /// <param name="time">zeitpunkt der falschen Anmeldung</param>
        /// <param name="reason">Grund für die Systemmeldung</param>
        /// <param name="value">Wert zur eindeutigen Benutzung im Customcode</param>
        void AddAccessControlMessage(Device device, uint cardNo, DateTime time, int reason, int value);

        /// <summary>
        ///     Erzeugt eine Buchung
        /// </summary>
        /// <param name="device">Gerät</param>
        /// <param name="cardNo">Nr des Transponders</param>
        /// <param name="time">zeitpunkt der Buchung</param>
        /// <param name="prjNo">Nr von PRJ oder 0</param>
        /// <param name="absence">Nr von Abwesenheit oder 0</param>
        /// <param name="workOperation">Nr der Tätigkeit oder 0</param>
        /// <param name="comming">Buchung von Kommt, sonst geht</param>
        void AddBooking(Device device, uint cardNo, DateTime time, int prjNo, int absence, int workOperation,
            bool comming);


        /// <summary>
        ///     Liefert einen aktuellen Datenkontext
        /// </summary>
        /// <returns>Aktueller Datenkontext</returns>
        CtxTcDevice GetDbContext();

        /// <summary>
        ///     Liefert einen aktuellen Datenkontext fuer branetor db
        /// </summary>
        /// <returns>Aktueller Datenkontext TIMECARD</returns>
        TIMECARDEntities GetPlainDbContext();
    }
}
