/*
 * Scheduled task that unpacks a terminal update archive and then starts an update thread for every
 * pending, non-cloud device entry in the scheduled-updates table. ExecuteTask runs LoadUpdate
 * first, which clears the extraction folder and unzips the archive into it, and then StartUpdates,
 * which reads the queue under a static lock. Every DeviceUpdateTask gets the same extraction
 * folder path. The threads are never joined, so StartUpdates returns once they have been started,
 * not once the devices are updated.
 */
using Ionic.Zip;
using NLog;
using Brabenia.TimeCard.Agent;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Brabenia.TimeCard.Agent.TcTask
{
    public class UpdateT3Task : TcCore.TaskScheduler.TimeCardScheduledTask
    {
        /// <summary>
        /// Built from the WorkingPath setting; LoadUpdate writes the extracted files here and each
        /// DeviceUpdateTask reads them from here.
        /// </summary>
        private string unzipFilePath { get; } = Agent.App.Config.Get(Settings.WorkingPath) + @"\Terminal\unzipped";
        private string UpdateFilePath { get; } = Agent.App.Config.Get(Settings.InstallPath) + @"\Terminal\appx.zip";
        /// <summary>
        /// Static, so runs from every instance of this task take turns reading the queue and
        /// starting threads.
        /// </summary>
        public static object _lockobject = new object();

        public UpdateT3Task() : base()
        {
            this.name = "UpdateT3";
        }

        public override void ExecuteTask()
        {
            Log.Debug("Update task for T3 started.");
            // If the archive is missing, LoadUpdate only logs and returns without clearing the
            // folder, so StartUpdates still runs against whatever files are already there.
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
                    using (var ctx = Agent.App.CreateCtx())
                    {
                        Log.Debug("Getting Devices.");
                        // eState 0 with CloudUpdate false selects local updates that are still
                        // pending. ToList loads the rows before the loop so the context is not
                        // queried while they are enumerated.
                        var devices = ctx.tblSCHEDULEDUPDATES
                            .Where(u => u.eState == 0 && !u.CloudUpdate)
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
                                Log.Debug($"Begin Update device {device.IPAddress}");
                                // Compares the queued IP with the IP stored for the same device
                                // id. A mismatch is only logged, and the update still goes to the
                                // queued IPAddress.
                                if (device.refDevice != null)
                                {
                                    var deviceid = (int)device.refDevice;
                                    var actual = ctx.tblDEVICE_TSERVER.Where(d => d.refDevice == deviceid).FirstOrDefault();
                                    if (actual != null)
                                    {
                                        if (!device.IPAddress.Equals(actual.Ip))
                                        {
                                            Log.Warn("refDevice {0} {1} != ipaddress {2}", deviceid, actual.Ip, device.IPAddress);
                                        }
                                    }
                                }
                                // The catch below covers only the lookup and the thread start.
                                // Exceptions thrown later inside the thread are not caught here.
                                new System.Threading.Thread(() =>
                                {
                                    var f = new DeviceUpdateTask(device.IPAddress, device.refDevice, unzipFilePath);
                                    System.GC.SuppressFinalize(f);
                                    f.StartUpdate();
                                }).Start();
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


        private void LoadUpdate()
        {
            if (!System.IO.File.Exists(UpdateFilePath))
            {
                Log.Fatal("Updatedatei nicht gefunden!");
                return;
            }
            UnzipFile(UpdateFilePath);
        }

        private void UnzipFile(string path)
        {
            // DeleteFiles removes only top-level files. Subfolders and their files stay, and
            // OverwriteSilently replaces any of them the archive contains.
            DeleteFiles();

            if (!System.IO.Directory.Exists(unzipFilePath))
            {
                System.IO.Directory.CreateDirectory(unzipFilePath);
            }

            using (ZipFile zip1 = ZipFile.Read(path))
            {
                foreach (ZipEntry e in zip1)
                {
                    e.Extract(unzipFilePath, ExtractExistingFileAction.OverwriteSilently);
                }
            }
        }

        private void DeleteFiles()
        {
            List<FileInfo> fileList = new List<FileInfo>();

            DirectoryInfo hsrInfo = new DirectoryInfo(unzipFilePath);

            if (hsrInfo.Exists)
            {
                fileList.AddRange(hsrInfo.GetFiles("*"));
                foreach (FileInfo file in fileList)
                {
                    try
                    {
                        // Clears read-only and other attributes so the delete can succeed. A file
                        // that still cannot be deleted is skipped silently.
                        file.Attributes = FileAttributes.Normal;
                        File.Delete(file.FullName);
                    }
                    catch { }
                }
            }
        }
    }
}
