#!/usr/bin/env bash
# For the installers against the SQL Server stand-in (stubs/SqlServer): writes the SQL Server settings
# that they read before they start into the registry (Mono's: /etc/mono/registry/..., or MONO_REGISTRY_PATH),
# through the product's own ApplicationProperties, so the password is stored encrypted as they expect:
# SQLHost 127.0.0.1, SQLPort, and AppId, the password of the login sa. The stand-in's sa is the PostgreSQL
# role that stubs/SqlServer/databases/create.sh makes with TIMECARD_SA_PASSWORD; a real SQL Server set-up
# would take AppId as its sa password instead (the installer makes one when the registry holds none).
# It also "installs" the instance SQLTIMECARD with the SQL Server set-up stand-in (package/Database/setup.exe),
# which writes SQL Server's registry keys, so a typical installation finds the running instance as installed.
#
#   SQL_PORT=<stand-in port> SQL_SA_PASSWORD=<password> stubs/InstallerHosts/sql-settings.sh
#
# Run it after `dotnet build src/SilentInstaller/SilentInstaller.csproj`, and again after an uninstall
# (which deletes the timeCard settings key).
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
bin="$here/../../src/SilentInstaller/bin/Debug/net48"
: "${SQL_PORT:?set SQL_PORT to the port of the SQL Server stand-in}"
: "${SQL_SA_PASSWORD:?set SQL_SA_PASSWORD to the password of the login sa}"
export SQL_PORT SQL_SA_PASSWORD
script="$(mktemp --suffix=.cs)"
trap 'rm -f "$script"' EXIT
cat > "$script" <<'CS'
using Brabenia.TimeCard.Core;
var c = new ApplicationProperties();
c.Add(Settings.SQLHost, "127.0.0.1");
c.Add(Settings.SQLPort, System.Environment.GetEnvironmentVariable("SQL_PORT"));
c.Add(SecretSettings.AppId, System.Environment.GetEnvironmentVariable("SQL_SA_PASSWORD"));
print("SQL Server settings written to the registry (" + RegistryUtils.TIMECARD_KEY + ").");
CS
MONO_PATH="$bin" csharp -r:"$bin/Brabenia.TimeCard.Shared.dll" "$script"
"$here/package/Database/setup.exe" /Q /ACTION=Install /FEATURES=SQL /INSTANCENAME=SQLTIMECARD /SECURITYMODE=SQL \
    /SAPWD="$SQL_SA_PASSWORD" /IACCEPTSQLSERVERLICENSETERMS
