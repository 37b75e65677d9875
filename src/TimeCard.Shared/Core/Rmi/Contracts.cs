using System;
using Brabenia.TimeCard.EntityFramework;

namespace Brabenia.TimeCard.Core.Rmi
{
    /// <summary>
    /// The part of timeCard an event is about. A listener's Id is a set of these flags: it gets
    /// every event whose Id it contains (EventMgr.Notify tests l.Id.HasFlag(e.Id)).
    /// </summary>
    [Flags]
    public enum EventId
    {
        timeCard = 0x01,
        Agent = 0x02,
        SQL = 0x04,
        DB = 0x08,
        WebServer = 0x10,
        TerminalServer = 0x20,
        AppServer = 0x40,
        DeviceHandler = 0x80,
        All = timeCard | Agent | SQL | DB | WebServer | TerminalServer | AppServer | DeviceHandler,
    }

    /// <summary>
    /// What happened to the part an event is about.
    /// </summary>
    public enum EventAction
    {
        Unknow = 0,
        Install,
        Update,
        Delete,
        Calculate,
        Reset,
        Send,
        Connected,
        Disconnected,
        Communicated,
        AddSubDevices,
    }

    /// <summary>
    /// The callback through which a client (ClientCallback, EventListener) is told of an event.
    /// </summary>
    public delegate void NotifyListener(Event e);

    /// <summary>
    /// The agent's system services, published under the URI "ISystemMgr": versions and state of
    /// the installed parts, their installation, update and removal, and the database backup.
    /// </summary>
    public interface ISystemMgr
    {
        void ReloadUpdateConfig(string url);
        Version GetCurrentVersion(EventId id);
        Event GetCurrentEvent();

        SystemInfo GetAgentInfo();
        SystemInfo GetSQLInfo();
        SystemInfo GetDBInfo();
        SystemInfo GetWEBInfo();
        SystemInfo GetTerminalserverInfo();
        SystemInfo GetAppserverInfo();

        SystemInfo InstallSQL(out Guid guid, bool ignore_warnings = false);
        void DeleteSQL();
        SystemInfo InstallDB();
        void DeleteDB();
        SystemInfo InstallWebServerEndpoint();
        void DeleteWebServerEndpoint();
        SystemInfo InstallTerminalServer();
        void DeleteTerminalServer();
        SystemInfo InstallAppServer();
        void DeleteAppServer();

        SystemInfo UpdateTimeCard();
        SystemInfo UpdateSQL();
        SystemInfo UpdateDB();
        SystemInfo UpdateWebEndpoints();

        string CreateBackup();
        void RestoreBackup(string backupFile);
        void RestoreBackupAsDB(string backupFile, string dbName);
    }

    /// <summary>
    /// The agent's event distribution, published under the URI "IEventMgr".
    /// </summary>
    public interface IEventMgr
    {
        void RegisterListener(EventListener listener);
        void UnregisterListener(EventListener listener);
        bool IsAlive();
        void Notify(Event e);
    }

    /// <summary>
    /// The agent's terminal handling, published under the URI "IDeviceMgr". A dboDevice of 0
    /// means every device.
    /// </summary>
    public interface IDeviceMgr
    {
        Event CurrentEvent { get; }
        void StartOnlineDevices(int dboDevice = 0);
        void StopOnlineDevices(int dboDevice = 0);
        void Reset(int dboDevice = 0);
        void SendAction(tblDEVICE.Action action, int dboDevice = 0, int dboSubDevice = 0);
    }

    /// <summary>
    /// An application that offers the system services to the other programs.
    /// </summary>
    public interface IRmiApplication
    {
        ISystemMgr SystemMgr { get; }
    }

    /// <summary>
    /// An application that publishes remote objects: Application.InitRmi opens a server channel
    /// on RemotePort for it, where every other application opens a client channel.
    /// </summary>
    public interface IRmiServerApplication
    {
    }
}
