#!/usr/bin/env bash
# Writes the settings that the eAU Manager reads into Mono's registry
# (/etc/mono/registry/LocalMachine/software/northwind systems/timecard), through the product's own
# ApplicationProperties, so the password is stored encrypted as the programs expect it: the SQL Server
# (stand-in) and the login of the eAU database, the log folder.
#
#   src/eAUManager/setup-registry.sh     (run as root, after `dotnet build src/eAUManager/eAUManager.csproj`)
#
# Environment:
#   SQL_PORT             port of the SQL Server stand-in on 127.0.0.1 (default 1433)
#   EAU_DB_USER          SQL login of the eAU database (default sa)
#   EAU_DB_PASSWORD      its password (required)
#   EAU_LOG_DIR          log folder (default /var/lib/timecard/work/Log)
#   LOG_LEVEL            Trace, Debug, Info, Warn, Error, Fatal (default Info)
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
bin="$here/bin"
: "${EAU_DB_PASSWORD:?set EAU_DB_PASSWORD to the password of the SQL login of the eAU database}"
export TC_SQL_PORT="${SQL_PORT:-1433}" TC_USER="${EAU_DB_USER:-sa}" TC_LOG="${EAU_LOG_DIR:-/var/lib/timecard/work/Log}" TC_LOG_LEVEL="${LOG_LEVEL:-Info}"
mkdir -p "$TC_LOG"
script="$(mktemp --suffix=.cs)"
trap 'rm -f "$script"' EXIT
cat > "$script" <<'CS'
using Brabenia.TimeCard.Core;
System.Func<string, string> E = n => System.Environment.GetEnvironmentVariable(n);
var c = new ApplicationProperties();
c.Add(Settings.SQLHost, "127.0.0.1");
c.Add(Settings.SQLPort, E("TC_SQL_PORT"));
c.Add(Settings.SQLDbUser, E("TC_USER"));
c.Add(SecretSettings.SQLDbPwd, E("EAU_DB_PASSWORD"));
c.Add(Settings.EAUDatabase, "eAU_TIMECARD");
c.Add(Settings.WorkingLogPath, E("TC_LOG"));
c.Add(Settings.LogLevel, E("TC_LOG_LEVEL"));
print("eAU Manager settings written to the registry (" + RegistryUtils.TIMECARD_KEY + ").");
CS
MONO_PATH="$bin" csharp -r:"$bin/Brabenia.TimeCard.Shared.dll" "$script"
