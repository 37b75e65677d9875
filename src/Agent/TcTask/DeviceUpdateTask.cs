/*
 * Pushes an app bundle to one device through its Windows Device Portal and records the progress in
 * the scheduled-update table. StartUpdate connects through GetDevicePortal, uploads the bundle,
 * the .appx packages and the certificate found in the unzip folder, and starts another attempt
 * when the install call throws. The index field counts failed attempts and bounds that retry loop.
 * Install-status events, StartUpdate and InsertUpdateState all change it. Status events write
 * Upload, Install, Success or Failed rows. On completion or failure, setAppAsync reconnects to set
 * the startup app and, on the last try, reboots the device.
 */
using Microsoft.Tools.WindowsDevicePortal.RSCT;
using Newtonsoft.Json;
using NLog;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.Common.Enums.Devices;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.IO;
using System.Net;
using System.IO.Compression;
using IO = System.IO;

#pragma warning disable CS0612

namespace Brabenia.TimeCard.Agent.TcTask
{
    /// <summary>
    /// Every instance holds the retry state for one device address, and its event handlers read and
    /// change that same state while StartUpdate is running.
    /// </summary>
    public class DeviceUpdateTask
    {
        private NLog.Logger Log { get; set; } = LogManager.GetCurrentClassLogger();

        private string ipaddress;
        private int? refDevice;

        private string unzipFilePath = "admin";
        /// <summary>
        /// Attempt counter shared by StartUpdate and the handlers: values 0 to 2 allow another
        /// attempt and 3 or more ends the loop. A Completed event sets it to 3, and so does a
        /// missing scheduled-update row.
        /// </summary>
        private int index = 0;
        private X509Certificate currentcert;

        private readonly string appFamilyName = "BelsaTix.timeCard7_2rshzhy9q4pqt";

        public DeviceUpdateTask(string pIpAddress, int? pRefDevice, string pUnzipFilePath)
        {
            ipaddress = pIpAddress;
            refDevice = pRefDevice;
            unzipFilePath = pUnzipFilePath;
        }

        /// <summary>
        /// True from the third attempt on (index 2). It is also true after a completion, because
        /// that sets index to 3.
        /// </summary>
        private bool WasLastTry
        {
            get
            {
                return index >= 2;
            }
        }

        public async System.Threading.Tasks.Task StartUpdate()
        {
            try { Log.Debug($"Device UpdateTask {ipaddress}"); }
            catch (Exception e) { Log.Debug(e); }

            // Counts attempts already started. An attempt may begin only when index has caught up
            // with it.
            int currentRun = 0;
            while (index < 3)
            {
                // After an exception, index is raised to match currentRun and the next attempt
                // starts. While the two differ, the loop polls every 2 s without reconnecting.
                if (currentRun == index)
                {
                    try { Log.Debug($" = currentrun {currentRun}, index {index}"); }
                    catch (Exception e) { Log.Debug(e); }
                    currentRun++;
                }
                else
                {
                    try { Log.Debug($" != currentrun {currentRun}, index {index}"); }
                    catch (Exception e) { Log.Debug(e); }
                    await System.Threading.Tasks.Task.Delay(2000);
                    continue;
                }

                try
                {
                    Log.Debug("1");
                    using (DevicePortal portal = await GetDevicePortal(ipaddress, refDevice))
                    {
                        if (portal == null)
                        {
                            // GetDevicePortal has already written a Failed state when it returns
                            // null, so the loop stops without retrying.
                            break;
                        }
                        Log.Debug("2");
                        // If the folder holds no bundle, fileArray[0] throws below. That lands in
                        // the catch and counts as a failed attempt.
                        var fileArray = Directory.GetFiles(unzipFilePath, "*.appxbundle");
                        Log.Debug("3");
                        var certificateArray = Directory.GetFiles(unzipFilePath, "*.appx");

                        string certificatePath = null;
                        try
                        {
                            // First throws when no .cer file exists. The error is only logged, and
                            // the install goes ahead with a null certificate path.
                            certificatePath = Directory.GetFiles(unzipFilePath, "*.cer").First();
                        }
                        catch (Exception e)
                        {
                            Log.Debug($"Error get certifcate from path:{unzipFilePath} error:\n" + JsonConvert.SerializeObject(e));
                        }

                        Log.Debug("4");
#pragma warning disable CS0612 // Typ oder Element ist veraltet
                        Log.Debug("Verbindungsaufbau");
                        Log.Debug("Übertragung gestartet");
                        InsertUpdateState(ipaddress, eScheduledUpdatesState.Upload, null);
                        // Subscribed before the install call so that upload and install phase
                        // events reach ApplicationInstallStatusUpdated.
                        portal.AppInstallStatus += Portal_AppInstallStatus;

                        await portal.InstallApplicationAsync(null, fileArray[0], certificateArray.ToList(), certificatePath);
#pragma warning restore CS0612 // Typ oder Element ist veraltet

                        // Once InstallApplicationAsync returns, StartUpdate ends. Only exceptions
                        // thrown in this block lead to another pass of the loop.
                        return;
                    }
                }
                catch (Exception e)
                {
                    try
                    {
                        InsertUpdateState(ipaddress, eScheduledUpdatesState.Failed, JsonConvert.SerializeObject(e));
                        // Example: the first attempt throws, so index goes from 0 to 1 while
                        // currentRun is 1, and the next pass starts attempt two after 2 s. A third
                        // failure makes index 3 and ends the loop.
                        index++;
                    }
                    catch (Exception e2)
                    {
                        Log.Debug(e2);
                    }
                    Log.Error(e, "Error installing app.");
                }

                await System.Threading.Tasks.Task.Delay(2000);
            }
        }

        private async void Portal_AppInstallStatus(DevicePortal sender, ApplicationInstallStatusEventArgs args)
        {
            try { Log.Debug("Message: {0} Phase: {1} Status: {2} ipaddress: {3}",
                args.Message, args.Phase, args.Status, ipaddress); }
            catch (Exception e) { Log.Fatal(JsonConvert.SerializeObject(e)); }
            // The log call is wrapped separately, so a logging failure does not stop the event
            // from being forwarded.
            ApplicationInstallStatusUpdated(sender, args);
        }

        private async Task<DevicePortal> GetDevicePortal(string ipaddress, int? refDevice = null)
        {
            try
            {
                using (var ctx = Agent.App.CreateCtx())
                {
                    // The fixed default password is used unless a device-server row exists for
                    // refDevice and is marked Initialized. In that case its stored password is
                    // used.
                    string password = "admin";
                    if (refDevice != null)
                    {
                        var tserver = ctx.tblDEVICE_TSERVER.FirstOrDefault(terminal => terminal.refDevice == refDevice);
                        if (tserver != null && tserver.Initialized)
                        {
                            password = tserver.Password;
                        }
                    }
                    return await GetDevicePortalInternal(password, ipaddress);
                }
            }
            catch (Exception e)
            {
                // Any failure to connect, including the one GetDevicePortalInternal rethrows, is
                // written as a Failed state, and null is returned to the caller.
                Log.Fatal(JsonConvert.SerializeObject(e));
                InsertUpdateState(ipaddress, eScheduledUpdatesState.Failed, JsonConvert.SerializeObject(e));
            }
            return null;
        }

        public async Task<DevicePortal> GetDevicePortalInternal(string password, string ip)
        {
            string username = "Administrator";
            // The portal is reached over HTTPS on port 8443 with the Administrator account.
            string url = "https://" + ip + ":8443";
            DevicePortal portal;

            try
            {
                var connection = new DefaultDevicePortalConnection(url, username, password);
                portal = new DevicePortal(connection);

                portal.UnvalidatedCert += Portal_UnvalidatedCert;

                // Reading the device name is a probe: it makes the connection and credentials fail
                // here rather than later during the install.
                await portal.GetDeviceNameAsync();

                return portal;
            }
            catch (Exception ex)
            {
                try
                {
                    // Second try with the fixed default password, for devices whose stored
                    // password is wrong or was never applied.
                    var connection = new DefaultDevicePortalConnection(url, username, "admin");
                    portal = new DevicePortal(connection);

                    portal.UnvalidatedCert += Portal_UnvalidatedCert;

                    await portal.GetDeviceNameAsync();

                    return portal;
                }
                catch (Exception ex1)
                {
                    Log.Fatal("Error connecting with defaultpassword: " + JsonConvert.SerializeObject(ex1));
                }

                Log.Fatal("Error connecting with password: " + JsonConvert.SerializeObject(ex));
                // When both tries fail, the first exception is rethrown, so the caller sees the
                // error from the chosen password.
                throw ex;
            }
        }

        private void Portal_ConnectionStatus(DevicePortal sender, DeviceConnectionStatusEventArgs args)
        {
            try { Log.Debug("Message: {0} Phase: {1} Status: {2} ipaddress: {3}",
                args.Message, args.Phase, args.Status, ipaddress); }
            catch (Exception e) { Log.Fatal(e); }
        }

        private bool Portal_UnvalidatedCert(DevicePortal sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return true;
        }

        private async Task<X509Certificate> GetCertificate(string url)
        {
            System.Net.ServicePointManager.ServerCertificateValidationCallback += CheckChertificate;
            using (var httpClient = new HttpClient())
            {
                await httpClient.GetAsync(url + "/config/rootcertificate");
            }
            System.Net.ServicePointManager.ServerCertificateValidationCallback -= CheckChertificate;

            return currentcert;
        }

        private bool CheckChertificate(object sender, X509Certificate certificate, X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            currentcert = certificate;
            return true;
        }

        /// <summary>
        /// Maps install status events to scheduled-update states. CopyingFile maps to Upload,
        /// Installing to Install, Completed to Success and Failed to Failed.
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
                    // Setting index to 3 stops any further attempt. It also makes WasLastTry true
                    // inside setAppAsync, so the device is rebooted 300 s after a successful
                    // install too.
                    index = 3;
                    setAppAsync();

                    InsertUpdateState(ipaddress, eScheduledUpdatesState.Success, null);
                }
                else if (args.Status == ApplicationInstallStatus.Failed)
                {
                    try
                    {
                        // Called before index is raised, so setAppAsync judges WasLastTry from the
                        // attempt that just failed.
                        setAppAsync();
                        Log.Fatal("Update fehlgeschlagen");
                    }
                    catch (Exception e)
                    {
                        Log.Error(e);
                    }

                    string error = "";
                    // Only a failure of the third attempt gets a text, matching the reboot that
                    // setAppAsync schedules in that case. Earlier failures store an empty error
                    // text.
                    if (WasLastTry)
                    {
                        error += "Applikation konnte nicht installiert werden. Terminal wird in 300 Sekunden neugestartet.";
                    }

                    Log.Fatal(error);
                    InsertUpdateState(ipaddress, eScheduledUpdatesState.Failed, error);
                    index++;
                }
            }
            catch (Exception e)
            {
                Log.Fatal(JsonConvert.SerializeObject(e));
            }
        }

        /// <summary>
        /// Being async void, callers neither await it nor see its exceptions. It waits 2.5 s, then
        /// opens a fresh portal connection to set the startup app family.
        /// </summary>
        public async void setAppAsync()
        {
            try
            {
                await System.Threading.Tasks.Task.Delay(2500);

                try
                {
                    // If GetDevicePortal returns null, the call below throws, and the inner catch
                    // only logs it.
                    var portal = await GetDevicePortal(ipaddress, refDevice);
                    await portal.UpdateStartupAppAsync(appFamilyName);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }

                if (WasLastTry)
                {
                    try
                    {
                        // Waits 300000 ms (300 s) before reconnecting and rebooting, the delay
                        // named in the last-try failure text.
                        await System.Threading.Tasks.Task.Delay(300000);
                        var portal = await GetDevicePortal(ipaddress, refDevice);
                        await portal.RebootAsync();
                    }
                    catch (Exception e)
                    {
                        Log.Debug(e);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Runs as async void, so callers go on before the save finishes. Any exception other than
        /// the abort is only logged.
        /// </summary>
        public async void InsertUpdateState(string ipaddress, eScheduledUpdatesState state, string errortext)
        {
            try
            {
                using (var ctx = Agent.App.CreateCtx())
                {
                    // The row is looked up by the IP address passed in.
                    var scheduledupdates = ctx.tblSCHEDULEDUPDATES.FirstOrDefault(u => u.IPAddress.Equals(ipaddress));
                    if (scheduledupdates != null)
                    {
                        // Writes only on a state change, so repeated progress events with the same
                        // phase keep the first StartedAt.
                        if (scheduledupdates.eState != (int)state)
                        {
                            scheduledupdates.eState = (int)state;
                            scheduledupdates.StartedAt = DateTime.Now;
                            scheduledupdates.Errortext = errortext;

                            // A final state on a known device also adds a booking on that device's
                            // access entry. The booking uses person -1 and access key "-1", and
                            // its reason is software update success or fault.
                            if (refDevice != null && (state == eScheduledUpdatesState.Success || state == eScheduledUpdatesState.Failed))
                            {
                                var aca = ctx.tblAC_ACCESS.FirstOrDefault(ac => ac.refDevice == refDevice);
                                if (aca != null)
                                {
                                    if (state == eScheduledUpdatesState.Success)
                                    {
                                        ctx.tblAC_BOOKING.Add(new tblAC_BOOKING()
                                        {
                                            BookingTime = DateTime.Now,
                                            AccessKey = "-1",
                                            eReason = (byte)eBOOKING_REASON.SOFTWAREUPDATE_SUCCESS,
                                            refAcAccess = aca.Id,
                                            refPerson = -1
                                        });
                                    }
                                    else if (state == eScheduledUpdatesState.Failed)
                                    {
                                        ctx.tblAC_BOOKING.Add(new tblAC_BOOKING()
                                        {
                                            BookingTime = DateTime.Now,
                                            AccessKey = "-1",
                                            eReason = (byte)eBOOKING_REASON.SOFTWAREUPDATE_FAULT,
                                            refAcAccess = aca.Id,
                                            refPerson = -1
                                        });
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no scheduled-update row for the address, the update counts as
                        // cancelled.
                        throw new UpdateAbortedException();
                    }
                    await ctx.SaveChangesAsync();
                }
            }
            catch (UpdateAbortedException)
            {
                // The cancel path forces index to 3, which ends the StartUpdate loop after its
                // current pass.
                index = 3;
            }
            catch (Exception e)
            {
                Log.Debug(e);
            }
        }

        private async Task<String> loadVersionFromDevice(TIMECARDEntities ctx, string ipaddress, int? refDevice = null)
        {
            return "";
        }
    }
}
#pragma warning restore CS0612
