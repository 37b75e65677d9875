#!/usr/bin/env bash
# Writes the settings that the eAU Agent reads into Mono's registry
# (/etc/mono/registry/LocalMachine/software/northwind systems/timecard), through the product's own
# ApplicationProperties, so the password is stored encrypted as the Agent expects it: the SQL Server
# (stand-in) and the login of the eAU database, the log folder. It also sets up dakota.ag as the eAU core
# finds it, here its stand-in (stubs/Dakota): the key HKLM\SOFTWARE\WOW6432Node\ITSG\dakota\dakota.ag with
# the program and its folders below DATA_DIR/dakota (lower case: the reply reader lowers the paths it
# finds), and, with DAKOTA_BETRIEBSNUMMER, the certificate dakota.ag sends with (System/Zertifikat.ini
# and <nr>/Zert.ini, valid for a year). MONO_REGISTRY_PATH=<dir> keeps the settings apart from the
# other programs' (give the Agent the same).
#
#   src/eAUAgent/setup-registry.sh [DATA_DIR]     (run as root, after `dotnet build src/eAUAgent/eAUAgent.csproj`
#                                                  and `dotnet build stubs/Dakota/Dakota.csproj`)
#
# DATA_DIR (default /var/lib/timecard/eau) gets the folders log and dakota/{system,send,receive,extra,stammdaten}.
# Environment:
#   SQL_PORT               port of the SQL Server stand-in on 127.0.0.1 (default 1433)
#   EAU_DB_USER            SQL login of the eAU database (default sa)
#   EAU_DB_PASSWORD        its password (required)
#   LOG_LEVEL              Trace, Debug, Info, Warn, Error, Fatal (default Debug)
#   DAKOTA_BETRIEBSNUMMER  the Betriebsnummer of dakota.ag's certificate (the sender of the requests)
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
repo="$(cd "$here/../.." && pwd)"
bin="$here/bin/Debug/net48"
data="${1:-/var/lib/timecard/eau}"
: "${EAU_DB_PASSWORD:?set EAU_DB_PASSWORD to the password of the SQL login of the eAU database}"
dakota="$data/dakota"
mkdir -p "$data/log" "$dakota/system" "$dakota/send" "$dakota/receive" "$dakota/extra" "$dakota/stammdaten"
if [ -n "${DAKOTA_BETRIEBSNUMMER:-}" ]; then
    printf '[ZERTIFIKAT]\r\nSELECTED=%s\r\n' "$DAKOTA_BETRIEBSNUMMER" > "$dakota/system/Zertifikat.ini"
    mkdir -p "$dakota/system/$DAKOTA_BETRIEBSNUMMER"
    printf '[TCANTRAG]\r\nVALIDUNTIL=%s\r\n' "$(date -d '+1 year' +%Y-%m-%d)" > "$dakota/system/$DAKOTA_BETRIEBSNUMMER/Zert.ini"
fi

export TC_SQL_PORT="${SQL_PORT:-1433}" TC_USER="${EAU_DB_USER:-sa}" TC_LOG="$data/log" TC_LOG_LEVEL="${LOG_LEVEL:-Debug}" \
       TC_DAKOTA="$dakota" TC_DAKOTA_EXE="$repo/stubs/Dakota/bin/Debug/net48/Dakota.exe"
script="$(mktemp --suffix=.cs)"
trap 'rm -f "$script"' EXIT
cat > "$script" <<'CS'
using Brabenia.TimeCard.Core;
using Microsoft.Win32;
System.Func<string, string> E = n => System.Environment.GetEnvironmentVariable(n);
var c = new ApplicationProperties();
c.Add(Settings.DATASOURCE, "127.0.0.1");
c.Add(Settings.DATABASE_PORT, E("TC_SQL_PORT"));
c.Add(Settings.DATABASE_USER, E("TC_USER"));
c.Add(SecretSettings.DATABASEPASSWD, E("EAU_DB_PASSWORD"));
c.Add(Settings.WorkingLogPath, E("TC_LOG"));
c.Add(Settings.LogLevel, E("TC_LOG_LEVEL"));
using (RegistryKey key = Registry.LocalMachine.CreateSubKey(eAU_Manager.core.Dakota.RegistryPath))
{
    string d = E("TC_DAKOTA");
    key.SetValue("Program", E("TC_DAKOTA_EXE"));
    key.SetValue("System", d + "/system");
    key.SetValue("SendPath", d + "/send");
    key.SetValue("ReceivePath", d + "/receive");
    key.SetValue("eXtraPath", d + "/extra");
    key.SetValue("StammdatenPath", d + "/stammdaten");
}
print("eAU Agent settings written to the registry (" + RegistryUtils.TIMECARD_KEY + ", " + eAU_Manager.core.Dakota.RegistryPath + ").");
CS
MONO_PATH="$bin" csharp -r:"$bin/Brabenia.TimeCard.Shared.dll" "$script"
