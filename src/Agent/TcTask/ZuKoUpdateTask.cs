/*
 * Scheduled task that queues a data-update command with code 9 for every active, non-deleted BDE
 * or universal terminal, then checks later which of those commands are still stored. Earlier
 * commands of that code for those devices are deleted first. New commands are inserted with
 * execution times staggered 20 s apart. After five minutes plus the whole stagger span, each
 * command still present is logged and gets a DATAUPDATE_FAULT booking on the device's access
 * entry.
 */
using NLog;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Brabenia.TimeCard.Common.Enums.Devices;
using TcCore.TaskScheduler;
using Newtonsoft.Json;

namespace Brabenia.TimeCard.Agent.TcTask
{
    class ZuKoUpdateTask : TimeCardScheduledTask
    {
        private static NLog.ILogger Log = LogManager.GetCurrentClassLogger();

        public ZuKoUpdateTask() : base()
        {
            this.name = "UpdateZuko";
        }
        /// <summary>
        /// CreateDeviceCommands is async void, so ExecuteTask returns at its first await. The wait
        /// of several minutes and any errors stay inside that method.
        /// </summary>
        public override void ExecuteTask()
        {
            Agent.App.log.Debug("Updating Zuko Started...");
            CreateDeviceCommands();

        }

        private async void CreateDeviceCommands()
        {
            Log.Info("CreateDeviceCommands started...");
            try
            {
                // Gap between the execution times of consecutive devices, and also the per-device
                // term of the final wait.
                int valmilseconds = 20000;

                Log.Info("Verbindung zur Datenbank wird aufgebaut...");
                using (var ctx = Agent.App.CreateCtx())
                {
                    List<tblDEVICE> devices = ctx.tblDEVICE.Where(t => (t.eType == (byte)eDEVICETYPE.BDE || t.eType == (byte)eDEVICETYPE.UniversalTerminal) && !t.Deleted && t.Active).ToList();
                    int commandUpdateZukoDataZbba = 9;

                    // ids is a deferred projection of the loaded device list. Each query below
                    // turns it into a Contains filter on refDevice.
                    var ids = devices.Select(d1 => d1.Id);

                    //clear devicecommands
                    ctx.tblDEVICE_COMMAND.RemoveRange(
                        ctx.tblDEVICE_COMMAND.Where(d => ids.Contains(d.refDevice) && d.Command == commandUpdateZukoDataZbba)
                    );
                    // Removing stale commands of this code first leaves at most one pending
                    // command per device, so the later check sees only this run's commands.
                    await ctx.SaveChangesAsyncWithoutNotify();


                    DateTime datetime = DateTime.Now;

                    foreach (tblDEVICE zbba in devices)
                    {
                        tblDEVICE_COMMAND command = null;
                        try
                        {
                            // Example: with a start of 10:00:00, the first device runs at 10:00:00
                            // with Validation 10:03:00, and the second at 10:00:20 with Validation
                            // 10:03:20.
                            command = new tblDEVICE_COMMAND()
                            {
                                refDevice = zbba.Id,
                                Command = commandUpdateZukoDataZbba,
                                ExecuteTime = datetime,
                                Validation = datetime.AddMinutes(3).TimeOfDay
                            };
                            ctx.tblDEVICE_COMMAND.Add(command);

                            datetime = datetime.AddMilliseconds(valmilseconds);

                            // Saving each command on its own keeps the error handling per device.
                            // A failure is only logged, at debug level, and the loop goes on.
                            await ctx.SaveChangesAsyncWithoutNotify();
                        }
                        catch (Exception e)
                        {
                            if (Log.IsDebugEnabled)
                            {
                                string text = "null";
                                if (command != null)
                                {
                                    text = JsonConvert.SerializeObject(new tblDEVICE_COMMAND()
                                    {
                                        refDevice = zbba.Id,
                                        Command = commandUpdateZukoDataZbba,
                                        ExecuteTime = datetime,
                                        Validation = datetime.AddMilliseconds(valmilseconds).TimeOfDay
                                    }, Formatting.Indented, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
                                }
                                Log.Debug(e, "Error inserting command: {0} ", text);
                            }
                        }
                        command = null;
                    }

                    // Example: 10 devices wait 300000 + 20000 × 10 = 500000 ms, about 8 minutes 20
                    // seconds, so the last command has five minutes after its start time.
                    await System.Threading.Tasks.Task.Delay(5 * 60000 + (valmilseconds * devices.Count()));

                    // Commands still present after the wait are treated as not carried out. The
                    // warning below calls them not removed.
                    List<tblDEVICE_COMMAND> dateUpdateDeviceCommands = await ctx.tblDEVICE_COMMAND
                    .Where(d => ids.Contains(d.refDevice) && d.Command == commandUpdateZukoDataZbba)
                    .ToListAsync();

                    if (dateUpdateDeviceCommands.Any() && Log.IsWarnEnabled)
                    {
                        string x = JsonConvert.SerializeObject(
                            dateUpdateDeviceCommands.Select(c => new { device = c.refDevice, command = c.Command })
                        , Formatting.Indented, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
                        Log.Warn("Not removed commands:\n{0}", x);
                    }
#pragma warning disable CS0612 // Typ oder Element ist veraltet
                    foreach (var cmd in dateUpdateDeviceCommands)
                    {
                        // Devices without an access entry are skipped and get no fault booking.
                        var aca = ctx.tblAC_ACCESS.FirstOrDefault(ac => ac.refDevice == cmd.refDevice);
                        if (aca != null)
                        {
                            tblAC_BOOKING dateUpdateBooking = new tblAC_BOOKING
                            {
                                eReason = (byte)eBOOKING_REASON.DATAUPDATE_FAULT,
                                refPerson = -1,
                                AccessKey = "-1",
                                BookingTime = DateTime.Now,
                                refAcAccess = aca.Id
                            };

                            ctx.tblAC_BOOKING.Add(dateUpdateBooking);
                            // Each fault booking is saved right away with the synchronous save.
                            ctx.SaveChangesWithoutNotify();
                        }
                    }
#pragma warning restore CS0612 // Typ oder Element ist veraltet
                }

            }
            catch (Exception ex)
            {
                Log.Fatal(ex, "Error creating Commands: ");
            }
        }
    }
}
