/*
 * Scheduled task that first runs a stored procedure against the ZUKO table, then turns every
 * POSTED device command back into CREATED. After that it queues one new command with code 0 for
 * each device that has no command 0 row of any status. Each of the two groups of entity changes is
 * saved with its own SaveChanges call on a short-lived context.
 */
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TcCore.TaskScheduler;
using Brabenia.TimeCard.Core;
using NLog;
using eAusweis;
using System.Data.Entity;

namespace Brabenia.TimeCard.Agent.TcTask
{
    class ZuKoUpdateTask : TimeCardScheduledTask
    {

        public ZuKoUpdateTask() : base()
        {
            this.name = "UpdateZuko";
        }

        private static ILogger Log = LogManager.GetCurrentClassLogger();

        public override void ExecuteTask()
        {
            Agent.App.log.Debug("Updating Zuko Started...");
            CreateDeviceCommands();
        }

       private void CreateDeviceCommands()
        {
            using (ContextTIMECARD ctx = App.CreateCtx())
            {
                // This runs through App.Settings.Ctx, a different context from ctx, and it
                // finishes before any of ctx's changes.
                int rowAffected = App.Settings.Ctx.Database.ExecuteSqlCommand("EXEC [dbo].[p_update_tblZUKO_based_on_zbba] @refD={0}", 150);

                foreach (var cmd in ctx.tblDEVICE_COMMAND.Where(c => c.Status == (int)CommandStatus.POSTED))
                {
                    cmd.Status = (int)CommandStatus.CREATED;
                }
                // The status resets are saved before the list of existing commands below is read.
                ctx.SaveChanges();
                var ids = ctx.tblDEVICE.Select(d1 => d1.Id).ToList();
                DateTime dtnow = DateTime.Now;
                int commandUpdateZukoDataZbba = 0;
                IEnumerable<int> id = ids;
                foreach (var c in ctx.tblDEVICE_COMMAND.Select(c => new { c.refDevice, c.Command }).ToList())
                {
                    // The filter is lazy: each pass wraps another Except, and the whole chain is
                    // evaluated only at the next foreach. Except also removes duplicate ids. For
                    // example, with devices 1, 2 and 3 and commands (2, code 0) and (3, code 5),
                    // new commands go to devices 1 and 3.
                    id = id.Except(id.Where(d2 => d2 == c.refDevice && c.Command == commandUpdateZukoDataZbba));
                }
                foreach (int cmd in id)
                {
                    tblDEVICE_COMMAND tblDEVICE_COMMAND = new tblDEVICE_COMMAND
                    {
                        refDevice = cmd,
                        Status = 0,
                        Command = commandUpdateZukoDataZbba,
                        Datetime = dtnow,
                        Flag = 0,
                    };
                    ctx.tblDEVICE_COMMAND.Add(tblDEVICE_COMMAND);
                }
                ctx.SaveChanges();
            }
        }
    }
}
