#!/usr/bin/env bash
# Writes the settings that the TerminalServer reads into Mono's registry
# (/etc/mono/registry/LocalMachine/software/northwind systems/timecard, or below MONO_REGISTRY_PATH), through
# the product's own ApplicationProperties, so the passwords are stored encrypted as the programs expect
# them: the SQL Server (stand-in) and the login of the TIMECARD database, the terminals' folders, the log.
# With IIS_CONFIG_DIR set it also does what the installer does for the certificate that GetCertificate
# sends: the IIS site "TerminalServer" (in the IIS configuration stand-in) with an https binding on
# HTTPS_PORT to a self-signed certificate in the machine's store "My" (made once, kept in that folder;
# the stand-in xsp4 serves plain HTTP only, so the binding only names the certificate that the terminals pin).
#
#   src/TerminalServer/setup-registry.sh     (run as root, after `dotnet build src/TerminalServer/TerminalServer.csproj`)
#
# Environment:
#   SQL_PORT             port of the SQL Server stand-in on 127.0.0.1 (default 1433)
#   TC_DB_USER           SQL login of the TIMECARD database (default BrabeniaAgent)
#   TC_DB_PASSWORD       its password (required; create.sh's TIMECARD_AGENT_PASSWORD for BrabeniaAgent)
#   TC_DATA_DIR          folder of the terminal logs (TerminalLogs/), the terminal package (ClientUpdates/Terminal/appx.zip)
#                        and the booking and personnel pictures (Data/) (default /var/lib/timecard/data)
#   TC_LOG_DIR           log folder (default /var/lib/timecard/work/Log)
#   LOG_LEVEL            Trace, Debug, Info, Warn, Error, Fatal (default Info)
#   IIS_CONFIG_DIR       folder of the IIS configuration stand-in (optional, see above); HTTPS_PORT (default 8443)
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
bin="$here/bin"
: "${TC_DB_PASSWORD:?set TC_DB_PASSWORD to the password of the SQL login of the TIMECARD database}"
export TC_SQL_PORT="${SQL_PORT:-1433}" TC_USER="${TC_DB_USER:-BrabeniaAgent}" TC_DATA="${TC_DATA_DIR:-/var/lib/timecard/data}" \
       TC_LOG="${TC_LOG_DIR:-/var/lib/timecard/work/Log}" TC_LOG_LEVEL="${LOG_LEVEL:-Info}" TC_SITE="$here" \
       TC_HTTPS_PORT="${HTTPS_PORT:-8443}" TC_CERT=""
mkdir -p "$TC_LOG" "$TC_DATA/TerminalLogs" "$TC_DATA/ClientUpdates/Terminal" "$TC_DATA/Data"
if [ -n "${IIS_CONFIG_DIR:-}" ]; then
    mkdir -p "$IIS_CONFIG_DIR"
    TC_CERT="$IIS_CONFIG_DIR/TerminalServer.crt"
    if [ ! -f "$TC_CERT" ]; then
        openssl req -x509 -newkey rsa:2048 -nodes -days 825 -subj "/CN=$(hostname)" -keyout "$IIS_CONFIG_DIR/TerminalServer.key" -out "$TC_CERT" 2>/dev/null
    fi
fi
script="$(mktemp --suffix=.cs)"
trap 'rm -f "$script"' EXIT
cat > "$script" <<'CS'
using Brabenia.TimeCard.Core;
using System.IO;
using System.Security.Cryptography.X509Certificates;
System.Func<string, string> E = n => System.Environment.GetEnvironmentVariable(n);
var c = new ApplicationProperties();
c.Add(Settings.CONNECTION_DB_SERVER, "127.0.0.1," + E("TC_SQL_PORT"));
c.Add(Settings.CONNECTION_DB_INSTANCE, "");
c.Add(Settings.CONNECTION_DB_NAME, "TIMECARD");
c.Add(Settings.CONNECTION_DB_USER, E("TC_USER"));
c.Add(SecretSettings.CONNECTION_DB_PASSWORD, E("TC_DB_PASSWORD"));
c.Add(SecretSettings.CONNECTION_DB_AGENT_PASSWORD, E("TC_DB_PASSWORD"));
c.Add(Settings.System_TerminalLogs, E("TC_DATA"));
c.Add(Settings.System_ClientUpdates, Path.Combine(E("TC_DATA"), "ClientUpdates"));
c.Add(Settings.System_DataDirectory, Path.Combine(E("TC_DATA"), "Data"));
c.Add(Settings.WorkingLogPath, E("TC_LOG"));
c.Add(Settings.LogLevel, E("TC_LOG_LEVEL"));
print("TerminalServer settings written to the registry (" + RegistryUtils.TIMECARD_KEY + ").");
if (E("TC_CERT") != "") {
    var cert = new X509Certificate2(E("TC_CERT"));
    var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
    store.Open(OpenFlags.ReadWrite);
    store.Add(cert);
    store.Close();
    using (var manager = new Microsoft.Web.Administration.ServerManager()) {
        var old = manager.Sites["TerminalServer"];
        if (old != null)
            manager.Sites.Remove(old);
        manager.Sites.Add("TerminalServer", "*:" + E("TC_HTTPS_PORT") + ":", E("TC_SITE"), cert.GetCertHash(), "My", Microsoft.Web.Administration.SslFlags.None);
        manager.CommitChanges();
    }
    print("IIS site TerminalServer: https binding to the certificate " + cert.Thumbprint + " (LocalMachine\\My).");
}
CS
MONO_PATH="$bin" csharp -r:"$bin/Brabenia.TimeCard.Shared.dll" -r:"$bin/Microsoft.Web.Administration.dll" "$script"
