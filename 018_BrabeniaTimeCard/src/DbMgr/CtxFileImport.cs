/*
 * Imports a data file into the timecard database inside a transaction that the caller has already
 * opened on the context. Import takes the file name and an update flag from its arguments. When no
 * module is given, it reads the first non-empty line of the file to pick one. For project files it
 * hands the file to ImportProject, which raises OnValidateProject once per row. That handler
 * inserts or updates the project, saves at once, and reports each outcome through the inherited
 * AddText, AddWarning and AddError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Data.Entity.Core.Objects;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.Import;
using Brabenia.TimeCard.Import.UpdateHandler;
using System.IO;
using NLog;
using System.Data.OleDb;

namespace Brabenia.TimeCard.DbMgr
{
    class CtxFileImport : CtxImport
    {
        /// <summary>
        /// Die absolute oder relative Pfadangabe der zu importierender Datei.
        /// </summary>
        public string FileName { private set; get; }
        /// <summary>
        /// Set by Import from args[1]. When true, a project whose Number already exists is updated
        /// rather than added again.
        /// </summary>
        private bool update_entries { get; set; }

        internal CtxFileImport(ContextTIMECARD ctx)
            : base(ctx)
        {
            // A transaction must already be open on the context, so a caller can still roll back
            // all per-row saves made during the import.
            if (Ctx.Database.CurrentTransaction == null)
                throw new InvalidOperationException("Transaktion wurde nicht gestartet.");
        }

        public override void Import(ImportModul modul, params object[] args)
        {
            // Expected arguments are args[0], the file name as a string, and args[1], the update
            // flag as a bool. Any other shape throws before any state is set.
            if (args == null || args.Length < 2 || !(args[0] is String) || !(args[1] is bool))
                throw new ArgumentException("Nötige Parameter fürs Import aus der Datei nicht übergeben.");

            this.update_entries = (bool)args[1];
            this.iModul = modul;
            this.FileName = (string)args[0];
            AddText(String.Format("Daten aus der Datei {0} werden importiert...", Path.GetFileName(FileName)), InfoState.Unset);

            // ImportModul.None means the caller did not choose a module, so the file itself must
            // name one.
            if (iModul == ImportModul.None)
            {
                AddText("Importmodul wird gesucht...", InfoState.Unset);
                iModul = ReadIdentifier();
                if (iModul != ImportModul.None)
                    AddText(String.Format("Importmodul {0} erkannt...", iModul.ToString()), InfoState.Okay);
                else
                {
                    AddError("Kein Importmodul erkannt.", new ArgumentException("Es wurde kein Importmodul ausgewählt. Automatische Erkennung liefert keine Ergebnisse.",
                        new Exception("Erste Zeile enthält unbekannte Erkennung.")));
                    return;
                }
            }

            // HasFlag is used, so a combined module value that includes Project also runs the
            // project import.
            if (iModul.HasFlag(ImportModul.Project))
            {
                ImportProject mgr = new ImportProject(FileName);
                mgr.OnValidateRow += this.OnValidateProject;
                mgr.LoadFromFile();
            }

            AddText("Daten importiert.", InfoState.Okay);
        }

        /// <summary>
        /// Returns the module named by the first non-empty line, compared after trimming and
        /// case-sensitively. An empty file, or an unmatched word, gives None. A line of only spaces
        /// counts as the first line, so it also gives None.
        /// </summary>
        private ImportModul ReadIdentifier()
        {
            using (var sr = new StreamReader(FileName, System.Text.Encoding.UTF8))
            {
                string str = null;
                while ((str = sr.ReadLine()) != null)
                {
                    if (!String.IsNullOrEmpty(str))
                        break;
                }

                if (str == null)
                    return ImportModul.None;

                if (str.Trim().Equals("Employee"))
                    return ImportModul.Employee;
                if (str.Trim().Equals("Booking"))
                    return ImportModul.Booking;
                if (str.Trim().Equals("Project"))
                    return ImportModul.Project;
                if (str.Trim().Equals("Terminal"))
                    return ImportModul.Terminal;
            }

            return ImportModul.None;
        }

        /// <summary>
        /// Handles one parsed row. Each row is saved on its own, so a failure affects only that
        /// project and the import continues with the next row.
        /// </summary>
        private void OnValidateProject(tblPROJECT p, ImportEventArgs e)
        {
            tblPROJECT item = null;

            try
            {
                if (update_entries)
                {
                    // Existing projects are matched by Number only. Of the matched project, only
                    // Name, Token and Active are overwritten.
                    var element = this.Ctx.tblPROJECT.Where(a => a.Number == p.Number).FirstOrDefault();
                    if (element != null)
                    {
                        element.Name = p.Name;
                        element.Token = p.Token;
                        element.Active = p.Active;
                        AddWarning(String.Format("Bei dem Projekt {0} wurden nur die Einstellungen [Bezeichnung], [Kürzel] und [Aktiv] aktualisiert.", p.Name), 
                            String.Format("Projekt mit dem Nummer {0} existiert bereits.", p.Number));
                    }
                    else
                        Ctx.tblPROJECT.Add(item = p);
                }
                else
                    Ctx.tblPROJECT.Add(item = p);

                Ctx.SaveChanges();
                AddText(String.Format("Projekt '{0}' übernommen", p.Name), InfoState.Okay);
            }
            catch (Exception ex)
            {
                // item is set only for a newly added project, so new rows are removed again after a
                // failed save; changes to an existing project are reloaded from the database.
                if (item != null)
                {
                    AddText("Änderungen des Projekts werden zurückgesetzt...", InfoState.Okay);
                    Ctx.tblPROJECT.Remove(item);
                    Ctx.SaveChanges();
                }
                else
                    foreach (var entry in Ctx.ChangeTracker.Entries<tblPROJECT>().Where(a => a.State == System.Data.Entity.EntityState.Modified).ToList())
                        entry.Reload();
                AddError(String.Format("Projekt '{0}' nicht übernommen.", p.Name), ex);
            }
        }
    }
}
