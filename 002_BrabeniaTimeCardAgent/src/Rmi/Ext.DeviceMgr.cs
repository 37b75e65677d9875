/*
 * Manages live connections to access-control devices set up for online communication, wrapping
 * each active device in a SeltaVia Device run by its own CommunicateThread. StartOnlineDevices
 * reads device rows from the database, builds the driver for each device type, subscribes the
 * private handlers and registers the thread in a dictionary keyed by device id. StopOnlineDevices
 * and SendAction walk that same dictionary under a lock on it. Device callbacks funnel into
 * LogAndNotify, which logs, forwards events to the event manager and records last-online time,
 * version and IP on the device row. An RSA private key loaded once in the constructor answers the
 * devices' key and session-decryption requests.
 */
using Newtonsoft.Json;
using NLog;
using Brabenia.TimeCard.Agent.rmi;
using Brabenia.TimeCard.Core.Rmi;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using System;
using System.Configuration;
using System.Data.Entity;
using System.Linq;
using System.Collections.Generic;
using SeltaVia;
using System.Security.Cryptography;
using TcCore.Utilities;
using System.Diagnostics;
using TcCore.Calculations;

namespace Brabenia.TimeCard.Agent.Rmi
{
    /// <summary>
    /// Entry point for starting, stopping and commanding online devices. Key material and the
    /// running threads live on one instance, so every handler subscribed here reads the same rsa
    /// field and dictionary.
    /// </summary>
    public class DeviceMgr : TimeCardRmiMgr, IDeviceMgr
    {
        #region Field
        /// <summary>
        /// Running communication threads keyed by tblDEVICE.Id. The dictionary is also the lock
        /// object for start, stop and send, so those three never interleave on it.
        /// </summary>
        Dictionary<int, CommunicateThread> deviceCommunication;

        /// <summary>
        /// Holds the private key from settings, or null if none was found or loading failed. Every
        /// handler that needs the key must cope with null.
        /// </summary>
        RSACryptoServiceProvider rsa;
        #endregion
        #region Property
        /// <summary>
        /// Non-null only while SendAction is dispatching. It is reset in a finally block, so it
        /// returns to null even if a device throws.
        /// </summary>
        public Event CurrentEvent { get; private set; }
        #endregion
        #region Constructor
        /// <summary>
        /// Any failure here is logged and swallowed, so the manager is always constructed. A
        /// missing key only disables key exchange for terminals.
        /// </summary>
        public DeviceMgr()
        {
            deviceCommunication = new Dictionary<int, CommunicateThread>();
            CurrentEvent = null;

            try
            {
                using (var ctx = App.CreateCtx())
                {
                    //Get parsekeyps
                    tblSETTINGS.GetZuKoKey(ctx, out string privKeyRsa, out string pubKeyRsa);
                    var foo = ctx.tblSETTINGS.FirstOrDefault(x => x.Key == "timecard.zuko.privatekey");
                    var bar = ctx.tblSETTINGS.FirstOrDefault(x => x.Key == "timecard.zuko.publickey");
                    // Only the private XML string decides whether a key is loaded. The provider
                    // built from it also carries the public part that Device_CheckAccKeyEvent
                    // exports later.
                    if (privKeyRsa != null)
                    {
                        RSACryptoServiceProvider rs = new RSACryptoServiceProvider();
                        rs.FromXmlPrivateString(privKeyRsa);
                        rsa = rs;
                    }
                    else
                    {
                        Log.Warn("Devicemgr: Keys not found");
                    }
                }
            }

            catch (Exception ex)
            {
                Log.Error(ex, "Error initializing DeviceMgr");
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// With 0, restarts every active online device. With a device id, restarts only that one.
        /// Stopping first keeps a device from holding two threads and avoids a duplicate-key
        /// exception on Add.
        /// </summary>
        public void StartOnlineDevices(int dboDevice = 0)
        {
            try
            {
                lock (deviceCommunication)
                {
                    // Called inside the lock on deviceCommunication. Monitor locks are re-entrant,
                    // so the nested lock in StopOnlineDevices does not block this thread.
                    StopOnlineDevices(dboDevice);

                    using (ContextTIMECARD ctx = App.CreateCtx())
                    {

                        // Only rows that are Active and set to the Online interface are loaded.
                        // The SeltaVia connection rows are included so that Ip and Port are
                        // available without lazy loading.
                        List<tblDEVICE> devs = ctx.tblDEVICE.Where(x => x.Active && x.eInterface == (byte)eInterface.Online).Include(b => b.tblDEVICE_SELTAVIA).ToList();

                        Log.Debug(string.Format("Online Kommunikation mit {0} beginnt...", dboDevice == 0 ? "aktiven Geräten" : string.Format("Gerät ID: {0}", dboDevice)));
                        if (devs == null)
                        {
                            Log.Debug("Keine aktive Geräte mit Online Modus gefunden.");
                            return;
                        }

                        Device device = null;
                        foreach (tblDEVICE dev in devs)
                        {
                            try
                            {
                                // Filters in memory rather than in the query. For dboDevice = 5,
                                // only the row with Id 5 starts, and the loop then ends at the
                                // break below.
                                if (dboDevice == 0 || dboDevice == dev.Id)
                                {
                                    LogManager.GetLogger(dev.GetLoggerName()).Info("Kommunikation mit {0} wird begonnen...", dev.Name);
                                    Log.Info("Kommunikation mit {0} wird begonnen...", dev.Name);
                                    tblDEVICE_SELTAVIA devCom = dev.tblDEVICE_SELTAVIA.FirstOrDefault();
                                    // Uses only the first tblDEVICE_SELTAVIA row. A device without
                                    // one, or marked offline, is skipped.
                                    if (devCom == null || devCom.IsOffline)
                                    {

                                        Log.Debug("Bei dem Gerät {0} ist keine LAN - Online Kommunikationsart hinterlegt.", dev.Name);
                                        continue;

                                    }
                                    // Each device gets its own data source, bound to its
                                    // per-device logger name.
                                    Agent.rmi.DeviceDataSource ds = new Agent.rmi.DeviceDataSource(dev.GetLoggerName());

                                    // Any unknown eType leaves device null. Nothing is registered
                                    // for it, but for a single-device restart the loop still
                                    // stops.
                                    switch ((DeviceType)dev.eType)
                                    {
                                        case DeviceType.ZetBBa:
                                            device = new SeltaVia.mb90574based.ZetBBa(ds, devCom.Ip, devCom.Port, dev);
                                            break;
                                        case DeviceType.AAIpHub:
                                            // The IP hub takes no IP. It listens on the port with
                                            // the certificate file found under the install path's
                                            // Agent folder.
                                            device = new SeltaVia.Alternativ.AssaAbloy.AAIpHub(ds, devCom.Port, System.IO.Path.Combine(App.Config.Get(Core.Settings.InstallPath), "Agent", "server.p12"), dev);
                                            break;
                                        case DeviceType.AccessBox:
                                            device = new SeltaVia.mb90574based.AccessBox(ds, devCom.Ip, devCom.Port, dev);
                                            break;
                                        // Select devices are driven by the same ZetBBa
                                        // implementation as ZetBBa devices.
                                        case DeviceType.Select:
                                            device = new SeltaVia.mb90574based.ZetBBa(ds, devCom.Ip, devCom.Port, dev);
                                            break;
                                        default:
                                            Log.Error("Für Gerät {0} Typ: {1} ist kann kein Objekt erzeugt werden.", dev.Name, ((DeviceType)dev.eType).ToString());
                                            device = null;
                                            break;
                                    }
                                    if (device != null)
                                    {
                                        // Handlers are attached before the thread starts, so the
                                        // first Started or key-exchange callback is not missed.
                                        device.AccEvent += Device_CheckAccKeyEvent;
                                        device.AccSessionDecryptEvent += Device_DecryptSessionKeyEvent;
                                        device.AddPairedDevice += Device_AddPairedDevice;
                                        device.DeviceVersion += Device_DeviceVersion;

                                        device.Started += Device_Connected;
                                        device.Stopped += Device_Disconnected;
                                        device.Communicated += Device_Communicated;


                                        CommunicateThread thread = new CommunicateThread(device);
                                        thread.Start();
                                        // Add throws if the id is already present. The per-device
                                        // catch below logs that case, and the other devices still
                                        // start.
                                        this.deviceCommunication.Add(device.Dbo.Id, thread);
                                    }
                                    if (dboDevice > 0)
                                    {
                                        break;
                                    }
                                }
                            }

                            catch (Exception ex)
                            {
                                try
                                {
                                    // Describing the row can itself throw, so it has its own
                                    // guard. Both exceptions are then logged as JSON at Debug
                                    // level.
                                    Log.Debug("Error for obj: {0}_{1}_{2}", dev.Id, dev.Name, dev.eType);
                                }
                                catch (Exception ex2)
                                {
                                    Log.Debug(JsonConvert.SerializeObject(ex2));
                                }
                                Log.Debug(JsonConvert.SerializeObject(ex));
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Log.Debug(JsonConvert.SerializeObject(ex));
            }
        }

        /// <summary>
        /// With 0, stops all threads and empties the dictionary. With an id, stops and removes only
        /// the first matching entry.
        /// </summary>
        public void StopOnlineDevices(int dboDevice = 0)
        {
            // This emptiness check runs before the lock is taken. On the first start, when nothing
            // is running yet, it returns at once.
            if (!deviceCommunication.Any())
            {
                Log.Fatal("deviceCommunication ist leer");
                return;
            }

            lock (deviceCommunication)
            {
                Log.Fatal(string.Format("Online Kommunikation mit {0} wird beendet...", dboDevice == 0 ? "allen Geräten" : string.Format("Gerät ID: {0}", dboDevice)));

                foreach (var item in deviceCommunication)
                {
                    if (dboDevice == 0 || dboDevice == item.Value.Device.Dbo.Id)
                    {
                        Log.Error("Kommunikationschnittstelle für {0} wird beendet...", item.Value.Device.Dbo.Name);
                        item.Value.Stop();
                        Log.Error("Kommunikation mit {0} beendet.", item.Value.Device.Dbo.Name);
                        if (dboDevice > 0)
                        {
                            // Removing during foreach is allowed here only because the loop breaks
                            // straight away. Continuing the loop would throw on the changed
                            // collection.
                            deviceCommunication.Remove(item.Key);
                            break;
                        }
                    }
                }

                // For a full stop, entries are cleared after the loop, not during it, so the
                // enumeration stays valid.
                if (dboDevice == 0)
                {
                    deviceCommunication.Clear();
                }
            }
        }

        /// <summary>
        /// Announces a check and then fully restarts the requested devices. Nothing else is reset.
        /// </summary>
        public void Reset(int dboDevice = 0)
        {
            DeviceEvent e = new DeviceEvent(EventId.DeviceHandler, Core.Rmi.EventAction.Reset);
            e.Text = string.Format("Gerätekommunikation für {0} wird geprüft...", dboDevice == 0 ? "alle" : string.Format("Gerät mit ID: {0}", dboDevice));
            LogAndNotify(e);
            this.StartOnlineDevices(dboDevice);
        }

        /// <summary>
        /// Queues the action on every running device, or on the one with the given id. The
        /// dboSubDevice value is passed through unchanged to each device's SendAction.
        /// </summary>
        public void SendAction(tblDEVICE.Action action, int dboDevice = 0, int dboSubDevice = 0)
        {
            Brabenia.TimeCard.Core.Rmi.DeviceEvent e = new Core.Rmi.DeviceEvent(EventId.DeviceHandler, Core.Rmi.EventAction.Send);
            e.Text = string.Format("Geräteanforderung {0} wird an {1} gesendet...", action.ToString(), dboDevice == 0 ? "alle" : string.Format("Gerät mit ID: {0}", dboDevice));
            LogAndNotify(e);

            lock (deviceCommunication)
            {
                // Takes the lock, so an action is not sent while devices are being started or
                // stopped.
                this.CurrentEvent = e;
                try
                {
                    foreach (var item in deviceCommunication)
                    {
                        if (dboDevice == 0 || item.Value.Device.Dbo.Id == dboDevice)
                        {
                            // The same event object is reused. Its Text is rewritten and re-sent
                            // once for each device that received the action.
                            item.Value.Device.SendAction(action, dboSubDevice);
                            e.Text = string.Format("Anforderung wurde bei dem Gerät {0} hinzugefügt...", item.Value.Device.Dbo.Name);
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
        #endregion
        #region Private Methods
        /// <summary>
        /// async void, so callers never await it. It runs synchronously up to the
        /// SaveChangesAsyncWithoutNotify await, and the caller carries on from there. Exceptions
        /// past that point are caught inside.
        /// </summary>
        private async void LogAndNotify(Brabenia.TimeCard.Core.Rmi.Event e, bool error = false, bool info = false)
        {
            if (error)
            {
                Log.Error(JsonConvert.SerializeObject(e));
            }
            else if (info)
            {
                Log.Info(JsonConvert.SerializeObject(e));
            } else
            {
                Log.Debug(JsonConvert.SerializeObject(e));
                // Only the default Debug path checks for a running calculation. While one runs,
                // the event is neither forwarded nor stored. Error and info events always go
                // through.
                try
                {
                    using (var dbe = Agent.App.CreateTIMECARDEntitiesPlain()) {
                        if (DataBaseFunctions.IsCalculationRunning(dbe))
                            return;
                    }
                }
                catch (Exception ex)
                {
                    Log.Debug(ex);
                }
            }

            // A ConfigurationErrorsException from Notify is logged only at Debug. Other failures
            // are logged as errors, and processing continues either way.
            try
            {
                Agent.App.EventMgr.Notify(e);
            }
            catch (ConfigurationErrorsException ex)
            {
                Log.Debug(ex);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            // Only DeviceEvents update the database. Events with an exception, and disconnect
            // events, stop here after the first notification.
            if (!(e is DeviceEvent)) return;

            DeviceEvent eve = (DeviceEvent)e;
            try
            {
                if (eve.Exc != null)
                {
                    if (eve.Exc != null)
                    {
                        Log.Debug(JsonConvert.SerializeObject(eve.Exc));
                    }
                    return;
                }
                else if (eve.Action == Core.Rmi.EventAction.Disconnected)
                {
                    Log.Debug("Device disconnected:" + eve.DeviceId);
                    return;
                }

                // A device event that passes the checks marks its device row as seen now. It also
                // copies a new non-blank version or IP onto the row.
                using (var ctx = App.CreateCtx())
                {

                    tblDEVICE dev = ctx.tblDEVICE.SingleOrDefault(x => x.Id == eve.DeviceId);
                    if (dev == null) return;
                    dev.LastOnlineTimeStamp = DateTime.Now;
                    try
                    {
                        if (!string.IsNullOrWhiteSpace(eve.Version) && eve.Version != dev.Version)
                        {
                            dev.Version = eve.Version;
                        }
                        if (!string.IsNullOrWhiteSpace(eve.Ip))
                        {
                            // Only the connection row that belongs to this device gets the
                            // reported IP. If there is no such row, the IP is dropped.
                            var seltavia = dev.tblDEVICE_SELTAVIA.FirstOrDefault(x => x.refDevice == dev.Id);
                            if (seltavia != null)
                            { seltavia.Ip = eve.Ip; }
                        }
                    }
                    catch(Exception ex)
                    {
                        try
                        {
                            LogManager.GetLogger(dev.GetLoggerName()).Debug(JsonConvert.SerializeObject(ex));
                        }
                        catch(Exception exx)
                        {
                            Log.Debug(JsonConvert.SerializeObject(ex));
                            Log.Debug(JsonConvert.SerializeObject(exx));
                        }
                    }
                    // Saves without triggering the context's own notification. A failure updating
                    // version or IP is logged, and the timestamp is still saved.
                    await ctx.SaveChangesAsyncWithoutNotify();
                }
                
                // After a successful save, the same event is sent to the event manager a second
                // time.
                Agent.App.EventMgr.Notify(e);
            }
            catch (Exception ex)
            {
                Log.Debug(ex);
            }
        }
        #endregion


        /// <summary>
        /// Marks the sender as an access terminal and hands it the public modulus only. The
        /// exponent is not included, since ExportParameters(false) omits private data but the
        /// handler copies just Modulus.
        /// </summary>
        private void Device_CheckAccKeyEvent(object sender, AccEventArgs e)
        {
            if (rsa == null)
            {
                Log.Warn("Devicemgr: Keys not found");
                return;
            }
            e.IsAccTerminal = true;
            // false exports only the public parameters, so private key material never reaches the
            // device.
            var parameters = rsa.ExportParameters(false);
            e.PublicKey = parameters.Modulus;
        }

        /// <summary>
        /// Decrypts the session key the device sent, using the key loaded in the constructor.
        /// </summary>
        private void Device_DecryptSessionKeyEvent(object sender, AccSessionDecryptEventArgs e)
        {
            try
            {
                // false selects PKCS#1 v1.5 padding rather than OAEP. On any exception
                // DecryptedKey is not assigned here, and the failure goes to the device logger or,
                // failing that, the main log.
                e.DecryptedKey = rsa.Decrypt(e.EncryptedData, false);
            }
            catch (Exception ex)
            {
                try
                {
                    LogManager.GetLogger(((Device)sender).Dbo.GetLoggerName()).Debug(JsonConvert.SerializeObject(ex));
                }
                catch (Exception exx)
                {
                    Log.Debug("Sessionkey decrypt failed, exc: \n" + JsonConvert.SerializeObject(ex));
                    Log.Debug(JsonConvert.SerializeObject(exx));
                }
            }
        }

        /// <summary>
        /// Reports each communication cycle with the device id, its end-device count and its
        /// version, if there is one. The error flag routes failures to Error level, which also
        /// skips the calculation check.
        /// </summary>
        private void Device_Communicated(object sender, DeviceStateEventArgs e)
        {
            if (e.Exc == null)
            {
                Log.Info("{0} Online", ((Device)sender).Dbo.Name);
                LogAndNotify(new DeviceEvent(EventId.DeviceHandler, Core.Rmi.EventAction.Communicated, ((Device)sender).Dbo.Id, ((Device)sender).EndDevices.Count, 0, ((Device)sender).Version?.ToString()));
            }
            else
            {
                Log.Info("{0} Error", ((Device)sender).Dbo.Name);
                // The exception travels in the event, so LogAndNotify stops after the first
                // notification and does not touch the database.
                LogAndNotify(new DeviceEvent(EventId.DeviceHandler, Core.Rmi.EventAction.Communicated, ((Device)sender).Dbo.Id, ((Device)sender).EndDevices.Count, 0, ((Device)sender).Version?.ToString(), e.Exc), true);
                Log.Error(e.Exc, "Fehler bei der Kommunikation.");

                Logger dlog = LogManager.GetLogger(((Device)sender).Dbo.GetLoggerName());

                Log.Info("{0} Error", ((Device)sender).Dbo.Name);
                dlog.Info("{0} Initialized", ((Device)sender).Dbo.Name);
            }
        }

        /// <summary>
        /// Logs a successful start to both the main log and the device's own logger, then publishes
        /// a Connected event.
        /// </summary>
        private void Device_Connected(object sender, EventArgs e)
        {
            Log.Info("{0} Initialized", ((Device)sender).Dbo.Name);
            LogAndNotify(new DeviceEvent(EventId.DeviceHandler, Core.Rmi.EventAction.Connected, ((Device)sender).Dbo.Id, ((Device)sender).EndDevices.Count, 0));
            Logger dlog = LogManager.GetLogger(((Device)sender).Dbo.GetLoggerName());
            dlog.Info("{0} Initialized", ((Device)sender).Dbo.Name);
        }

        /// <summary>
        /// The Disconnected event is forwarded but does not update LastOnlineTimeStamp.
        /// </summary>
        private void Device_Disconnected(object sender, EventArgs e)
        {
            Log.Info("{0} Offline", ((Device)sender).Dbo.Name);
            LogAndNotify(new DeviceEvent(EventId.DeviceHandler, Core.Rmi.EventAction.Disconnected, ((Device)sender).Dbo.Id, ((Device)sender).EndDevices.Count, 0));
        }

        /// <summary>
        /// Records an end device that paired with a host. Unknown end devices become a new child
        /// tblDEVICE with a linked tblSUBDEVICE. Known ones are moved to this host.
        /// </summary>
        private void Device_AddPairedDevice(object sender, EndDeviceEventArgs e)
        {

            Log.Info("Gepaartes Endgerät {0}", e.EndDevice.Name);
            try
            {
                using (var ctx = App.CreateCtx())
                {
                    // Reloads the host row in this context. If it has been deleted, nothing is
                    // changed, but the save and the notification still run.
                    var hostdev = ctx.tblDEVICE.Where(t => t.Id == ((Device)sender).Dbo.Id).FirstOrDefault();
                    if (hostdev != null)
                    {
                        // End devices are matched only by their name stored as Address. An end
                        // device reporting the same name under another host is treated as the same
                        // subdevice.
                        var subdev = ctx.tblSUBDEVICE.Where(t => t.Address == e.EndDevice.Name).FirstOrDefault();
                        if (subdev == null) // neuer Subdevice
                        {
                            Log.Info("Neues Subdevice + HostId " + hostdev.Id + " Name " + hostdev.Name + " EndDevice " + e.EndDevice.Name);
                            // The new device gets fixed defaults: type 6, online interface, German
                            // language, a 10 s interruption limit, 5 s polling, and it is active
                            // at once.
                            var childdev = new Brabenia.TimeCard.EntityFramework.tblDEVICE
                            {
                                eType = 6,
                                eInterface = (byte)Brabenia.TimeCard.EntityFramework.eInterface.Online,
                                Name = hostdev.Name + " - " + e.EndDevice.Name,
                                Description = e.EndDevice.Name,
                                Language = "de-DE",
                                MaxInterruptionTimeInSec = 10,
                                PoolingTimeInSec = 5,
                                Active = true,
                                LastOnlineTimeStamp = DateTime.Now,
                            };
                            subdev = new tblSUBDEVICE
                            {
                                eType = 2,
                                Address = e.EndDevice.Name,
                                refHostDevice = hostdev.Id,
                            };

                            childdev.tblSUBDEVICE.Add(subdev);
                            ctx.tblDEVICE.Add(childdev);
                        }
                        else
                        {
                            Log.Info("Bekanntes Subdevice");
                            // An already known subdevice is re-pointed to the host that just
                            // reported it.
                            subdev.refHostDevice = hostdev.Id;
                        }
                    }
                    // A single save writes both new rows. Adding the child with its subdevice
                    // collection inserts the tblSUBDEVICE too.
                    ctx.SaveChanges();
                }
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException ea)
            {
                foreach (var eve in ea.EntityValidationErrors)
                {
                    Log.Info("DbEntityValidationException: Fehler bei Behandlung AA Subdevice " + eve.ToString());
                }
            }
            catch (Exception ae)
            {
                // Concatenates the messages down the inner-exception chain, since Entity Framework
                // usually wraps the real database error.
                string message = ae.Message;
                while (ae.InnerException != null)
                {
                    message += " " + ae.InnerException.Message;
                    ae = ae.InnerException;
                }
                Log.Info("Exception: Fehler bei Behandlung AA Subdevice " + message);
            }
            // An AddSubDevices event is sent whether or not the save succeeded.
            LogAndNotify(new DeviceEvent(EventId.DeviceHandler, Core.Rmi.EventAction.AddSubDevices, ((Device)sender).Dbo.Id, ((Device)sender).EndDevices.Count, 0));
        }

        /// <summary>
        /// Stores a paired end device's reported version on the device row its subdevice points to.
        /// </summary>
        private void Device_DeviceVersion(object sender, EndDeviceEventArgs e)
        {

            Log.Info("Gepaartes Endgerät {0} hat Version {1}", e.EndDevice.Name, e.EndDevice.Version);
            try
            {
                using (var ctx = App.CreateCtx())
                {
                    // Matched by name as in Device_AddPairedDevice. An unknown end device is
                    // ignored.
                    var subdev = ctx.tblSUBDEVICE.FirstOrDefault(t => t.Address == e.EndDevice.Name);
                    if (subdev != null)
                    {
                        // Uses refDevice, the device the subdevice belongs to, not refHostDevice.
                        // For a paired device that is the child row created at pairing.
                        var hostdev = ctx.tblDEVICE.FirstOrDefault(t => t.Id == subdev.refDevice);
                        if (hostdev != null)
                        {
                            if (!string.IsNullOrWhiteSpace(e.EndDevice.Version) && e.EndDevice.Version != hostdev.Version)
                            {
                                hostdev.Version = e.EndDevice.Version;
                            }
                            // Saves even if the version did not change. The context then has
                            // nothing to write.
                            ctx.SaveChanges();
                        }
                    }
                }
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException ea)
            {
                foreach (var eve in ea.EntityValidationErrors)
                {
                    Log.Info("DbEntityValidationException: Fehler beim Setzen Version AA Subdevice " + eve.ToString());
                }
            }
            catch (Exception ae)
            {
                Log.Info("Exception: Fehler beim Setzen Version Subdevice " + JsonConvert.SerializeObject(ae));
            }
            // Sent as a plain Communicated event without a version, even when the lookup failed.
            LogAndNotify(new DeviceEvent(EventId.DeviceHandler, Core.Rmi.EventAction.Communicated, ((Device)sender).Dbo.Id, ((Device)sender).EndDevices.Count, 0));
        }
    }
}
