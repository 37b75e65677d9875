/*
 * Manages the terminals reached over TCP. At construction it loads an RSA private key from the
 * settings. Starting creates one communication thread for each active TCP device that has an
 * online connection row, and keeps the threads in a dictionary keyed by the device's database id.
 * Stop, Reset and SendAction then work on entries of that dictionary, and the lock on it
 * serializes them. Events from the device objects go to the handlers below. The handlers log,
 * update device and subdevice rows, and pass a DeviceEvent to LogAndNotify. That method stores the
 * last-online timestamp, version and IP, then forwards the event to the event manager unless a
 * calculation is running.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.Core.Rmi;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.Agent.rmi;
using TcCore.Utilities;

namespace Brabenia.TimeCard.Agent.Rmi
{
    /// <summary>
    /// Stellt die Funktionen rund um Geräte zur Verfügung.
    /// </summary>
    public class DeviceMgr : TimeCardRmiMgr, IDeviceMgr
    {
        /// <summary>
        /// Liste der Geräte die in Kommunikation stehen.
        /// </summary>
        private Dictionary<int, SeltaVia.CommunicateThread> deviceCommunication = new Dictionary<int, SeltaVia.CommunicateThread>();

        /// <summary>
        /// Entschlüsselt die von den Terminals verschlüsselten Daten.
        /// </summary>
        private System.Security.Cryptography.RSACryptoServiceProvider rsa;

        /// <summary>
        /// Aktuelles Ereignis, welches bei einem Device gerade ausgeführt wird.
        /// </summary>
        public Event CurrentEvent { get; private set; }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="DeviceMgr"/> Klasse.
        /// </summary>
        public DeviceMgr()
        {
            // CurrentEvent is non-null only while SendAction is running; its finally block sets it
            // back to null.
            CurrentEvent = null;

            // A failure while reading the keys is logged and swallowed, so the manager is still
            // built but rsa stays null; Device_CheckAccKeyEvent then only logs a warning and
            // leaves the terminal's event arguments unchanged.
            try
            {
                using (ContextTIMECARD ctx = App.CreateCtx())
                {
                    string privKey = null, publKey = null;
                    // Both out values are filled from the settings, but only the private key is
                    // used below.
                    tblSETTINGS.GetZuKoKey((TIMECARDEntities)ctx, out privKey, out publKey);

                    var settingsPrivatekey = ctx.tblSETTINGS.FirstOrDefault(x => x.Key == "timecard.zuko.privatekey");
                    var settingsPublickey = ctx.tblSETTINGS.FirstOrDefault(x => x.Key == "timecard.zuko.publickey");

                    // If no private key is stored, rsa stays null and no key handling for
                    // terminals takes place.
                    if (privKey != null)
                    {
                        var csp = new System.Security.Cryptography.RSACryptoServiceProvider();
                        // The provider loaded from the private key holds both halves of the pair,
                        // so the same instance exports the public modulus and decrypts session
                        // keys.
                        csp.FromXmlPrivateString(privKey);

                        rsa = csp;
                    }
                    else
                    {
                        Log.Warn("Devicemgr: Keys not found");
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Error<Exception>("Error initializing DeviceMgr", exc);
            }
        }

        /// <summary>
        /// Starts the online devices.
        /// </summary>
        /// <param name="dboDevice">The database device.</param>
        public void StartOnlineDevices(int dboDevice = 0)
        {
            // The whole start runs under the dictionary lock, so SendAction and other start or
            // stop calls cannot enumerate or change the dictionary while threads are being stopped
            // and added.
            lock (this.deviceCommunication)
            {
                // Running threads in the same scope are stopped first. With 0 all threads are
                // stopped and the dictionary is cleared; with an id only that entry is removed.
                // Without this step, Add below would throw for an id that is already present. The
                // nested lock in StopOnlineDevices is re-entered by the same thread, so it does
                // not block.
                StopOnlineDevices(dboDevice);

                try
                {
                    using (ContextTIMECARD ctx = App.CreateCtx())
                    {
                        // Only active devices with the TCP interface are loaded, and their
                        // connection rows are included. The filter by dboDevice is applied in the
                        // loop, not in the query.
                        var devices = (from x in ctx.tblDEVICE.Where(x => x.Active == true && x.eInterface == (byte)DeviceInterface.Tcp).Include(b => b.tblDEVICE_SELTAVIA) select x).ToList();

                        Log.Debug($"Online Kommunikation mit {(dboDevice == 0 ? "aktiven Geräten" : $"Gerät ID: {dboDevice}")} beginnt...");

                        if (devices == null)
                        {
                            Log.Debug("Keine aktive Geräte mit Online Modus gefunden.");
                            return;
                        }

                        SeltaVia.Device obj = null;

                        // Each device has its own try/catch, so an exception for one device is
                        // logged and the loop goes on with the next.
                        foreach (var device in devices)
                        {
                            try
                            {
                                // Man kann nur ein Device mit einer ID starten
                                if (dboDevice == 0 || dboDevice == device.Id)
                                {
                                    // Nur wenn ein logger für device.Name angelegt ist, dann wird hier in einer separaten Datei gelogt
                                    NLog.LogManager.GetLogger(device.GetLoggerName()).Info("Kommunikation mit {0} wird begonnen...", device.Name);

                                    Log.Info("Kommunikation mit {0} wird begonnen...", device.Name);

                                    // Only the first connection row is used. A device without one,
                                    // or whose row is marked offline, gets no thread.
                                    var conn = device.tblDEVICE_SELTAVIA.FirstOrDefault();
                                    // Kommunikationsart Tcp ist bei dem Gerät nicht hinterlegt
                                    if (conn == null || conn.IsOffline)
                                    {
                                        Log.Debug($"Bei dem Gerät {device.Name} ist keine LAN - Online Kommunikationsart hinterlegt.");
                                        continue;
                                    }

                                    DeviceType deviceType = (DeviceType)device.eType;

                                    // ZetBBa and Select both build a ZetBBa from IP and port.
                                    // AccessBox also uses IP and port. AAIpHub gets only the port
                                    // plus the server.p12 path under the install folder's Agent
                                    // directory. Any other type is logged and leaves obj null, so
                                    // no thread starts for it.
                                    switch (deviceType)
                                    {
                                        case DeviceType.ZetBBa:
                                            obj = new SeltaVia.mb90574based.ZetBBa(new DeviceDataSource(device.GetLoggerName()), conn.Ip, conn.Port, device);
                                            break;
                                        case DeviceType.AAIpHub:
                                            obj = new SeltaVia.Alternativ.AssaAbloy.AAIpHub(new DeviceDataSource(device.GetLoggerName()), conn.Port, App.Config.Get(Settings.InstallPath) + "\\Agent\\server.p12", device);
                                            break;
                                        case DeviceType.AccessBox:
                                            obj = new SeltaVia.mb90574based.AccessBox(new DeviceDataSource(device.GetLoggerName()), conn.Ip, conn.Port, device);
                                            break;
                                        case DeviceType.Select:
                                            obj = new SeltaVia.mb90574based.ZetBBa(new DeviceDataSource(device.GetLoggerName()), conn.Ip, conn.Port, device);
                                            break;
                                        default:
                                            Log.Error("Für Gerät {0} Typ: {1} ist kann kein Objekt erzeugt werden.", device.Name, deviceType.ToString());
                                            obj = null;
                                            break;
                                    }

                                    if (null != obj)
                                    {
                                        // The handlers are attached before the thread starts, so
                                        // events the device raises once it runs reach this
                                        // manager.
                                        obj.AccEvent += Device_CheckAccKeyEvent;
                                        obj.AccSessionDecryptEvent += Device_DecryptSessionKeyEvent;
                                        obj.AddPairedDevice += Device_AddPairedDevice;
                                        obj.DeviceVersion += Device_DeviceVersion;
                                        obj.Started += Device_Connected;
                                        obj.Stopped += Device_Disconnected;
                                        obj.Communicated += Device_Communicated;

                                        // The global:: prefix resolves SeltaVia from the root
                                        // namespace instead of a nested namespace with the same
                                        // name.
                                        var thread = new global::SeltaVia.CommunicateThread(obj);
                                        thread.Start();

                                        // The key is the device's database id, which
                                        // StopOnlineDevices and SendAction compare against
                                        // dboDevice.
                                        this.deviceCommunication.Add(obj.Dbo.Id, thread);
                                    }

                                    // With a specific id the loop ends after the matching device.
                                    // Skipped devices never reach this point, so for them the loop
                                    // continues.
                                    if (dboDevice > 0)
                                    {
                                        break;
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                // Logging the device details has its own try block, so the
                                // original exception is still serialized even if that logging
                                // fails.
                                try
                                {
                                    Log.Debug("Error for obj: {0}_{1}_{2}", device.Id, device.Name, device.eType);
                                }
                                catch (Exception exc2)
                                {
                                    Log.Debug(Newtonsoft.Json.JsonConvert.SerializeObject(exc2));
                                }
                                Log.Debug(Newtonsoft.Json.JsonConvert.SerializeObject(exc));
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Errors from creating the context or running the query are only logged at
                    // debug level. Threads already added before the failure stay in the
                    // dictionary.
                    Log.Debug(Newtonsoft.Json.JsonConvert.SerializeObject(exc));
                }
            }
        }

        /// <summary>
        /// Stoppen der Onlinekommunikation mit allen aktiven Geräten.
        /// </summary>
        /// <param name="dboDevice">If equal zero All  </param>
        public void StopOnlineDevices(int dboDevice = 0)
        {
            // When nothing is running, the method returns before taking the lock. This is the
            // usual path on the first StartOnlineDevices call.
            if (!this.deviceCommunication.Any())
            {
                Log.Fatal("deviceCommunication ist leer");
                return;
            }
            lock (this.deviceCommunication)
            {
                Log.Fatal($"Online Kommunikation mit {(dboDevice == 0 ? "allen Geräten" : $"Gerät ID: {dboDevice}")} wird beendet...");

                // Each entry whose device id matches, or every entry when dboDevice is 0, has its
                // thread stopped synchronously.
                foreach (var obj in this.deviceCommunication)
                {
                    // Hier Prüfen ob es sich um das Device handelt
                    if ((dboDevice == 0) || (dboDevice == obj.Value.Device.Dbo.Id))
                    {
                        Log.Error("Kommunikationschnittstelle für {0} wird beendet...", obj.Value.Device.Dbo.Name);
                        obj.Value.Stop();
                        Log.Error("Kommunikation mit {0} beendet.", obj.Value.Device.Dbo.Name);
                        // For a single id, the entry is removed and the method returns at once, so
                        // the enumeration never goes on after the dictionary has changed.
                        if (dboDevice > 0)
                        {
                            this.deviceCommunication.Remove(obj.Key);
                            return;
                        }

                    }
                }
                // With 0 every thread has been stopped in the loop, so the entries are dropped
                // together after the enumeration ends.
                if (dboDevice == 0)
                {
                    this.deviceCommunication.Clear();
                }
            }
        }


        /// <summary>
        /// Reset all online modes.
        /// </summary>
        /// <param name="dboDevice">The database device.</param>
        public void Reset(int dboDevice = 0)
        {
            // A reset is announced and then delegated to StartOnlineDevices, which stops the
            // threads in the given scope and starts them again.
            Event e = new DeviceEvent(EventId.DeviceHandler, EventAction.Reset);
            e.Text = $"Gerätekommunikation für {(dboDevice == 0 ? "alle" : $"Gerät mit ID: {dboDevice}")} wird geprüft...";

            // LogAndNotify is async void, so control comes back once it reaches its first await.
            // Its database update and notification can still be running when the restart begins.
            LogAndNotify(e);

            StartOnlineDevices(dboDevice);
        }

        /// <summary>
        /// Sends the action.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="dboDevice">The database device.</param>
        /// <param name="dboSubDevice">The database sub device.</param>
        public void SendAction(tblDEVICE.Action action, int dboDevice = 0, int dboSubDevice = 0)
        {
            Event e = new DeviceEvent(EventId.DeviceHandler, EventAction.Send);
            e.Text = $"Geräteanforderung {action} wird an {(dboDevice == 0 ? "alle" : $"Gerät mit ID: {dboDevice}")} gesendet...";

            LogAndNotify(e);

            // The lock keeps the dictionary from being changed while the action is handed out.
            lock (this.deviceCommunication)
            {
                try
                {
                    // While the action is passed to the devices, CurrentEvent exposes this event.
                    // The finally block clears it even if a device's SendAction throws.
                    this.CurrentEvent = e;

                    foreach (var obj in this.deviceCommunication)
                    {
                        if ((dboDevice == 0) || (obj.Value.Device.Dbo.Id == dboDevice))
                        {
                            // Each matching device gets the action together with the subdevice id;
                            // 0 passes the default on to the device.
                            obj.Value.Device.SendAction(action, dboSubDevice);

                            // The same event object gets a new text for each device and is logged
                            // again, so after the loop its text names the last device handled.
                            e.Text = $"Anforderung wurde bei dem Gerät {obj.Value.Device.Dbo.Name} hinzugefügt...";

                            LogAndNotify(e);
                        }
                    }
                }
                finally
                {
                    this.CurrentEvent = null;
                }
            }
        }

        /// <summary>
        /// Logs the and notify.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <param name="error">if set to <c>true</c> [error].</param>
        /// <param name="info">if set to <c>true</c> [info].</param>
        private async void LogAndNotify(Event e, bool error = false, bool info = false)
        {
            // Log and EventNotification
            if (error)
            {
                // The error and info flags only log and return, with no database update or
                // notification. All callers in this class use the default path.
                Log.Error(Newtonsoft.Json.JsonConvert.SerializeObject(e));
                return;
            }
            else if (info)
            {
                Log.Info(Newtonsoft.Json.JsonConvert.SerializeObject(e));
                return;
            }
            else
            {

                Log.Debug(Newtonsoft.Json.JsonConvert.SerializeObject(e));
            }


            try
            {
                // If a calculation is running, or if this check throws, the event is neither
                // stored nor forwarded.
                using (TIMECARDEntities ctx = Agent.App.CreateTIMECARDEntitiesPlain())
                {
                    // Wenn eine sowiso Berechnung in Gange ist dann brich hier ab
                    if (TcCore.Calculations.DataBaseFunctions.IsCalculationRunning(ctx))
                    {
                        return;
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Debug(exc);
                return;
            }

            try
            {
                // The cast assumes a DeviceEvent. Every caller here passes one; any other type
                // would throw InvalidCastException, which the outer catch logs.
                DeviceEvent deviceevent = (DeviceEvent)e;

                // Nur Nachrichten ohne Ausnahmen weiterverarbeiten
                if (deviceevent.Exc != null)
                {
                    // Events that carry an exception are only logged. They do not update the
                    // timestamp and are not forwarded.
                    Log.Debug(Newtonsoft.Json.JsonConvert.SerializeObject(deviceevent.Exc));
                    return;
                }
                else if (deviceevent.Action == EventAction.Disconnected)
                {
                    // Disconnected events only produce a debug line. They do not touch the device
                    // row and do not reach the event manager.
                    Log.Debug("Device disconnected:" + deviceevent.DeviceId);
                }
                else
                {
                    // tblDevice zum Letzten Online Zeitstempel aktualisieren
                    using (ContextTIMECARD ctx = App.CreateCtx())
                    {
                        // SingleOrDefault throws if more than one row has this id; the outer catch
                        // logs that, and nothing is forwarded.
                        var dev = ctx.tblDEVICE.SingleOrDefault(x => x.Id == deviceevent.DeviceId);
                        if (dev != null)
                        {
                            // The last-online time is local time (DateTime.Now). It is set for
                            // every event that reaches this branch, such as Connected and
                            // Communicated.
                            dev.LastOnlineTimeStamp = DateTime.Now;

                            try
                            {
                                // The version is overwritten only when the reported value is
                                // non-blank and differs from the stored one.
                                if (!string.IsNullOrWhiteSpace(deviceevent.Version) && deviceevent.Version != dev.Version)
                                    dev.Version = deviceevent.Version;

                                if (!string.IsNullOrWhiteSpace(deviceevent.Ip))
                                {
                                    // The reported IP is written to the device's connection row.
                                    // If no such row exists, nothing changes.
                                    var devcon = dev.tblDEVICE_SELTAVIA.FirstOrDefault((x) => x.refDevice == dev.Id);
                                    if (devcon != null)
                                        devcon.Ip = deviceevent.Ip;
                                }
                            }
                            catch (Exception exc)
                            {
                                // A failure while updating version or IP is logged to the device's
                                // own logger. The timestamp is still saved below.
                                try
                                {
                                    NLog.LogManager.GetLogger(dev.GetLoggerName()).Debug(Newtonsoft.Json.JsonConvert.SerializeObject(exc));
                                }
                                catch (Exception exc2)
                                {
                                    Log.Debug(Newtonsoft.Json.JsonConvert.SerializeObject(exc));
                                    Log.Debug(Newtonsoft.Json.JsonConvert.SerializeObject(exc2));
                                }
                            }
                            // This is the first await, so everything from here on runs after the
                            // caller has returned. If the device row was not found, nothing is
                            // saved, but the event is still forwarded.
                            await ctx.SaveChangesAsyncWithoutNotify();
                        }
                    }

                    // Only events without an exception, and not of the Disconnected kind, reach
                    // the event manager.
                    Agent.App.EventMgr.Notify(e);
                }
            }
            catch (Exception exc)
            {
                Log.Debug(exc);
            }
        }

        /// <summary>
        /// Diese Methode wird aufgerufen wenn SeltaVia beim klassischen Terminalbetrieb den zu verwendenden Schlüssel erfragt.
        /// </summary>
        private void Device_CheckAccKeyEvent(object sender, SeltaVia.AccEventArgs e)
        {
            // Without a key the event arguments are left as they are, so IsAccTerminal is not set.
            if (rsa == null)
            {
                Log.Warn("Devicemgr: Keys not found");
                return;
            }
            e.IsAccTerminal = true;

            // Passing false exports only the public parameters. Only the modulus goes to the
            // terminal; the exponent is not sent.
            System.Security.Cryptography.RSAParameters rsap = rsa.ExportParameters(false);

            e.PublicKey = rsap.Modulus;
        }

        /// <summary>
        /// Diese Methode wird aufgerufen wenn SeltaVia beim klassischen Terminalbetrieb den Sessionkey entschlüsseln muss.
        /// </summary>
        private void Device_DecryptSessionKeyEvent(object sender, SeltaVia.AccSessionDecryptEventArgs e)
        {
            try
            {
                // The false flag selects PKCS#1 v1.5 padding instead of OAEP. On failure the
                // exception is logged and DecryptedKey stays unset.
                e.DecryptedKey = rsa.Decrypt(e.EncryptedData, false);
            }
            catch (Exception exc)
            {
                try
                {
                    // The sender is cast to a device to get its logger name. If that fails, both
                    // exceptions go to the general log.
                    NLog.LogManager.GetLogger(((SeltaVia.Device)sender).Dbo.GetLoggerName()).Debug(Newtonsoft.Json.JsonConvert.SerializeObject(exc));
                }
                catch (Exception exc2)
                {
                    Log.Debug("Sessionkey decrypt failed, exc: \n" + Newtonsoft.Json.JsonConvert.SerializeObject(exc));
                    Log.Debug(Newtonsoft.Json.JsonConvert.SerializeObject(exc2));
                }
            }
        }

        /// <summary>
        /// Service neuverbunden.
        /// </summary>
        private void Device_Communicated(object sender, SeltaVia.DeviceStateEventArgs e)
        {
            // On success the event carries the device's IP, so LogAndNotify can update the
            // connection row. On error it carries the exception, so LogAndNotify only logs it.
            if (e.Exc == null)
            {
                Log.Info("{0} Online", ((SeltaVia.Device)sender).Dbo.Name);
                // The arguments are the device id, the number of end devices, 0, and the version
                // as a string, which is null when Version is null.
                LogAndNotify(new DeviceEvent(EventId.DeviceHandler, EventAction.Communicated, ((SeltaVia.Device)sender).Dbo.Id, ((SeltaVia.Device)sender).EndDevices.Count, 0, ((SeltaVia.Device)sender).Version?.ToString(), null, ((SeltaVia.Device)sender).IP));
            }
            else
            {
                Log.Info("{0} Error", ((SeltaVia.Device)sender).Dbo.Name);
                LogAndNotify(new DeviceEvent(EventId.DeviceHandler, EventAction.Communicated, ((SeltaVia.Device)sender).Dbo.Id, ((SeltaVia.Device)sender).EndDevices.Count, 0, ((SeltaVia.Device)sender).Version?.ToString(), e.Exc));
                Log.Error(e.Exc, "Fehler bei der Kommunikation.");

                var devlog = NLog.LogManager.GetLogger(((SeltaVia.Device)sender).Dbo.GetLoggerName());
                Log.Info("{0} Error", ((SeltaVia.Device)sender).Dbo.Name);
                devlog.Info("{0} Initialized", ((SeltaVia.Device)sender).Dbo.Name);
            }
        }

        /// <summary>
        /// Das Gerät wurde mit dem Zeitwirtschaftsservice verbunden.
        /// </summary>
        private void Device_Connected(object sender, EventArgs e)
        {
            Log.Info("{0} Initialized", ((SeltaVia.Device)sender).Dbo.Name);
            // The Connected event takes LogAndNotify's default path, which refreshes the device's
            // last-online timestamp and notifies the event manager.
            LogAndNotify(new DeviceEvent(EventId.DeviceHandler, EventAction.Connected, ((SeltaVia.Device)sender).Dbo.Id, ((SeltaVia.Device)sender).EndDevices.Count));

            var devlog = NLog.LogManager.GetLogger(((SeltaVia.Device)sender).Dbo.GetLoggerName());
            devlog.Info("{0} Initialized", ((SeltaVia.Device)sender).Dbo.Name);
        }

        private void Device_Disconnected(object sender, EventArgs e)
        {
            Log.Info("{0} Offline", ((SeltaVia.Device)sender).Dbo.Name);
            // For a disconnect, LogAndNotify writes only a debug line. The timestamp is not
            // updated and no notification is sent.
            LogAndNotify(new DeviceEvent(EventId.DeviceHandler, EventAction.Disconnected, ((SeltaVia.Device)sender).Dbo.Id, ((SeltaVia.Device)sender).EndDevices.Count));
        }

        /// <summary>
        /// Das Gerät verfügt über eine Anzahl an Endgeräten
        /// </summary>
        private void Device_AddPairedDevice(object sender, SeltaVia.EndDeviceEventArgs e)
        {
            Log.Info($"Gepaartes Endgerät {e.EndDevice.Name}");

            try
            {
                using (ContextTIMECARD ctx = App.CreateCtx())
                {
                    // The host row is looked up by the sender's database id. If it is missing,
                    // nothing is saved, but the AddSubDevices event is still sent at the end.
                    var trm = from x in ctx.tblDEVICE.Where(t => t.Id == ((SeltaVia.Device)sender).Dbo.Id) select x;

                    var device = trm.FirstOrDefault();

                    if (device != null)
                    {
                        // A subdevice is matched by its Address equal to the end device's name,
                        // across all hosts.
                        var subdevice = (from x in ctx.tblSUBDEVICE.Where(t => t.Address == e.EndDevice.Name) select x).FirstOrDefault();
                        if (subdevice == null)
                        {
                            Log.Info("Neues Subdevice + HostId " + device.Id + " Name " + device.Name + " EndDevice " + e.EndDevice.Name);

                            // An unknown end device becomes its own device row of type AAHHT with
                            // the TCP interface. Its name joins host and end device, so host
                            // "Gate" and end device "12AB" give "Gate - 12AB".
                            tblDEVICE dev = new tblDEVICE
                            {
                                eType = (byte)DeviceType.AAHHT,
                                eInterface = (byte)DeviceInterface.Tcp,
                                Name = device.Name + " - " + e.EndDevice.Name,
                                Description = e.EndDevice.Name,
                                Language = "de-DE",
                                MaxInterruptionTimeInSec = 10,
                                PoolingTimeInSec = 5,
                                Active = true,
                                LastOnlineTimeStamp = DateTime.Now
                            };

                            // The Reader subdevice points to the paired host through
                            // refHostDevice.
                            subdevice = new tblSUBDEVICE
                            {
                                eType = (byte)SubDeviceType.Reader,
                                Address = e.EndDevice.Name,
                                refHostDevice = device.Id
                            };

                            // Adding the subdevice through the new device's collection makes
                            // Entity Framework link it to that device on save. The new device and
                            // its subdevice are stored in one SaveChanges.
                            dev.tblSUBDEVICE.Add(subdevice);
                            ctx.tblDEVICE.Add(dev);
                        }
                        else
                        {
                            Log.Info("Bekanntes Subdevice");
                            // A known subdevice is linked to the current host, so an end device
                            // seen on another hub has its host reference updated.
                            subdevice.refHostDevice = device.Id;
                        }


                        ctx.SaveChanges();
                    }
                }
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException exc)
            {
                // Each entity with validation errors is logged at info level, and nothing is
                // saved.
                foreach (var item in exc.EntityValidationErrors)
                {

                    Log.Info("DbEntityValidationException: Fehler bei Behandlung AA Subdevice " + item.ToString());
                }
            }

            catch (Exception e1)
            {
                string msg = e1.Message;
                // The messages of the whole inner-exception chain are joined, so outer "A" with
                // inner "B" gives "A B".
                while (e1.InnerException != null)
                {
                    msg += " " + e1.InnerException.Message;
                    e1 = e1.InnerException;
                }
                Log.Info("Exception: Fehler bei Behandlung AA Subdevice " + msg);

            }

            // This event is sent whether the save succeeded or failed.
            LogAndNotify(new DeviceEvent(EventId.DeviceHandler, EventAction.AddSubDevices, ((SeltaVia.Device)sender).Dbo.Id, ((SeltaVia.Device)sender).EndDevices.Count));
        }


        /// <summary>
        /// Ein Endgerät meldet seine Version.
        /// </summary>
        private void Device_DeviceVersion(object sender, SeltaVia.EndDeviceEventArgs e)
        {
            Log.Info($"Gepaartes Endgerät {e.EndDevice.Name} hat Version {e.EndDevice.Version}");

            // Setzen der verbunden Terminalversion
            try
            {
                using (ContextTIMECARD ctx = App.CreateCtx())
                {
                    // The end device is found by its Address, and its version is stored on the
                    // device row that refDevice points to. For subdevices added above, that is the
                    // end device's own row, not the host.
                    var subdevicequey = from x in ctx.tblSUBDEVICE.Where(t => t.Address == e.EndDevice.Name) select x;

                    var subdevice = subdevicequey.FirstOrDefault();

                    if (subdevice != null)
                    {
                        var devicequey = from x in ctx.tblDEVICE.Where(t => t.Id == subdevice.refDevice) select x;

                        var device = devicequey.FirstOrDefault();

                        if (device != null)
                        {
                            // The version is only changed when non-blank and different.
                            // SaveChanges runs in every case where the device row was found.
                            if (!string.IsNullOrWhiteSpace(e.EndDevice.Version) && e.EndDevice.Version != device.Version)
                                device.Version = e.EndDevice.Version;

                            ctx.SaveChanges();
                        }
                    }
                }
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException exc)
            {
                foreach (var item in exc.EntityValidationErrors)
                {

                    Log.Info("DbEntityValidationException: Fehler beim Setzen Version AA Subdevice " + item.ToString());
                }
            }

            catch (Exception e1)
            {
                Log.Info("Exception: Fehler beim Setzen Version Subdevice " + Newtonsoft.Json.JsonConvert.SerializeObject(e1));

            }


            // The event carries the host's id and no version, so LogAndNotify refreshes the host's
            // timestamp and leaves its version as it is.
            LogAndNotify(new DeviceEvent(EventId.DeviceHandler, EventAction.Communicated, ((SeltaVia.Device)sender).Dbo.Id, ((SeltaVia.Device)sender).EndDevices.Count));
        }
    }
}
