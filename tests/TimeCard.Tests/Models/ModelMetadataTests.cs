using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Mapping;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Reflection;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.EntityFramework.Tc6;
using eAU_Entity.EntityFramework;
using TcCore.DbConnectionString;
using Xunit;

namespace Brabenia.TimeCard.Tests.Models
{
    /// <summary>
    /// The three database-first contexts open on their model metadata (the .csdl/.ssdl/.msl resources
    /// built from the .edmx files), and that metadata fits the classes: every DbSet, every property and
    /// navigation property, and the function imports that the wrappers call. No database is needed:
    /// the SQL is only generated, never sent.
    /// </summary>
    public class ModelMetadataTests
    {
        static string Timecard() => ConnectionStringFactory.CreateConnection("BrabeniaAgent", "unused", "127.0.0.1", null, "TIMECARD");

        /// <summary>The SQL of a query, whether it comes from a DbSet or from a function import (an ObjectQuery).</summary>
        static string Sql(IQueryable q) => q is ObjectQuery oq ? oq.ToTraceString() : q.ToString();

        /// <summary>Loads the metadata, compiles the mapping views and generates the SQL of every set.</summary>
        static ObjectContext CheckContext(DbContext ctx)
        {
            ObjectContext oc = ((IObjectContextAdapter)ctx).ObjectContext;
            var mapping = (StorageMappingItemCollection)oc.MetadataWorkspace.GetItemCollection(DataSpace.CSSpace);
            var errors = new List<EdmSchemaError>();
            mapping.GenerateViews(errors);
            Assert.True(errors.Count == 0, string.Join("\n", errors.Select(e => e.Message)));

            var sets = ctx.GetType().GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)).ToList();
            Assert.NotEmpty(sets);
            foreach (PropertyInfo set in sets)
            {
                Type clr = set.PropertyType.GetGenericArguments()[0];
                string sql = ctx.Set(clr).ToString();
                Assert.Contains("FROM", sql);

                // Every settable property of the class, scalar or navigation, is a member of its entity type.
                var entity = oc.MetadataWorkspace.GetItem<EntityType>(clr.FullName, DataSpace.OSpace);
                foreach (PropertyInfo p in clr.GetProperties().Where(x => x.GetSetMethod() != null))
                {
                    Assert.True(entity.Members.Contains(p.Name), clr.Name + "." + p.Name + " is not in the model");
                }
            }
            return oc;
        }

        /// <summary>Each function import of the model has its wrapper on the context, with the same parameters.</summary>
        static void CheckFunctionImports(ObjectContext oc, Type context)
        {
            var container = oc.MetadataWorkspace.GetEntityContainer(oc.DefaultContainerName, DataSpace.CSpace);
            foreach (EdmFunction f in container.FunctionImports)
            {
                MethodInfo m = context.GetMethods().FirstOrDefault(x => x.Name == f.Name);
                Assert.True(m != null, "no wrapper for " + f.Name);
                Assert.Equal(f.Parameters.Select(p => p.Name.ToLowerInvariant()), m.GetParameters().Select(p => p.Name.TrimStart('@').ToLowerInvariant()));
            }
        }

        [Fact]
        public void TimecardContextOpensOnItsMetadataAndFitsTheClasses()
        {
            using (var ctx = new TIMECARDEntities(Timecard()))
            {
                ObjectContext oc = CheckContext(ctx);
                CheckFunctionImports(oc, typeof(TIMECARDEntities));

                // The table functions and the store functions that the jobs query translate to SQL.
                string tvf = Sql(ctx.fctGetAccessDataForTerminals(1, DateTime.Today, DateTime.Today));
                Assert.Contains("[dbo].[fctGetAccessDataForTerminals]", tvf);
                string allowed = Sql(ctx.fctGetAllowedProjects(1, 7, DateTime.Today).Select(x => x.Id));
                Assert.Contains("[dbo].[fctGetAllowedProjects]", allowed);
                string scalar = Sql(ctx.eSubSystem.Select(x => FunctionHelper.fctGetEnumNameSubSystem(2)));
                Assert.Contains("[dbo].[fctGetEnumNameSubSystem]", scalar);
                string schedule = Sql(ctx.tblSCHEDULE.Where(x => FunctionHelper.fctGetLastCreatedScheduleId(1, DateTime.Today, 2) == x.Id));
                Assert.Contains("[dbo].[fctGetLastCreatedScheduleId]", schedule);
            }
        }

        [Fact]
        public void TimecardNavigationsFollowTheirForeignKeys()
        {
            using (var ctx = new TIMECARDEntities(Timecard()))
            {
                // Numbered twins: the deputy's person and the deputy person are two keys of tblDEPUTY.
                string twins = ctx.tblDEPUTY.Select(d => new { a = d.tblPERSON.Surname, b = d.tblPERSON1.Surname }).ToString();
                Assert.Contains("[refPerson]", twins);
                Assert.Contains("[refPersonDeputy]", twins);
                // A many-to-many navigation goes through its link table.
                string link = ctx.tblDEVICE.SelectMany(d => d.tblPROJECT).ToString();
                Assert.Contains("[dbo].[lltblDEVICE_PROJECT]", link);
                // An optional key (int?) makes an optional relationship: a left join.
                string optional = ctx.tblAPPLICATIONMESSAGE.Select(m => m.tblPERSON.Surname).ToString();
                Assert.Contains("LEFT OUTER JOIN", optional);
            }
        }

        [Fact]
        public void EauContextOpensOnItsMetadataAndFitsTheClasses()
        {
            string cs = ConnectionStringFactory.CreateEAUConnection("127.0.0.1", "unused", true, null, "BrabeniaAgent", "eAU_TIMECARD");
            using (var ctx = new eAU_TIMECARDEntities(cs))
            {
                CheckContext(ctx);
                // The storno self-reference and the requests' error log (many-to-many).
                string storno = ctx.ltblSICKLEAVE_REQUEST.Where(r => r.ltblSICKLEAVE_REQUEST2.Id > 0).Select(r => r.tblERRORLOGs.Count).ToString();
                Assert.Contains("[refStorno]", storno);
            }
        }

        [Fact]
        public void TimecollContextOpensOnItsMetadataAndFitsTheClasses()
        {
            string cs = ConnectionStringFactory.CreateTimecollConnection("sa", "unused", "127.0.0.1", null, "TIMECOLL");
            using (var ctx = new TIMECOLLEntities(cs))
            {
                CheckContext(ctx);
            }
        }
    }
}
