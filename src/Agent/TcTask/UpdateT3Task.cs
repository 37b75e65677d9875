using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using NLog;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using TcCore.TaskScheduler;

namespace Brabenia.TimeCard.Agent.TcTask
{
    public class UpdateT3Task : TimeCardScheduledTask
    {
        /// <summary>
        /// Both paths are read from the configuration once, when the task object is constructed.
        /// </summary>
        private string unzipFilePath { get; } = Agent.App.Config.Get(Core.Settings.WorkingPath) + "\\Terminal\\unzipped";

        private string UpdateFilePath { get; } = Agent.App.Config.Get(Core.Settings.InstallPath) + "\\Terminal\\appx.zip";

        /// <summary>
        /// Static, so StartUpdates calls from any instance take turns; the lock covers only the
        /// query and starting the threads, not the device updates themselves.
        /// </summary>
        public static object _lockobject = new object();

        public UpdateT3Task()
        {
            this.name = "UpdateT3";
        }

        public override void ExecuteTask()
        {
            Log.Debug("Update task for T3 started.");
            LoadUpdate();
            Log.Debug("Dateien wurden entpackt.");
            StartUpdates();
        }

        /// <summary>
        /// Contains no await, so despite async void it runs to completion before ExecuteTask
        /// returns; its exceptions are caught inside.
        /// </summary>
        private async void StartUpdates()
        {
            Log.Debug("StartUpdates()");

            lock (_lockobject)
            {
                Log.Debug("StartUpdates() in Lock");
                try
                {
                    using (ContextTIMECARD db = Agent.App.CreateCtx())
                    {
                        Log.Debug("Getting Devices.");
                        // ToList loads all pending rows before any per-device query or thread
                        // start happens.
                        var devices = db.tblSCHEDULEDUPDATES
                            .Where(u => u.eState == 0 &&
                                        u.CloudUpdate == false)
                            .ToList();

                        if (Log.IsDebugEnabled && devices.Count() == 0)
                        {
                            Log.Debug("No device in queue");
                        }

                        Log.Debug("Got Devices.");

                        foreach (var device in devices)
                        {
                            try
                            {
                                Log.Debug(String.Format("Begin Update device {0}", device.IPAddress));
                                if (device.refDevice != null)
                                {
                                    int deviceid = device.refDevice.GetValueOrDefault();
                                    var tserver = db.tblDEVICE_TSERVER
                                        .Where(d => d.refDevice == deviceid)
                                        .FirstOrDefault();
                                    // A mismatch between the scheduled IP and the TServer row's Ip
                                    // is only logged; the update still goes to the scheduled
                                    // IPAddress.
                                    if (tserver != null && !device.IPAddress.Equals(tserver.Ip))
                                    {
                                        Log.Warn("refDevice {0} {1} != ipaddress {2}", deviceid, tserver.Ip, device.IPAddress);
                                    }
                                }

                                // Each device gets its own thread, started without waiting, so
                                // updates run in parallel and outlive the lock and the context.
                                // The lambda captures the foreach variable, which is fresh in each
                                // iteration, so each thread sees its own row.
                                System.Threading.Thread td = new System.Threading.Thread(() =>
                                {
                                    var dut = new DeviceUpdateTask(device.IPAddress, device.refDevice, unzipFilePath);
                                    GC.SuppressFinalize(dut);
                                    dut.StartUpdate();
                                });
                                td.Start();
                            }
                            catch (Exception ex)
                            {
                                Log.Error(ex);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Fatal(ex);
                }
            }
        }

        /// <summary>
        /// Extracts the zip-package to folder unzipFilePath
        /// </summary>
        private void LoadUpdate()
        {
            // Without the package nothing is deleted or extracted.
            if (!File.Exists(UpdateFilePath))
            {
                Log.Fatal("Updatedatei nicht gefunden!");
                return;
            }

            UnzipFile(UpdateFilePath);
        }

        private void UnzipFile(string path)
        {
            DeleteFiles();

            if (!Directory.Exists(unzipFilePath))
            {
                Directory.CreateDirectory(unzipFilePath);
            }

            using (var zip = ZipFile.OpenRead(path))
            {
                foreach (var entry in zip.Entries)
                {
                    if (!Directory.Exists(unzipFilePath))
                    {
                        Directory.CreateDirectory(unzipFilePath);
                    }

                    // Directory entries have an empty Name and are skipped. Files are written by
                    // Name alone, so the zip's folder structure is flattened and a later entry
                    // with the same file name overwrites an earlier one.
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        continue;
                    }
                    entry.ExtractToFile(Path.Combine(unzipFilePath, entry.Name), true);
                }
            }
        }

        /// <summary>
        /// Removes only files directly in the unzip folder, not subfolders. Attributes are reset
        /// first so read-only files can be deleted, and a file that still can't be deleted is left
        /// in place.
        /// </summary>
        private void DeleteFiles()
        {
            List<FileInfo> files = new List<FileInfo>();
            DirectoryInfo dir = new DirectoryInfo(unzipFilePath);
            if (dir.Exists)
            {
                files.AddRange(dir.GetFiles("*"));
                foreach (FileInfo fi in files)
                {
                    try
                    {
                        fi.Attributes = FileAttributes.Normal;
                        File.Delete(fi.FullName);
                    }
                    catch { }
                }
            }
        }
    }
}
