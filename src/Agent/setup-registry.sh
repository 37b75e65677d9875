#!/usr/bin/env bash
# Writes the settings that the timeCard Agent reads into Mono's registry
# (/etc/mono/registry/LocalMachine/software/northwind systems/timecard), through the product's own
# ApplicationProperties, so the secrets are stored encrypted as the Agent expects them.
#
#   src/Agent/setup-registry.sh [DATA_DIR]        (run as root, after `dotnet build src/Agent/Agent.csproj`)
#
# DATA_DIR (default /var/lib/timecard) gets the folders: install (InstallPath: Agent\server.p12,
# Terminal\appx.zip), work (WorkingPath), work/Data, work/Log, work/Backup.
# Environment:
#   SQL_PORT                    port of the SQL Server stand-in on 127.0.0.1 (default 1433)
#   TIMECARD_AGENT_DB_PASSWORD  password of the SQL login BrabeniaAgent (required)
#   TIMECARD_SA_PASSWORD        password of the SQL login sa (backup, install, restore, the licence
#                               check's script; optional); with it, the SQL Server set-up stand-in also
#                               "installs" the instance SQLTIMECARD: SQL Server's registry keys, which
#                               the Launcher's SQL and database infos read
#   LICENCE_SERVER_URL          the licence server (default http://127.0.0.1:8095/, the stand-in)
#   REMOTE_PORT                 the Agent's remoting port (default 8090)
#   LOG_LEVEL                   Trace, Debug, Info, Warn, Error, Fatal (default Debug)
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
bin="${AGENT_BIN:-$here/bin/Debug/net48}"
data="${1:-/var/lib/timecard}"
: "${TIMECARD_AGENT_DB_PASSWORD:?set TIMECARD_AGENT_DB_PASSWORD to the password of the SQL login BrabeniaAgent}"

mkdir -p "$data/install/Agent" "$data/install/Terminal" "$data/work/Data" "$data/work/Log" "$data/work/Backup" "$data/work/Terminal/BookingImage"

export TC_DATA="$data" TC_SQL_PORT="${SQL_PORT:-1433}" TC_LICENCE="${LICENCE_SERVER_URL:-http://127.0.0.1:8095/}" \
       TC_REMOTE_PORT="${REMOTE_PORT:-8090}" TC_LOG_LEVEL="${LOG_LEVEL:-Debug}" TC_SA="${TIMECARD_SA_PASSWORD:-}"
script="$(mktemp --suffix=.cs)"
trap 'rm -f "$script"' EXIT
cat > "$script" <<'CS'
using Brabenia.TimeCard.Core;
System.Func<string, string> E = n => System.Environment.GetEnvironmentVariable(n);
var c = new ApplicationProperties();
string data = E("TC_DATA");
c.Add(Settings.SQLHost, "127.0.0.1," + E("TC_SQL_PORT"));
c.Add(Settings.SQLPort, E("TC_SQL_PORT"));
c.Add(Settings.SQLServer, "SQLTIMECARD");
c.Add(Settings.SQLDatabase, "TIMECARD");
c.Add(Settings.EAUDatabase, "eAU_TIMECARD");
c.Add(Settings.InstallPath, data + "/install");
c.Add(Settings.WorkingPath, data + "/work");
c.Add(Settings.WorkingDataPath, data + "/work/Data");
c.Add(Settings.WorkingLogPath, data + "/work/Log");
c.Add(Settings.BackupPath, data + "/work/Backup");
c.Add(Settings.LogLevel, E("TC_LOG_LEVEL"));
c.Add(Settings.RemoteHost, "127.0.0.1");
c.Add(Settings.RemotePort, E("TC_REMOTE_PORT"));
c.Add(Settings.RemoteType, "tcp");
c.Add(Settings.LicenceServerUrl, E("TC_LICENCE"));
c.Add(SecretSettings.timecard_agent_database_password, E("TIMECARD_AGENT_DB_PASSWORD"));
// The SQL Server as the installer writes it for the update and licence scripts ("Hostname\Instance").
c.Add(Settings.Hostname, "127.0.0.1");
c.Add(Settings.Instance, "SQLTIMECARD," + E("TC_SQL_PORT"));
c.Add(Settings.Database, "TIMECARD");
c.Add(Settings.Username, "sa");
if (!string.IsNullOrEmpty(E("TC_SA"))) { c.Add(SecretSettings.AppId, E("TC_SA")); c.Add(SecretSettings.Password, E("TC_SA")); }
print("timeCard settings written to the registry (" + RegistryUtils.TIMECARD_KEY + ").");
CS
MONO_PATH="$bin" csharp -r:"$bin/Brabenia.TimeCard.Shared.dll" "$script"
if [ -n "${TIMECARD_SA_PASSWORD:-}" ]; then
    "$here/../../stubs/InstallerHosts/package/Database/setup.exe" /Q /ACTION=Install /FEATURES=SQL /INSTANCENAME=SQLTIMECARD \
        /SECURITYMODE=SQL /SAPWD="$TIMECARD_SA_PASSWORD" /IACCEPTSQLSERVERLICENSETERMS
fi
