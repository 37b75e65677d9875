/*
 * Backs up the license and license-token tables to a JSON file under the working path and restores
 * them from that file. The public Export copies each row's stored fields into new objects and
 * writes them through the private Export. The public Import reads the file through the private
 * Import and replaces both tables, but only when the file holds a token that expires later than
 * any token in the database.
 */
using NLog;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.EntityFramework;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using TcCore.Licence.ExportModels;

namespace TcCore.Licence.Export
{
    public class LicenseExportUtils
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Reference loops are ignored during serialization. When the file does not exist yet, the
        /// folder is created from the path text before the last backslash; an existing file is
        /// overwritten.
        /// </summary>
        private static void Export(string path, List<tblLICENSE> lics, List<tblLICENSETOKEN> token)
        {
            LicenseExport exportinfo = new LicenseExport() { Licence = lics, Token = token };

            var json = Newtonsoft.Json.JsonConvert.SerializeObject(exportinfo, Newtonsoft.Json.Formatting.Indented, new Newtonsoft.Json.JsonSerializerSettings
            {
                ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore
            });

            if (!File.Exists(path))
            {
                Directory.CreateDirectory(path.Remove(path.LastIndexOf("\\")));
            }
            File.WriteAllText(path, json);
        }

        /// <summary>
        /// A missing file yields two empty lists rather than an error, which the public Import
        /// treats as nothing to restore.
        /// </summary>
        private static void Import(string path, out List<tblLICENSE> lics, out List<tblLICENSETOKEN> token)
        {
            if (File.Exists(path))
            {
                var json = File.ReadAllText(path);



                var exportinfo = Newtonsoft.Json.JsonConvert.DeserializeObject<LicenseExport>(json);
                lics = exportinfo.Licence;
                token = exportinfo.Token;
            }
            else
            {
                lics = new List<tblLICENSE>();
                token = new List<tblLICENSETOKEN>();
            }


        }

        public static void Export(TIMECARDEntities ctx)
        {
            var applicationProperties = new ApplicationProperties();

            // With no license rows nothing is written, so an earlier export file is kept
            // unchanged.
            if (ctx.tblLICENSE.Count() > 0)
            {
                List<tblLICENSE> lics = new List<tblLICENSE>();
                List<tblLICENSETOKEN> token = new List<tblLICENSETOKEN>();
                foreach (tblLICENSE l in ctx.tblLICENSE)
                {
                    // Only the listed columns are copied into new, untracked objects, so no
                    // navigation properties go into the file.
                    lics.Add(new tblLICENSE()
                    {
                        Id = l.Id,
                        ActivationDate = l.ActivationDate,
                        Count = l.Count,
                        Key = l.Key,
                        LicenceSignature = l.LicenceSignature,
                        LicenseExpirationDate = l.LicenseExpirationDate,
                        NameType = l.NameType
                    });
                }

                foreach (tblLICENSETOKEN l in ctx.tblLICENSETOKEN)
                {
                    token.Add(new tblLICENSETOKEN()
                    {
                        Id = l.Id,
                        refLicense = l.refLicense,
                        Token = l.Token,
                        TokenExpiration = l.TokenExpiration,
                        TokenSignature = l.TokenSignature
                    });
                }

                Export(System.IO.Path.Combine(applicationProperties.Get(Settings.WorkingPath), "LicenseSaves", "Lics.export"), lics, token);
            }

        }

        public static void Import(TIMECARDEntities ctx)
        {
            List<tblLICENSE> lics = new List<tblLICENSE>();
            List<tblLICENSETOKEN> tokens = new List<tblLICENSETOKEN>();

            DbContextTransaction transaction = null;
            try
            {
                var applicationProperties = new ApplicationProperties();
                DateTime lawtoken = DateTime.MinValue;
                try
                {
                    // The latest token expiry in the database is the baseline. If the query fails,
                    // the baseline stays at DateTime.MinValue, so any file with tokens wins.
                    lawtoken = ctx.tblLICENSETOKEN.OrderByDescending(x => x.TokenExpiration).Select(x => x.TokenExpiration).FirstOrDefault();
                }
                catch (Exception ex)
                {
                    log.Debug(ex);
                }
                Import(System.IO.Path.Combine(applicationProperties.Get(Settings.WorkingPath), "LicenseSaves", "Lics.export"), out lics, out tokens);
                // Both lists must be non-empty; otherwise the database is left as it is.
                if(lics.Count() == 0 || tokens.Count() == 0)
                {
                    return;
                }
                var lstoken = tokens.OrderByDescending(x => x.TokenExpiration).Select(x => x.TokenExpiration).FirstOrDefault();

                // Only a file whose latest token expiry is strictly later replaces the tables;
                // equal expiries change nothing.
                if (lstoken > lawtoken)
                {
                    // Tokens are removed before licenses, and the new rows are added inside one
                    // transaction, so a failure rolls back to the old contents.
                    transaction = ctx.Database.BeginTransaction();
                    ctx.tblLICENSETOKEN.RemoveRange(ctx.tblLICENSETOKEN);
                    ctx.tblLICENSE.RemoveRange(ctx.tblLICENSE);
                    ctx.SaveChanges();
                    ctx.tblLICENSE.AddRange(lics);
                    ctx.tblLICENSETOKEN.AddRange(tokens);
                    ctx.SaveChanges();
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                // The transaction is rolled back only if it was started, and the exception is then
                // rethrown to the caller.
                if (transaction != null)
                {
                    transaction.Rollback();
                }
                throw ex;
            }
            finally
            {
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }

        }
    }
}
