/*
 * Scheduled task that updates T3 terminals. It first unpacks the update package from the install
 * path into a working folder, clearing that folder's old files beforehand. It then starts one
 * thread per pending, non-cloud scheduled update. A missing package is logged and skipped, but
 * StartUpdates still runs and uses whatever the working folder holds. The static lock serializes
 * only the querying and the starting of threads, not the device updates, which keep running after
 * the lock is released.
 */
using Ionic.Zip;
using NLog;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.EntityFramework;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using TcCore.TaskScheduler;

namespace Brabenia.TimeCard.Agent.TcTask
{
    public class UpdateT3Task : TimeCardScheduledTask
    {
        /// <summary>
        /// Both paths are built once per instance from configuration values, using Windows-style
        /// separators.
        /// </summary>
        private string unzipFilePath { get; } = $@"{App.Config.Get(Settings.WorkingPath)}\Terminal\unzipped";

        private string UpdateFilePath { get; } = $@"{App.Config.Get(Settings.InstallPath)}\Terminal\appx.zip";

        /// <summary>
        /// Static, so every instance of this task shares the same lock.
        /// </summary>
        public static object _lockobject = new object();

        public UpdateT3Task()
        {
            name = "UpdateT3";
        }

        public override void ExecuteTask()
        {
            Log.Debug("Update task for T3 started.");
            LoadUpdate();
            Log.Debug("Dateien wurden entpackt.");
            StartUpdates();
        }

        private async void StartUpdates()
        {
            Log.Debug("StartUpdates()");
            lock (_lockobject)
            {
                Log.Debug("StartUpdates() in Lock");
                try
                {
                    using (var db = App.CreateCtx())
                    {
                        Log.Debug("Getting Devices.");

                        // Only entries with state 0 that are not cloud updates are queued. Nothing
                        // in this method changes their state.
                        var deviceQueue = db.tblSCHEDULEDUPDATES
                                            .Where(u => u.eState == 0 && u.CloudUpdate == false)
                                            .ToList();
                        if (Log.IsDebugEnabled)
                        {
                            // The empty-queue message is written only when debug logging is
                            // enabled.
                            if (deviceQueue.Count() == 0)
                            {
                                Log.Debug("No device in queue");
                            }
                        }
                        Log.Debug("Got Devices.");
                        foreach (var device in deviceQueue)
                        {
#pragma warning disable 4014
                            try
                            {
                                Log.Debug($"Begin Update device {device.IPAddress}");
                                if (device.refDevice.HasValue)
                                {
                                    var deviceid = device.refDevice.GetValueOrDefault();
                                    var t3 = db.tblDEVICE_TSERVER.Where(d => d.refDevice == deviceid).FirstOrDefault();
                                    if (t3 != null)
                                    {
                                        // A mismatch between the scheduled IP and the terminal
                                        // server IP only produces a warning; the update still uses
                                        // the scheduled IP.
                                        if (!device.IPAddress.Equals(t3.Ip))
                                        {
                                            Log.Warn("refDevice {0} {1} != ipaddress {2}", deviceid, t3.Ip, device.IPAddress);
                                        }
                                    }
                                }

                                // The foreach variable is a new variable on each iteration, so
                                // each thread captures its own device entry.
                                Thread thdUpdateT3 = new Thread((delegate ()
                                    {
                                        var deviceUpdateTask = new DeviceUpdateTask(device.IPAddress, device.refDevice, unzipFilePath);
                                        GC.SuppressFinalize(deviceUpdateTask);
                                        deviceUpdateTask.StartUpdate();
                                    }));
                                thdUpdateT3.Start();
                            }
                            catch (Exception ex)
                            {
                                // This catch covers only the lookups and the thread start;
                                // exceptions thrown inside DeviceUpdateTask on the new thread do
                                // not reach it.
                                Log.Error(ex);
                            }
#pragma warning restore 4014
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Fatal(e);
                }
            }
        }

        private void LoadUpdate()
        {
            if (!File.Exists(UpdateFilePath))
            {
                Log.Fatal("Updatedatei nicht gefunden!");
                return;
            }

            UnzipFile(UpdateFilePath);
        }

        private void UnzipFile(string path)
        {
            // Clearing first keeps files from an earlier package from mixing with the new ones.
            DeleteFiles();
            if (!Directory.Exists(unzipFilePath))
            {
                Directory.CreateDirectory(unzipFilePath);
            }
            using (ZipFile zipFile = ZipFile.Read(path))
            {
                foreach (ZipEntry e in zipFile)
                {
                    e.Extract(unzipFilePath);
                }
            }
        }

        private void DeleteFiles()
        {
            var FileList = new System.Collections.Generic.List<FileInfo>();
            var fileInfos = new DirectoryInfo(unzipFilePath);
            if (fileInfos.Exists)
            {
                // GetFiles("*") is not recursive, so subdirectories and their contents are left in
                // place.
                FileList.AddRange(fileInfos.GetFiles("*"));
                foreach (var file in FileList)
                {
                    try
                    {
                        // Resetting the attributes clears read-only flags that would otherwise
                        // block deletion. A file that still cannot be deleted is skipped silently.
                        file.Attributes = FileAttributes.Normal;
                        File.Delete(file.FullName);
                    }
                    catch { }
                }
            }
        }
    }
}
