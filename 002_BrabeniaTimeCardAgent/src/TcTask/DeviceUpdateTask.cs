/*
 * Installs an app package from a local folder onto a device reachable by IP through the Windows
 * Device Portal, retrying up to three times, and records each stage in the scheduled-update row
 * keyed by that IP. StartUpdate drives the attempts, while the result of an install arrives later
 * through the AppInstallStatus event, which ApplicationInstallStatusUpdated turns into state rows.
 * The shared field index links the two: a failed attempt increments it, and success or a missing
 * scheduled-update row sets it to 3, which ends the loop. After an install finishes or fails,
 * setAppAsync reconnects to set the startup app and may reboot the device.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Tools.WindowsDevicePortal.RSCT;
using NLog;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.IO;
using System.Linq;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using Newtonsoft.Json;

namespace Brabenia.TimeCard.Agent.TcTask
{
    /// <summary>
    /// Thrown only inside InsertUpdateState when no scheduled-update row exists for the IP, and
    /// caught there to stop the retry loop.
    /// </summary>
    public class UpdateAbortedException : Exception
    {
        
    }
    public class DeviceUpdateTask
    {
        /// <summary>
        /// Folder searched for the .appxbundle, .appx and .cer files; the constructor always
        /// replaces this initial value.
        /// </summary>
        private string unzipFilePath = "admin";
        private string ipaddress;
        /// <summary>
        /// When null, the portal connection uses the default password and no access booking rows
        /// are written.
        /// </summary>
        private int? refDevice;
        private Logger Log { get; set; } = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Package family set as the device's startup app by setAppAsync.
        /// </summary>
        private string appFamilyName { get; } = "BelsaTix.timeCard7_2rshzhy9q4pqt";
        /// <summary>
        /// Failure counter shared by StartUpdate and the event handlers; reaching 3 ends the loop,
        /// whether through failures, success or an aborted update.
        /// </summary>
        private int index;

        public DeviceUpdateTask(string pIpAddress, int? pRefDevice, string pUnzipFilePath)
        {
            ipaddress = pIpAddress;
            refDevice = pRefDevice;
            unzipFilePath = pUnzipFilePath;
        }

        /// <summary>
        /// True from the third attempt on, for example at index 2 after two recorded failures.
        /// </summary>
        private bool WasLastTry => index >= 2;

        public async Task StartUpdate()
        {
            try
            {
                Log.Debug($"Device UpdateTask {ipaddress}");
            }
            catch (Exception e)
            {
                Log.Debug(e);
            }
            // Number of attempts started, compared with index so a new attempt begins only after
            // the previous one was counted as failed.
            int currentRun = 0;
            while (index < 3)
            {
                // Trace: first pass index 0 equals currentRun 0, so attempt one starts and
                // currentRun becomes 1; while the install event is pending index stays 0, so the
                // else branch polls every 2 s until a failure makes index 1.
                if (currentRun == index)
                {
                    try
                    {
                        Log.Debug($" = currentrun {currentRun}, index {index}");
                    }
                    catch (Exception e)
                    {
                        Log.Debug(e);
                    }
                    currentRun++;
                }
                else
                {
                    try
                    {
                        Log.Debug($" != currentrun {currentRun}, index {index}");
                    }
                    catch (Exception e)
                    {
                        Log.Debug(e);
                    }
                    // Polling wait while the outcome of the running attempt is reported through
                    // the event handlers.
                    await Task.Delay(2000);
                    continue;
                }
                try
                {
                    Log.Debug("1");
                    using (var portal = await GetDevicePortal(ipaddress, refDevice))
                    {
                        // A null portal means the connection failed and was already recorded as
                        // Failed; the method returns without further retries.
                        if (portal == null) return;
                        Log.Debug("2");

                        // Only the first bundle is installed; with none, path[0] throws and the
                        // catch below counts the attempt as failed.
                        var path = Directory.GetFiles(unzipFilePath, "*.appxbundle");
                        Log.Debug("3");

                        var files = Directory.GetFiles(unzipFilePath, "*.appx");

                        string cert = null;
                        try
                        {
                            // First throws when the folder holds no .cer file, which leaves cert
                            // null for the install call.
                            cert = Directory.GetFiles(unzipFilePath, "*.cer").First();
                        }
                        catch (Exception e)
                        {
                            Log.Debug($"Error get certifcate from path:{unzipFilePath} error:\n{JsonConvert.SerializeObject(e)}");
                        }

                        Log.Debug("4");

                        Log.Debug("Verbindungsaufbau");
                        Log.Debug("Übertragung gestartet");
                        InsertUpdateState(ipaddress, eScheduledUpdatesState.Upload, null);

                        // Outcome of the install is delivered through this event, not through the
                        // awaited call below.
                        portal.AppInstallStatus += Portal_AppInstallStatus;

                        await portal.InstallApplicationAsync(null, path[0], files.ToList(), cert);
                    }
                }
                catch (Exception e)
                {
                    try
                    {
                        InsertUpdateState(ipaddress, eScheduledUpdatesState.Failed, JsonConvert.SerializeObject(e));
                        // Counts this attempt as failed so the loop's gating lets the next attempt
                        // start.
                        index++;
                    }
                    catch (Exception e2)
                    {
                        Log.Debug(e2);
                    }
                    Log.Error(e, "Error installing app.");
                }
                await Task.Delay(2000);
            }
        }

        /// <summary>
        /// Logs each install progress report, then hands it to ApplicationInstallStatusUpdated for
        /// state tracking.
        /// </summary>
        private async void Portal_AppInstallStatus(DevicePortal sender, ApplicationInstallStatusEventArgs args)
        {
            try
            {
                Log.Debug($"Message: {args.Message} Phase: {args.Phase} Status: {args.Status} ipaddress: {ipaddress}");
            }
            catch (Exception e)
            {
                Log.Fatal(JsonConvert.SerializeObject(e));
            }

            ApplicationInstallStatusUpdated(sender, args);
        }

        /// <summary>
        /// Looks up the stored password for the device when it is initialized, else keeps the
        /// default, and connects; on any error it logs, marks the update Failed and returns null.
        /// </summary>
        private async Task<DevicePortal> GetDevicePortal(string ipaddress, int? refDevice = null)
        {
            try
            {
                using (var ctx = App.CreateCtx())
                {
                    string password = "admin";
                    if (refDevice != null)
                    {
                        var terminal = ctx.tblDEVICE_TSERVER.Where(t => t.refDevice == refDevice).FirstOrDefault();
                        if (terminal != null && terminal.Initialized)
                        {
                            password = terminal.Password;
                        }
                    }
                    var task = GetDevicePortalInternal(password, ipaddress);
                    return await task;
                }
            }
            catch (Exception e)
            {
                Log.Fatal(JsonConvert.SerializeObject(e));
                InsertUpdateState(ipaddress, eScheduledUpdatesState.Failed, JsonConvert.SerializeObject(e));
            }
            return null;
        }

        /// <summary>
        /// Connects to the portal at https on port 8443 as Administrator; if that fails it retries
        /// once with the default password, and if both fail it logs both errors and rethrows the
        /// first.
        /// </summary>
        public async Task<DevicePortal> GetDevicePortalInternal(string password, string ip)
        {
            string username = "Administrator";
            string url = "https://" + ip + ":8443";
            DevicePortal portal;
            try
            {
                DefaultDevicePortalConnection dpc = new DefaultDevicePortalConnection(url, username, password);
                portal = new DevicePortal(dpc);
                portal.UnvalidatedCert += Portal_UnvalidatedCert;
                // Result is discarded: the call only checks that the connection and credentials
                // work before the portal is returned.
                var deviceName = await portal.GetDeviceNameAsync();
                return portal;
            }
            catch (Exception e)
            {
                try
                {
                    DefaultDevicePortalConnection dpc = new DefaultDevicePortalConnection(url, username, "admin");
                    portal = new DevicePortal(dpc);
                    portal.UnvalidatedCert += Portal_UnvalidatedCert;
                    var deviceName = await portal.GetDeviceNameAsync();
                    return portal;
                }
                catch(Exception x)
                {
                    Log.Fatal("Error connecting with defaultpassword: " + JsonConvert.SerializeObject(x));
                }
                Log.Fatal("Error connecting with password: " + JsonConvert.SerializeObject(e));
                throw e;
            }
        }

        private void Portal_ConnectionStatus(DevicePortal sender, DeviceConnectionStatusEventArgs args)
        {
            try
            {
                Log.Debug($"Message: {args.Message} Phase: {args.Phase} Status: {args.Status} ipaddress: {ipaddress}");
            }
            catch(Exception e)
            {
                Log.Fatal(e);
            }
        }

        private bool Portal_UnvalidatedCert(DevicePortal sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return true;
        }

        private async Task<X509Certificate> GetCertificate(string url)
        {
            ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(CheckChertificate);
            using (var httpClient = new HttpClient())
            {
                var response = await httpClient.GetAsync(url + "/config/rootcertificate");
                ServicePointManager.ServerCertificateValidationCallback -= CheckChertificate;
                return currentcert;
            }
        }

        X509Certificate currentcert;
        private bool CheckChertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            currentcert = certificate;
            return true;
        }

        /// <summary>
        /// Maps install progress to update states: file copying to Upload, installing to Install,
        /// completion to Success and failure to Failed with an optional message.
        /// </summary>
        public async void ApplicationInstallStatusUpdated(DevicePortal sender, ApplicationInstallStatusEventArgs args)
        {
            try
            {
                if (args.Status == ApplicationInstallStatus.InProgress)
                {
                    if (args.Phase == ApplicationInstallPhase.CopyingFile)
                    {
                        InsertUpdateState(ipaddress, eScheduledUpdatesState.Upload, null);
                    }
                    else if (args.Phase == ApplicationInstallPhase.Installing)
                    {
                        InsertUpdateState(ipaddress, eScheduledUpdatesState.Install, null);
                    }
                }
                else if (args.Status == ApplicationInstallStatus.Completed)
                {
                    // Stops the retry loop; because index is now 3, WasLastTry also holds when
                    // setAppAsync checks it.
                    index = 3;
                    setAppAsync();
                    InsertUpdateState(ipaddress, eScheduledUpdatesState.Success, null);
                }
                else if (args.Status == ApplicationInstallStatus.Failed)
                {
                    try
                    {
                        setAppAsync();
                        Log.Fatal("Update fehlgeschlagen");
                    }
                    catch (Exception e)
                    {
                        Log.Error(e);
                    }
                    var text = "";
                    // The restart notice is written only when WasLastTry holds; otherwise the
                    // Failed row gets an empty text.
                    if (WasLastTry)
                    {
                        text += "Applikation konnte nicht installiert werden. Terminal wird in 300 Sekunden neugestartet.";
                    }
                    Log.Fatal(text);
                    InsertUpdateState(ipaddress, eScheduledUpdatesState.Failed, text);
                    // Counting the failure here lets StartUpdate begin the next attempt.
                    index++;
                }
            }
            catch (Exception e)
            {
                Log.Fatal(JsonConvert.SerializeObject(e));
            }
        }
        /// <summary>
        /// Waits 2.5 s, opens a new portal connection and sets the startup app; when WasLastTry
        /// holds it then waits 300 s and reboots the device, logging any error rather than passing
        /// it on.
        /// </summary>
        public async void setAppAsync()
        {
            try
            {
                await Task.Delay(2500);
                try
                {
                    var portal = await GetDevicePortal(ipaddress, refDevice);
                    await portal.UpdateStartupAppAsync(appFamilyName);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }

                // Checked after the 2.5 s delay, so it sees index after the caller's update; after
                // success index is 3 and the reboot follows.
                if (WasLastTry)
                    try
                    {
                        await Task.Delay(300 * 1000);
                        var portal = await GetDevicePortal(ipaddress, refDevice);
                        await portal.RebootAsync();
                    }
                    catch (Exception x)
                    {
                        Log.Debug(x);
                    }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }
        /// <summary>
        /// Updates the scheduled-update row for the IP and saves it; runs as async void, so callers
        /// continue without waiting and errors are only logged.
        /// </summary>
        public async void InsertUpdateState(string ipaddress, eScheduledUpdatesState state, string errortext)
        {
            try
            {
                using (var ctx = App.CreateCtx())
                {
                    var update = ctx.tblSCHEDULEDUPDATES.Where(u => u.IPAddress.Equals(ipaddress)).FirstOrDefault();
                    if (update != null)
                    {
                        // Writes only on a state change, so repeated reports of the same phase
                        // keep the first StartedAt and error text.
                        if(update.eState != (int)state)
                        {
                            update.eState = (int)state;
                            update.StartedAt = DateTime.Now;
                            update.Errortext = errortext;
                            // Final states also add an access booking for the device's first
                            // access record, with -1 as key and person, and an event reason for
                            // success or failure.
                            if (refDevice != null && (state == eScheduledUpdatesState.Success || state == eScheduledUpdatesState.Failed))
                            {
                                var ac = ctx.tblAC_ACCESS.Where(a => a.refDevice == refDevice).FirstOrDefault();
                                if (ac != null)
                                {
                                    if (state == eScheduledUpdatesState.Success)
                                        ctx.tblAC_BOOKING.Add(new tblAC_BOOKING { BookingTime = DateTime.Now, AccessKey = "-1", eReason = (byte)eTcAcEvent.DeviceUpdateSuccess, refAcAccess = ac.Id, refPerson = -1 });
                                    else if (state == eScheduledUpdatesState.Failed)
                                        ctx.tblAC_BOOKING.Add(new tblAC_BOOKING { BookingTime = DateTime.Now, AccessKey = "-1", eReason = (byte)eTcAcEvent.DeviceUpdateFailed, refAcAccess = ac.Id, refPerson = -1 });
                                }
                            }
                        }
                    }
                    else
                    {
                        // No scheduled-update row for this IP stops the whole update.
                        throw new UpdateAbortedException();
                    }

                    await ctx.SaveChangesAsync();
                }
            }
            catch(UpdateAbortedException)
            {
                // Setting index to 3 makes StartUpdate leave its loop at its next check.
                index = 3;
            }
            catch (Exception e)
            {
                Log.Debug(e);
            }
        }

        private async Task<string> loadVersionFromDevice(TIMECARDEntities ctx, string ipaddress, int? refDevice = null)
        {
            return "";
        }
    }
}
