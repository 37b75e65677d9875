/*
 * Offers shared read helpers on the timecard context: localized texts by locale, the highest
 * project and work-operation numbers, and values from database functions such as the subsystem
 * name, the server instance name and the last created schedule.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using Microsoft.SqlServer.Management.Smo;
using NLog;
using Brabenia.TimeCard.EntityFramework;
using Newtonsoft.Json;

namespace Brabenia.TimeCard.DbMgr
{
    public class CtxTcPublic : ContextTIMECARD
    {
        public CtxTcPublic(string connection, bool WithUserNameFromConnectionString = true)
            : base(connection, true)
        {
        }

        public IDictionary<string, tblLANGUAGE> GetAll(string locale = "DE")
        {
            // The locale is upper-cased before comparing. ToDictionary throws if two rows of one
            // locale share a Key.
            return this.tblLANGUAGE.Where(p => p.Locale == locale.ToUpper()).ToDictionary(p => p.Key);
        }

        public string GetString(string key, string locale = "DE")
        {
            // If no row matches, the text "Language key <key> not found!" is returned instead of
            // null.
            return this.tblLANGUAGE
                .Where(p => p.Locale == locale.ToUpper() && p.Key == key)
                .Select(p => p.FormatMsg)
                .DefaultIfEmpty(String.Format("Language key <{0}> not found!", key))
                .FirstOrDefault();
        }

        public int? GetMaxWorkOperationNumber(DbSet<tblWORK_OPERATIONS> table = null)
        {
            // Without a table, the maximum is read from the database. With a table, only its Local
            // entities are used, which are the tracked ones, including added rows not yet saved.
            // An empty set gives 0.
            if (table == null)
            {
                return this.tblWORK_OPERATIONS.Select(p => p.Number).DefaultIfEmpty(0).Max();
            }
            return table.Local.Select(p => p.Number).DefaultIfEmpty(0).Max();
        }

        public int? GetMaxProjectNumber(DbSet<tblPROJECT> table = null)
        {
            if (table == null)
            {
                return this.tblPROJECT.Select(p => p.Number).DefaultIfEmpty(0).Max();
            }
            return table.Local.Select(p => p.Number).DefaultIfEmpty(0).Max();
        }

        public string GetEnumNameSubSystem(SubSystem no)
        {
            // Returns an empty string when eSubSystem has no rows, because the function is
            // evaluated per row of that table.
            var item = this.eSubSystem.Select(x => new { EnumName = FunctionHelper.fctGetEnumNameSubSystem((int)no) }).FirstOrDefault();
            if (item != null)
                return item.EnumName;
            return "";
        }

        public string fctGetServerInstanceName()
        {
            // The store function is run through the ObjectContext with NoTracking, returning its
            // first value or null.
            return ((System.Data.Entity.Infrastructure.IObjectContextAdapter)this).ObjectContext.CreateQuery<string>("TIMECARDModel.Store.fctGetServerInstanceName()").Execute(System.Data.Entity.Core.Objects.MergeOption.NoTracking).FirstOrDefault();
        }

        public int GetLastCreatedScheduleId(tblTREC_PROFILE trec_profile, DateTime date, ScheduleTask no)
        {
            var taskNo = (int)no;
            // Returns the Id of the schedule that the function selects for this profile, date and
            // task, or 0 when none matches.
            var item = tblSCHEDULE.Where(x => FunctionHelper.fctGetLastCreatedScheduleId(trec_profile.Id, date, taskNo) == x.Id).FirstOrDefault();
            Console.WriteLine($"TaskNo: {item?.eScheduleTask} - ID: {item?.Id}");
            if (item != null)
                return item.Id;
            return 0;
        }
    }
}
