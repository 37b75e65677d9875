/*
 * Copies data from a timeCard 6 source database (db6Context) into the target context Ctx, one kind
 * of record at a time. Import checks its arguments and then runs the copy steps in a fixed order.
 * Each step returns at once unless its flag is set in the module mask. Each source row is written
 * and saved on its own; if that fails, the new target row is removed again and an error is logged,
 * so one bad row does not stop the step. A copied row's target key is written into the tracked
 * source entity's Id_Db_7, and later steps read it back through db6Context Find. So persons depend
 * on departments, and balances and bookings depend on persons copied in the same run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Linq;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.EntityFramework.Tc6;
using Brabenia.TimeCard.Import.UpdateHandler;

namespace Brabenia.TimeCard.DbMgr
{
    /// <summary>
    /// Elemente um Daten der TC6-Datenbank in die TC7 Datenbank zu kopieren.
    /// </summary>
    internal class CtxTimecollImport : CtxImport, IDisposable
    {
        /// <summary>
        /// Cache behind LastCalcMonth; it stays null until the first read. The local variable of
        /// the same name in CopyCarryOver hides it and does not fill it.
        /// </summary>
        private DateTime? lastCalculation;
        /// <summary>
        /// Group created by the first call of GetDefaultGroup and returned to every later caller of
        /// the same instance, so all persons without a department share one group.
        /// </summary>
        private tblGROUP defaultDepartment;

        /// <summary>
        /// Gives the latest MONATSDATUM over all monthly balances and queries the source only while
        /// the cache is null. Unlike CopyCarryOver it does not filter on ANWESENDZEIT &gt; 0, so
        /// the two "last month" values can differ.
        /// </summary>
        private DateTime? LastCalcMonth
        {
            get
            {
                if (lastCalculation == null)
                    return lastCalculation = db6Context.MONATSSALDO.Select(m => m.MONATSDATUM).Max();
                return lastCalculation;
            }
        }

        /// <summary>
        /// Die Originaldatenbank, aus der die Daten kopiert werden.
        /// </summary>
        public TIMECOLLEntities db6Context { get; private set; }

        /// <summary>
        /// Set from args[1] in Import. When true, department names, project tokens, project numbers
        /// and work operation numbers that already exist in the target are changed to a free value
        /// before the insert. When false, the source values are used unchanged.
        /// </summary>
        private bool update_entries { get; set; }

        /// <summary>
        /// Set from the optional args[2]. It lets the employee role put a person whose source
        /// department cannot be found into the group from GetDefaultGroup instead of leaving the
        /// person without a group.
        /// </summary>
        private bool use_default_group { get; set; }

        /// <summary>
        /// Builds the shared default department once, together with a time recording profile that
        /// points at it, and returns the cached group on every later call. The group is saved
        /// before the profile is built, because the profile's refGroup takes its numeric Id.
        /// </summary>
        private tblGROUP GetDefaultGroup()
        {
            if (defaultDepartment == null)
            {
                defaultDepartment = new tblGROUP() { Department = true, Name = "MyDepartment", Level = 0 };
                Ctx.tblGROUP.Add(defaultDepartment);
                // This save gives defaultDepartment its database Id, which the refGroup assignment
                // just below reads.
                Ctx.SaveChangesWithoutNotify();

                var trec = new tblTREC_PROFILE()
                {
                    refGroup = defaultDepartment.Id,
                };
                // The profile gets one READ supervisor for the new group, with GlobalValidation
                // set and queue number 0.
                trec.tblSUPERVISOR.Add(new tblSUPERVISOR()
                {
                    eType = (int)eSUPERVISOR_TYPE.READ,
                    tblGROUP = defaultDepartment,
                    GlobalValidation = true,
                    ValidationQueueNo = 0
                });
                trec.tblINC_MSG_PROFILE.Add(new tblINC_MSG_PROFILE()
                {
                    SendMsgMask = (byte)eINC_MSG_PROFILE_MASK.INC_MSG_39
                });

                // All three schedules start one month after LastCalcMonth. When there is no
                // calculated month, they start on the first day of the current month.
                DateTime validfrom = LastCalcMonth == null ? new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1) : LastCalcMonth.Value.AddMonths(1);
                // First throws when no working profile has the Token "40h". The exception leaves
                // GetDefaultGroup and reaches the per-person catch in CopyPersons.
                tblWORKING_PROFILE wp = Ctx.tblWORKING_PROFILE.Where(x => x.Token.Equals("40h")).First();
                var sch = new tblSCHEDULE()
                {
                    Created = validfrom,
                    ValidFrom = validfrom,
                    eScheduleTask = (int)eSCHEDULE_TASK.SCHEDULE_TASK_WORKING_PROFILE
                };
                // The first schedule assigns the "40h" working profile.
                sch.tblWORKING_PROFILE.Add(wp);
                trec.tblSCHEDULE.Add(sch);

                var sch1 = new tblSCHEDULE()
                {
                    Created = validfrom,
                    ValidFrom = validfrom,
                    eScheduleTask = (int)eSCHEDULE_TASK.SCHEDULE_TASK_WORKING_TIME_VALIDATION
                };
                // The second schedule is a working time validation task that carries a single
                // integer value of 1.
                sch1.ltblSCHEDULE_INT.Add(new ltblSCHEDULE_INT()
                {
                    Value = 1
                });
                trec.tblSCHEDULE.Add(sch1);

                var sch2 = new tblSCHEDULE()
                {
                    Created = validfrom,
                    ValidFrom = validfrom,
                    eScheduleTask = (int)eSCHEDULE_TASK.SCHEDULE_TASK_MULTIPLE,
                };
                trec.tblSCHEDULE.Add(sch2);

                // The third schedule holds one multiple-schedule entry, which links the
                // calculations added below.
                var mul = new tblSCHEDULE_MULTIPLE();
                sch2.tblSCHEDULE_MULTIPLE.Add(mul);

                // The calculations are looked up by exact Name, "Gleitzeit" and "Urlaub" here.
                // First throws if either one is missing in the target.
                var lMul = new ltblSCHEDULE_CALCULATION()
                {
                    tblCALCULATION = Ctx.tblCALCULATION.Where(x => x.Name.Equals("Gleitzeit")).First(),
                    Show = true
                };
                mul.ltblSCHEDULE_CALCULATION.Add(lMul);
                var lMul2 = new ltblSCHEDULE_CALCULATION()
                {
                    tblCALCULATION = Ctx.tblCALCULATION.Where(x => x.Name.Equals("Urlaub")).First(),
                    Show = true
                };
                mul.ltblSCHEDULE_CALCULATION.Add(lMul2);

                Ctx.tblTREC_PROFILE.Add(trec);
                // One save writes the profile with its supervisor, message profile, schedules and
                // calculation links together.
                Ctx.SaveChangesWithoutNotify();
            }
            return defaultDepartment;
        }

        /// <summary>
        /// The base class receives the target context. The source context is opened from the given
        /// connection string, which is passed on as is, null included.
        /// </summary>
        public CtxTimecollImport(ContextTIMECARD ctx, string timeCollConnectionString = null)
            : base(ctx)
        {
            db6Context = new TIMECOLLEntities(timeCollConnectionString);
        }

        /// <summary>
        /// The base is disposed first, then the source context. Setting db6Context to null makes a
        /// second Dispose call skip it.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (db6Context != null)
            {
                db6Context.Dispose();
                db6Context = null;
            }
        }

        /// <summary>
        /// Starte Migration des Moduls
        /// </summary>
        /// <param name="modul"></param>
        /// <param name="args">
        /// 0: deleteTableData - Bool the tells whether any data in the target database should be deleted.
        /// 1: update_entries - Bool at is to bei used to determie how to handle doublicates during the migration data. This setting does not affect persons migration.
        /// 2: use_default_group - Copy each person without a group into the default group.
        /// </param>
        public override void Import(ImportModul modul, params object[] args)
        {
            // Requires at least two arguments, and the first two must be bool. For example,
            // Import(m, false, true) passes, while Import(m, 1, true) or Import(m, true) throws
            // ArgumentException before anything is copied.
            if (args == null || args.Length < 2 || !(args[0] is bool) || !(args[1] is bool))
                throw new ArgumentException("Nötige Parameter fürs Import aus der timeCard 6 DB wurden nicht übergeben.");

            update_entries = (bool)args[1];
            // A missing or non-bool third argument counts as false, so the default group is used
            // only when true is passed explicitly.
            use_default_group = args.Length > 2 && args[2] is bool && (bool)args[2];
            // The module mask is kept in iModul. Each copy step tests its own flag there, so a
            // step that is not selected just returns.
            iModul = modul;
            if ((bool)args[0])
            {
                DeleteData(null);
            }

            AddText("Migrationstart...", InfoState.Info);
            // The order matters. Departments, work operations and projects come first because
            // persons and project bookings look up their Id_Db_7. Persons come before carry-over
            // balances and bookings, and absences come before bookings, which find them by name.
            CopyDepartments();
            CopyWorkOperations();
            CopyProjects();
            // The four role flags are read from the same mask. CopyPersons still returns at once
            // unless ImportPersons is set too.
            CopyPersons(iModul.HasFlag(ImportModul.ImportEmployees),
                        iModul.HasFlag(ImportModul.ImportUsers),
                        iModul.HasFlag(ImportModul.ImportAccAccess),
                        iModul.HasFlag(ImportModul.ImportPersonalfile));
            CopyDevices();
            CopyCarryOver();
            CopyAbsences();
            CopyBookings();
            CopyProjectBookings();
            AddText("Migrationende.", InfoState.Info);
        }

        private void DeleteData(ApplicationProperties Config)
        {
        }

        /// <summary>
        /// Copies each source department into a target group. Department is true for rows whose
        /// KEY_ABTEILUNG is zero or negative, and BEMERKUNG becomes the description.
        /// </summary>
        private void CopyDepartments()
        {
            if (!iModul.HasFlag(ImportModul.ImportDepartments))
                return;
            AddText($"Abteilungen werden migriert...", InfoState.Info);

            tblGROUP copy = null;
            // The loop runs over the source query directly. Each entity it yields is tracked by
            // db6Context, which keeps the Id_Db_7 written below available to later Find calls.
            foreach (var parent in db6Context.ABTEILUNG)
            {
                try
                {
                    copy = null;
                    if (update_entries)
                    {
                        int suffix = 1;
                        // This loops until no target group carries the candidate name. The
                        // candidate becomes the name followed by "_(1)", then "_(2)", and so on.
                        // The warning is raised only when a new name was assigned.
                        while (Ctx.tblGROUP.Any(d => d.Name.Equals(parent.NewName ?? parent.NAME)))
                        {
                            parent.NewName = $"{parent.NAME}_({suffix++})";
                        }
                        if (!string.IsNullOrEmpty(parent.NewName))
                        {
                            AddWarning($"Bezeichnung wurde geändert von '{parent.NAME}' auf '{parent.NewName}'.", $"Gruppe mit der Bezeichnung '{parent.NAME}' existiert bereits.\nBenutzerauswahl fürs Ändern aktiv.");
                        }
                    }
                    // NewName is used only when the renaming loop above set it; otherwise the
                    // original NAME is stored.
                    copy = Ctx.tblGROUP.Add(new tblGROUP()
                    {
                        Name = parent.NewName ?? parent.NAME,
                        Department = parent.KEY_ABTEILUNG <= 0,
                        Description = parent.BEMERKUNG
                    });
                    // Saving per row gives copy its Id at once and limits a failure to this
                    // department.
                    Ctx.SaveChangesWithoutNotify();
                    AddText($"Abteilung '{copy.Name}' übernommen.", InfoState.Info);
                    // The new group Id is written into the tracked source department. CopyPersons
                    // reads it back via ABTEILUNG.Find to link employees to their group.
                    parent.Id_Db_7 = copy.Id;
                }
                catch (Exception ex)
                {
                    // Removing an entity that is still Added detaches it in Entity Framework. This
                    // keeps the failed group from being sent again by the next row's save. If the
                    // save had already succeeded, the removal deletes the row instead.
                    if (copy != null)
                    {
                        AddText($"Änderungen der Gruppe werden zurückgesetzt...", InfoState.Info);
                        Ctx.tblGROUP.Remove(copy);
                        Ctx.SaveChangesWithoutNotify();
                    }
                    AddError($"Abteilung '{parent.NAME}' nicht übernommen.", ex);
                }
            }
        }

        /// <summary>
        /// Copies work operations that have a non-empty NAME. ToList loads them all before the loop
        /// starts.
        /// </summary>
        private void CopyWorkOperations()
        {
            if (!iModul.HasFlag(ImportModul.ImportWorkOperations))
                return;
            AddText($"Tätigkeiten werden migriert...", InfoState.Info);

            tblWORK_OPERATIONS copy = null;
            foreach (var parent in db6Context.TAETIGKEIT.Where(t => !string.IsNullOrEmpty(t.NAME)).ToList())
            {
                try
                {
                    copy = null;
                    // Renumbering applies only to positive numbers. For example, if numbers 5 and
                    // 6 are taken, NUMMER 5 becomes NewNumber 7 and a warning is logged. Rows with
                    // a number of zero or below never get a Number.
                    if (update_entries && parent.NUMMER > 0)
                    {
                        while (Ctx.tblWORK_OPERATIONS.Any(wo => wo.Number == (parent.NewNumber ?? parent.NUMMER)))
                        {
                            parent.NewNumber = (parent.NewNumber ?? parent.NUMMER) + 1;
                        }
                        if (parent.NewNumber != null)
                        {
                            AddWarning($"Tätigkeitsnummer wurde geändert von '{parent.NUMMER}' auf '{parent.NewNumber}'.", $"Tätigkeit mit dem Nummer '{parent.NAME}' existiert bereits.\nBenutzerauswahl fürs Ändern aktiv.");
                        }
                    }
                    copy = Ctx.tblWORK_OPERATIONS.Add(new tblWORK_OPERATIONS()
                    {
                        Name = parent.NAME,
                        Active = parent.AKTIV
                    });
                    // For non-positive source numbers, Number is left at its default in the
                    // target.
                    if (parent.NUMMER > 0)
                    {
                        copy.Number = parent.NewNumber ?? parent.NUMMER;
                    }
                    Ctx.SaveChangesWithoutNotify();
                    AddText($"Tätigkeit '{copy.Name}' übernommen", InfoState.Info);
                    // The mapping is kept in the tracked source row for CopyProjectBookings, which
                    // finds the operation through TAETIGKEIT.Find and this Id.
                    parent.Id_Db_7 = copy.Id;
                }
                catch (Exception ex)
                {
                    if (copy != null)
                    {
                        AddText("Änderungen der Tätigkeit werden zurückgesetzt...", InfoState.Info);
                        Ctx.tblWORK_OPERATIONS.Remove(copy);
                        Ctx.SaveChangesWithoutNotify();
                    }
                    AddError($"Tätigkeit '{parent.NAME}' nicht übernommen.", ex);
                }
            }
        }

        /// <summary>
        /// Copies projects, with separate collision handling for the number and the short token.
        /// Both are only done when update_entries is set.
        /// </summary>
        private void CopyProjects()
        {
            if (!iModul.HasFlag(ImportModul.ImportProjects))
                return;
            AddText($"Projekte werden migriert...", InfoState.Info);

            tblPROJECT copy = null;
            foreach (var parent in db6Context.PROJEKT)
            {
                try
                {
                    copy = null;
                    if (update_entries)
                    {
                        if (parent.PROJEKTNUMMER > 0)
                        {
                            // This works like the work operation numbers: the next number up is
                            // tried until none of the existing projects has it. For example, 100
                            // taken gives 101.
                            while (Ctx.tblPROJECT.Any(po => po.Number == (parent.NewNumber ?? parent.PROJEKTNUMMER)))
                            {
                                parent.NewNumber = (parent.NewNumber ?? parent.PROJEKTNUMMER) + 1;
                            }
                            if (parent.NewNumber != null)
                            {
                                AddWarning($"Projektnummer wurde geändert von '{parent.PROJEKTNUMMER}' auf '{parent.NewNumber}'.", $"Projektnummer mit dem Nummer '{parent.PROJEKTNUMMER}' existiert bereits.\nBenutzerauswahl fürs Ändern aktiv.");
                            }
                        }
                        if (!string.IsNullOrEmpty(parent.PROJEKTNAMEKURZ))
                        {
                            int suffix = 1;
                            // Only a non-empty token is checked. An existing token "ABC" becomes
                            // "ABC_(1)", then "ABC_(2)" if that is also taken.
                            while (Ctx.tblPROJECT.Any(po => po.Token.Equals(parent.NewToken ?? parent.PROJEKTNAMEKURZ)))
                            {
                                parent.NewToken = $"{parent.PROJEKTNAMEKURZ}_({suffix++})";
                            }
                            if (!string.IsNullOrEmpty(parent.NewToken))
                            {
                                AddWarning($"Projektkürzel wurde geändert von '{parent.PROJEKTNAMEKURZ}' auf '{parent.NewToken}'.", $"Projekt mit dem Kürzel '{parent.PROJEKTNAMEKURZ}' existiert bereits.\nBenutzerauswahl fürs Ändern aktiv.");
                            }
                        }
                    }
                    copy = Ctx.tblPROJECT.Add(new tblPROJECT()
                    {
                        Name = parent.PROJEKTNAME
                    });
                    // An empty source token is stored as null rather than as an empty string.
                    copy.Token = parent.NewToken ?? (string.IsNullOrEmpty(parent.PROJEKTNAMEKURZ) ? null : parent.PROJEKTNAMEKURZ);

                    // Every copied project is marked as working-time dependent, and ERSTELLDATUM
                    // is kept as the creation date.
                    copy.WorkingTimeDependent = true;
                    copy.Create = parent.ERSTELLDATUM;
                    copy.Active = parent.AKTIV;
                    if (parent.PROJEKTNUMMER > 0)
                    {
                        copy.Number = parent.NewNumber ?? parent.PROJEKTNUMMER;
                    }

                    Ctx.SaveChangesWithoutNotify();
                    AddText($"Projekt '{copy.Name}' übernommen", InfoState.Info);
                    // CopyProjectBookings resolves a booking's project through this Id. If a
                    // project is not copied, its bookings fail with "not found".
                    parent.Id_Db_7 = copy.Id;
                }
                catch (Exception ex)
                {
                    if (copy != null)
                    {
                        AddText("Änderungen des Projekts werden zurückgesetzt...", InfoState.Info);
                        Ctx.tblPROJECT.Remove(copy);
                        Ctx.SaveChangesWithoutNotify();
                    }
                    AddError($"Projekt '{parent.PROJEKTNAME}' nicht übernommen.", ex);
                }
            }
        }

        /// <summary>
        /// Copies each source person, then adds the selected roles from the matching employee, user
        /// and access rows. The person is saved before any role, and each role has its own try. A
        /// failing role is logged without undoing the person, while a failure outside those blocks
        /// skips the remaining roles of that person.
        /// </summary>
        private void CopyPersons(bool withEmployeeRole, bool withUserRole, bool withAccRole, bool withPersMgntRole)
        {
            if (!iModul.HasFlag(ImportModul.ImportPersons))
                return;
            AddText($"Personen werden migriert...", InfoState.Info);

            tblPERSON copy = null;
            tblEMPLOYEE cEmployee = null;
            tblUSER cUser = null;
            tblAC_PERSON cAcc = null;
            tblACCESS_KEY cAccess = null;
            // ToList loads all persons first, so the per-person lookups on db6Context below run
            // after the source reader for this query is closed.
            foreach (var p in db6Context.PERSON.ToList())
            {
                try
                {
                    copy = null;
                    cEmployee = null;
                    cUser = null;
                    cAcc = null;
                    cAccess = null;
                    // Only the first matching row from each role table is used, and each may be
                    // null when the person has no such role.
                    var rEmployee = db6Context.MITARBEITER.Where(m => m.KEY_PERSON == p.PK_PERSON).FirstOrDefault();
                    var rUser = db6Context.BENUTZER.Where(m => m.KEY_PERSON == p.PK_PERSON).FirstOrDefault();
                    var rAcc = db6Context.ZUTRITTSPERSON.Where(m => m.KEY_PERSON == p.PK_PERSON).FirstOrDefault();
                    var rPersMgnt = db6Context.PERSON_EX.Where(m => m.KEY_PERSON == p.PK_PERSON).FirstOrDefault();

                    copy = Ctx.tblPERSON.Add(new tblPERSON()
                    {
                        Firstname = p.VORNAME,
                        Surname = p.ZUNAME,
                        Title = p.TITEL,
                        Birthname = p.GEBURTSNAME,
                        NameAffix = p.NAMENZUSATZ,
                        NamePrefix = p.VORSATZWORT,
                        Description = !string.IsNullOrEmpty(p.BEMERKUNG) ? p.BEMERKUNG : null
                    });
                    // A personnel number of zero or below is not copied. A positive value is
                    // widened to long.
                    if (rEmployee != null && rEmployee.PERSONALNUMMER > 0)
                    {
                        copy.PersonalNo = (long)rEmployee.PERSONALNUMMER;
                    }
                    // The birthday is copied only when the source flag marks it as set, and the
                    // time of day is dropped.
                    if (p.GEBURTSTAGGESETZT)
                    {
                        copy.Birthday = p.GEBURTSTAG.Date;
                    }
                    if (p.GESCHLECHT != null)
                    {
                        // A value of 0 maps to F, and any other non-null value maps to M. Null
                        // leaves Sex unset.
                        copy.Sex = p.GESCHLECHT == 0 ? (int)eSEX.F : (int)eSEX.M;
                    }
                    if (!string.IsNullOrEmpty(p.BILD))
                    {
                        // A non-empty BILD string is converted with HexStringToByteArray and
                        // stored as the image.
                        copy.Image = HexStringToByteArray(p.BILD);
                    }

                    // Zugangsausweis
                    if (p.AUSWEISNUMMER > 0)
                    {
                        // A positive badge number is stored as a CODE access key. Its text is the
                        // decimal number, and it is valid from the moment of import.
                        copy.tblACCESS_KEY.Add(cAccess = new tblACCESS_KEY()
                        {
                            eType = (int)eACCESS_KEY_TYPE.CODE,
                            AccessKey = p.AUSWEISNUMMER.ToString(),
                            ValidFrom = DateTime.Now,
                            Name = "Zugangsschlüssel"
                        });
                    }

                    // The person is saved here so copy.Id exists for the group link, the stored
                    // procedure and the role rows.
                    Ctx.SaveChangesWithoutNotify();
                    AddText($"Person '{copy.Firstname} {copy.Surname}' übernommen", InfoState.Info);
                    // The new Id is written into the tracked source person. CopyCarryOver,
                    // CopyBookings and CopyProjectBookings reach it through PERSON.Find.
                    p.Id_Db_7 = copy.Id;

                    // Mitarbeiter
                    if (withEmployeeRole && rEmployee != null && rEmployee.AKTIV)
                    {
                        // The employee role is added only for an active source employee. An
                        // inactive or missing employee gives the person no employee role and no
                        // group link.
                        AddText("Mitarbeiterrolle wird migriert...", InfoState.Info);

                        // The recording begin starts as the source recording start date. The query
                        // below replaces it with one month after the latest monthly balance, so
                        // the fallback is kept only when that query throws, for example when there
                        // are no balances.
                        DateTime recBeg = rEmployee.ERFASSUNGSBEGIN.Date;
                        try
                        {
                            recBeg = db6Context.MONATSSALDO.Select(m => m.MONATSDATUM).Max().AddMonths(1);
                        }
                        catch
                        {
                            // ignore
                        }
                        // A department is found only when KEY_ABTEILUNG matches a source row. Its
                        // Id_Db_7 is the group Id that CopyDepartments wrote earlier in this run.
                        var abt = db6Context.ABTEILUNG.Find(rEmployee.KEY_ABTEILUNG);
                        if (abt != null)
                        {
                            Ctx.ltblPERSON_GROUPS.Add(new ltblPERSON_GROUPS()
                            {
                                IsDefault = true,
                                Leader = false,
                                refGroup = abt.Id_Db_7,
                                refPerson = copy.Id
                            });
                            Ctx.SaveChangesWithoutNotify();
                        }
                        else if (use_default_group)
                        {
                            // This path runs only when no department was found and
                            // use_default_group is set. GetDefaultGroup may create and save the
                            // group here on first use.
                            Ctx.ltblPERSON_GROUPS.Add(new ltblPERSON_GROUPS()
                            {
                                IsDefault = true,
                                Leader = false,
                                refGroup = GetDefaultGroup().Id,
                                refPerson = copy.Id
                            });
                            Ctx.SaveChangesWithoutNotify();
                        }
                        try
                        {
                            // check, whether there is at least one empty timerecording license
                            var result = new ObjectParameter("count", typeof(int));
                            int freeLicenes = 0;
                            try
                            {
                                new eLicenceType();
                                // The stored procedure writes the number of free "Timerecording"
                                // licences into the "count" output parameter. Any failure leaves
                                // freeLicenes at 0.
                                Ctx.uspGetFreeLics("Timerecording", result);
                                freeLicenes = (int)result.Value;
                            }
                            catch (Exception)
                            {
                                // ignore
                            }

                            // The employee uses a licence only when at least one was reported
                            // free. With 0, or after an error, UseEmployeeLicense is false.
                            bool useEmplLic = freeLicenes > 0;
                            cEmployee = copy.tblEMPLOYEE.Add(
                                new tblEMPLOYEE()
                                {
                                    RecordingBegin = recBeg,
                                    DateOfEntry = rEmployee.EINTRITT.Date,
                                    UseEmployeeLicense = useEmplLic,
                                });
                            // A leaving date with a year of 1900 or earlier is treated as no
                            // termination and is not copied.
                            if (rEmployee.AUSTRITT.Year > 1900)
                            {
                                cEmployee.DateOfTermination = rEmployee.AUSTRITT.Date;
                            }
                            Ctx.SaveChangesWithoutNotify();
                            AddText($"Mitarbeiterrolle zu '{copy.Firstname} {copy.Surname}' übernommen", InfoState.Info);
                            // The employee role's Id is stored in the tracked source employee row.
                            rEmployee.Id_Db_7 = cEmployee.Id;
                        }
                        catch (Exception ex)
                        {
                            if (cEmployee != null)
                            {
                                AddText("Änderungen der Mitarbeiterrolle werden zurückgesetzt...", InfoState.Info);
                                // The failed employee row is removed from the person's collection
                                // only. The already saved person and group link remain.
                                copy.tblEMPLOYEE.Remove(cEmployee);
                                Ctx.SaveChangesWithoutNotify();
                            }
                            AddError($"Mitarbeiterrolle zu '{copy.Firstname} {copy.Surname}' nicht übernommen.", ex);
                        }
                    }

                    // Benutzer
                    if (withUserRole && rUser != null && rUser.AKTIV)
                    {
                        AddText("Benutzerrolle wird migriert...", InfoState.Info);
                        // The check runs before the stored procedure, so an existing login or user
                        // name is logged as an error for this role and no user is created.
                        try
                        {
                            // just in case (this should not happen)
                            if (Ctx.IsLoginOrUserNameExists(rUser.ANMELDENAME))
                                throw new ArgumentException($"Benutzername oder Login '{rUser.ANMELDENAME}' existiert bereits.");

                            // The stored procedure creates the user for copy.Id with the source
                            // login and password. The remaining positional arguments are fixed
                            // values, with DateTime.Today as the only date.
                            Ctx.uspAddOrUpdateUser(copy.Id,
                                                    rUser.ANMELDENAME,
                                                    rUser.PASSWORT,
                                                    null,
                                                    DateTime.Today,
                                                    null,
                                                    false,
                                                    true,
                                                    false,
                                                    null,
                                                    null,
                                                    true);
                            // The new user is read back through its person reference.
                            // SingleOrDefault throws if more than one user refers to the person,
                            // and the catch logs any such exception.
                            cUser = Ctx.tblUSER.SingleOrDefault(user => user.refPerson == copy.Id);
                            rUser.Id_Db_7 = cUser.Id;
                        }
                        catch (Exception ex)
                        {
                            AddError($"Benutzerrolle zu '{copy.Firstname} {copy.Surname}' nicht übernommen.", ex);
                        }
                    }

                    // Zutrittskontrolle
                    if (withAccRole && rAcc != null && rAcc.AKTIV)
                    {
                        AddText("ZuKo Rolle wird migriert...", InfoState.Info);
                        try
                        {
                            // Access-control persons are created with level 0 and are valid from
                            // the moment of import.
                            copy.tblAC_PERSON.Add(cAcc = new tblAC_PERSON()
                            {
                                Level = 0,
                                ValidFrom = DateTime.Now
                            });
                            Ctx.SaveChangesWithoutNotify();
                            AddText($"ZuKo-Rolle zu '{copy.Firstname} {copy.Surname}' übernommen", InfoState.Info);
                            rAcc.Id_Db_7 = cAcc.Id;
                        }
                        catch (Exception ex)
                        {
                            AddError($"ZuKo-Rolle zu '{copy.Firstname} {copy.Surname}' nicht übernommen.", ex);
                        }
                    }

                    // Personalakte
                    if (withPersMgntRole && rPersMgnt != null)
                    {
                        AddText("Personalakte wird migriert...", InfoState.Info);
                    }
                }
                catch (Exception ex)
                {
                    // This catches failures outside the role blocks, such as the person save or
                    // GetDefaultGroup. A person that was already saved is not removed here.
                    AddError($"Person '{p.VORNAME} {p.ZUNAME}' nicht übernommen.", ex);
                }
            }
        }

        /// <summary>
        /// Copies each BONOBOX row as a device. Depending on the type from GetDeviceType, the
        /// device gets either a TSERVER detail row or a SELTAVIA detail row with a display line.
        /// Device Ids are not written back to the source.
        /// </summary>
        private void CopyDevices()
        {
            if (!iModul.HasFlag(ImportModul.ImportDevices))
                return;
            AddText($"Geräte werden migrieren...", InfoState.Info);

            tblDEVICE copy = null;
            tblDEVICE_SELTAVIA copySeltaVia = null;
            tblDEVICE_TSERVER copyTServer = null;
            foreach (var parent in db6Context.BONOBOX)
            {
                try
                {
                    copy = null;
                    copySeltaVia = null;
                    copyTServer = null;
                    // The interface starts as SELTAVIA and is changed below only for TSERVER
                    // devices. IGNORETIME and ORTO are cast to byte, and the description holds the
                    // serial number.
                    copy = Ctx.tblDEVICE.Add(new tblDEVICE()
                    {
                        Name = parent.NAME,
                        eInterface = (int)eINTERFACE.SELTAVIA,
                        eType = (int)GetDeviceType(parent.OWTO),
                        Description = "SerNo=" + parent.SERIENNR,
                        Language = "de-DE",
                        MaxInterruptionTimeInSec = (byte)parent.IGNORETIME,
                        PoolingTimeInSec = (byte)parent.ORTO,
                        Active = parent.AKTIV
                    });

                    if (copy.eType == (int)eDEVICE_TYPE.TSERVER)
                    {
                        copy.eInterface = (int)eINTERFACE.TSERVER;
                        // TSERVER devices store the password and the two credential fields. They
                        // get no communication settings and no display line.
                        copy.tblDEVICE_TSERVER.Add(copyTServer = new tblDEVICE_TSERVER()
                        {
                            Password = parent.PASSWORT,
                            Bondingmaterial = parent.CREDENTIAL1,
                            SerialNumber = parent.CREDENTIAL2
                        });
                    }
                    else
                    {
                        copy.tblDEVICE_SELTAVIA.Add(copySeltaVia = new tblDEVICE_SELTAVIA()
                        {
                            eCommuType = (parent.TYP == 1) ? (int)eCOMMUNICATION_TYPE.SERIAL : (int)eCOMMUNICATION_TYPE.TCP,
                            IsOffline = !parent.ONLINE
                        });
                        if (copySeltaVia.eCommuType == (int)eCOMMUNICATION_TYPE.SERIAL)
                        {
                            copySeltaVia.Port = parent.COMPORT;
                            copySeltaVia.Ip = null;
                        }
                        else
                        {
                            copySeltaVia.Port = parent.LANPORT;
                            copySeltaVia.Ip = GetDeviceIP(parent.IP);
                        }

                        // WORK_EXIT_BOX devices are then switched to the BOX communication type
                        // and lose the IP, but keep the port chosen above.
                        if (copy.eType == (int)eDEVICE_TYPE.WORK_EXIT_BOX)
                        {
                            copySeltaVia.eCommuType = (int)eCOMMUNICATION_TYPE.BOX;
                            copySeltaVia.Ip = null;
                        }
                        // Both source display lines go into one display row, number 1, as its left
                        // and right text.
                        copy.tblDEVICE_DISPLAYLINE.Add(new tblDEVICE_DISPLAYLINE()
                        {
                            LineNo = 1,
                            TextLeft = parent.ZEILE1,
                            TextRight = parent.ZEILE2
                        });
                    }

                    Ctx.SaveChangesWithoutNotify();
                    AddText($"Gerät '{copy.Name}' übernommen", InfoState.Info);
                }
                catch (Exception ex)
                {
                    if (copy != null)
                    {
                        AddText("Änderungen des Gerätes werden zurückgesetzt...", InfoState.Info);
                        // The detail rows are removed from the device's collections before the
                        // device itself, and then one save writes the change.
                        if (copySeltaVia != null)
                        {
                            copy.tblDEVICE_SELTAVIA.Remove(copySeltaVia);
                        }
                        if (copyTServer != null)
                        {
                            copy.tblDEVICE_TSERVER.Remove(copyTServer);
                        }
                        Ctx.tblDEVICE.Remove(copy);
                        Ctx.SaveChangesWithoutNotify();
                    }
                    AddError($"Gerät '{parent.NAME}' nicht übernommen.", ex);
                }
            }
        }

        /// <summary>
        /// Copies user-defined absence accounts as reasons for absence. System accounts and
        /// accounts without a usable short name are skipped without any log entry.
        /// </summary>
        private void CopyAbsences()
        {
            if (!iModul.HasFlag(ImportModul.ImportAbsences))
                return;
            AddText($"Abwesenheiten werden konvertiert...", InfoState.Info);

            tblABSENCE copy = null;
            foreach (var parent in db6Context.AZKONTO)
            {
                try
                {
                    copy = null;
                    if (!parent.USERKONTO)
                        continue;

                    // A short name made only of spaces is treated the same as a missing one.
                    if (string.IsNullOrEmpty(parent.KURZNAME) || string.IsNullOrEmpty(parent.KURZNAME.Trim()))
                        continue;

                    // ANWESEND sets both IsWorkingTime and AnalysisProject, so working absences
                    // also count for project analysis.
                    bool working = parent.ANWESEND;
                    copy = Ctx.tblABSENCE.Add(new tblABSENCE()
                    {
                        Name = parent.ANZEIGENAME,
                        Description = parent.BESCHREIBUNG,
                        IsWorkingTime = working,
                        Token = string.IsNullOrEmpty(parent.KURZNAME) ? null : parent.KURZNAME,
                        AnalysisProject = working,
                        AnalysisRounding = parent.RUNDZUL,
                        eType = (int)eABSENCE_TYPE.REASON_FOR_ABSENCE,
                        RGB = parent.RGB
                    });
                    if (parent.PSCHWELLWERT != 0)
                    {
                        // The single-argument TimeSpan constructor reads the value as
                        // 100-nanosecond ticks. For example, 18000000000 gives 30 minutes. A value
                        // of 0 leaves BreakThreshold unset.
                        copy.BreakThreshold = new TimeSpan(parent.PSCHWELLWERT);
                    }

                    // Replacement time is set only when enabled. With EZSOLLZEIT the daily working
                    // time is used, plus the calculation time when GZZZULASSEN is set. Without it,
                    // a fixed replacement time is used.
                    if (parent.EZENABLED)
                    {
                        // Ersatzzeitumrechnung wird nicht auf wirklichen Wert migriert.
                        if (parent.EZSOLLZEIT)
                        {
                            if (parent.GZZZULASSEN)
                            {
                                copy.eReplaceTimeState = (int)eREPLACE_TIME_STATE.BY_DAILY_WORKING_TIME_AND_ADD_TO_CALCULATION_TIME;
                            }
                            else
                            {
                                // Problem, 'unvollständige Ersatzzeit durch Sollzeitausgleich übernehmen' ist nicht implementiert.
                                copy.eReplaceTimeState = (int)eREPLACE_TIME_STATE.BY_DAILY_WORKING_TIME;
                            }
                        }
                        else
                        {
                            copy.eReplaceTimeState = (int)eREPLACE_TIME_STATE.BY_SPECIFIED_TIME;
                            // Only the clock part of ERSATZZEIT is kept. For example, 07:42:00 on
                            // any date gives a replacement time of 7 h 42 min.
                            copy.ReplaceTime = new TimeSpan(parent.ERSATZZEIT.Hour, parent.ERSATZZEIT.Minute, parent.ERSATZZEIT.Second);
                        }
                    }
                    Ctx.SaveChangesWithoutNotify();
                    AddText($"Benutzerabwesenheit '{copy.Name}' übernommen", InfoState.Info);
                }
                catch (Exception ex)
                {
                    if (copy != null)
                    {
                        AddText("Änderungen der Abwesenheit werden zurückgesetzt...", InfoState.Info);
                        Ctx.tblABSENCE.Remove(copy);
                        Ctx.SaveChangesWithoutNotify();
                    }
                    AddError($"Benutzerabwesenheit '{parent.ANZEIGENAME}' nicht übernommen.", ex);
                }
            }
        }

        /// <summary>
        /// Creates, for each employee, a flexitime account and a vacation account with one opening
        /// balance each. The values come from the last month with attendance time above zero, and
        /// the balances are dated one month later.
        /// </summary>
        private void CopyCarryOver()
        {
            if (!iModul.HasFlag(ImportModul.ImportCarryOverBalance))
                return;
            // With no monthly balance that has attendance time above zero, Max below would throw,
            // so the step ends here.
            if (!db6Context.MONATSSALDO.Any(ms => ms.ANWESENDZEIT > 0))
                return;
            // This is the latest month with attendance time above zero. The local variable hides
            // the field of the same name.
            DateTime lastCalculation = db6Context.MONATSSALDO.Where(ms => ms.ANWESENDZEIT > 0).Select(m => m.MONATSDATUM).Max();
            DateTime validation = lastCalculation.AddMonths(1);
            // Both lookups are outside the row try, so a missing "Gleitzeit" or "Urlaub"
            // calculation ends CopyCarryOver with an exception. Import then stops and the later
            // steps do not run.
            var c1 = Ctx.tblCALCULATION.Where(x => x.Name.Equals("Gleitzeit")).First();
            var c2 = Ctx.tblCALCULATION.Where(x => x.Name.Equals("Urlaub")).First();

            Brabenia.TimeCard.EntityFramework.Tc6.MITARBEITER emplTC6 = null;
            Brabenia.TimeCard.EntityFramework.Tc6.PERSON personTC6 = null;

            AddText($"Gleitzeit und Resturlaub von {lastCalculation.ToString("MM.yyyy")} werden konvertiert...", InfoState.Info);

            tblCALC_ACCOUNT copy = null;
            tblCALC_ACCOUNT copy2 = null;
            tblCALC_ACC_BALANCE copyBalance = null;
            tblCALC_ACC_BALANCE copyBalance2 = null;
            foreach (var parent in db6Context.MONATSSALDO.Where(x => x.MONATSDATUM.Equals(lastCalculation)))
            {
                try
                {
                    copy = null;
                    copy2 = null;
                    copyBalance = null;
                    copyBalance2 = null;
                    // A row is skipped only when both values are zero. If just one is zero, both
                    // accounts are still created, one of them with a zero balance.
                    if (parent.GLEITZEIT == 0 && parent.RESTURLAUB == 0)
                        continue;

                    emplTC6 = db6Context.MITARBEITER.Find(parent.KEY_MITARBEITER);
                    if (emplTC6 == null)
                        throw new ArgumentNullException("Zugerhörige Mitarbeiterrolle zu dem Saldo könnte nicht gefunden werden.");

                    personTC6 = db6Context.PERSON.Find(emplTC6.KEY_PERSON);

                    tblPERSON person = null;
                    // The target person is found only through the Id_Db_7 written by CopyPersons.
                    // Without it, the row fails with an error.
                    if (personTC6 != null)
                        person = Ctx.tblPERSON.Find(personTC6.Id_Db_7);
                    if (person == null)
                        throw new ArgumentNullException("Zugerhörige Person zu dem Saldo könnte nicht gefunden werden.");

                    // Add Account1
                    copy = Ctx.tblCALC_ACCOUNT.Add(new tblCALC_ACCOUNT()
                    {
                        CalculateDate = DateTime.Now,
                        refPerson = person.Id,
                        refCalculation = c1.Id,
                    });
                    // GLEITZEIT is divided by 3600. For example, 9000 gives a balance of 2.5, and
                    // the original number is kept in Reason.
                    copy.tblCALC_ACC_BALANCE.Add(copyBalance = new tblCALC_ACC_BALANCE()
                    {
                        BalanceDate = validation,
                        AddToTotal = true,
                        Reason = $"Übernahme aus timeCard 6 (Originalwert {parent.GLEITZEIT} sec.)",
                        Value = (float)parent.GLEITZEIT / 60 / 60
                    });

                    // Add Account2
                    copy2 = Ctx.tblCALC_ACCOUNT.Add(new tblCALC_ACCOUNT()
                    {
                        CalculateDate = DateTime.Now,
                        refPerson = person.Id,
                        refCalculation = c2.Id,
                    });
                    // RESTURLAUB is divided by 60. For example, 480 gives a balance of 8, and the
                    // original number is kept in Reason.
                    copy2.tblCALC_ACC_BALANCE.Add(copyBalance2 = new tblCALC_ACC_BALANCE()
                    {
                        BalanceDate = validation,
                        AddToTotal = true,
                        Reason = $"Übernahme aus timeCard 6 (Originalwert {parent.RESTURLAUB} std.)",
                        Value = (float)parent.RESTURLAUB / 60
                    });

                    // Both accounts and balances are written by one save, so either both are
                    // stored or neither is.
                    Ctx.SaveChangesWithoutNotify();
                    AddText($"Gleitzeit '{copyBalance.Value}' und Resturlaub '{copyBalance2.Value}' für {person.Firstname} {person.Surname} übernommen", InfoState.Info);
                    // Only the flexitime balance Id is written back to the source row.
                    parent.Id_GZ_Db_7 = copyBalance.Id;
                }
                catch (Exception ex)
                {
                    // Each balance is removed before its own account, with a save after each step,
                    // flexitime first and vacation second.
                    if (copyBalance != null)
                    {
                        AddText("Änderungen der Gleitzeit werden zurückgesetzt...", InfoState.Info);
                        Ctx.tblCALC_ACC_BALANCE.Remove(copyBalance);
                        Ctx.SaveChangesWithoutNotify();
                    }
                    if (copy != null)
                    {
                        Ctx.tblCALC_ACCOUNT.Remove(copy);
                        Ctx.SaveChangesWithoutNotify();
                    }
                    if (copyBalance2 != null)
                    {
                        AddText("Änderungen des Urlaubs werden zurückgesetzt...", InfoState.Info);
                        Ctx.tblCALC_ACC_BALANCE.Remove(copyBalance2);
                        Ctx.SaveChangesWithoutNotify();
                    }
                    if (copy2 != null)
                    {
                        Ctx.tblCALC_ACCOUNT.Remove(copy2);
                        Ctx.SaveChangesWithoutNotify();
                    }
                    // The error names the person when one was found; otherwise it shows the source
                    // employee key.
                    AddError($"Gleitzeit und Resturlaub fürs MA '{(personTC6 != null ? personTC6.VORNAME + " " + personTC6.ZUNAME : parent.KEY_MITARBEITER.ToString())}' nicht übernommen.", ex);
                }
            }
        }

        /// <summary>
        /// Copies come, go and absence bookings from the first day of the current month onward. For
        /// example, if today is the 14th, bookings from the 1st at 00:00 are included.
        /// </summary>
        private void CopyBookings()
        {
            if (!iModul.HasFlag(ImportModul.ImportBookings))
                return;

            var toDate = DateTime.Today;
            var fromDate = new DateTime(toDate.Year, toDate.Month, 1);
            AddText($"Buchungen ab {fromDate:dd.MM.yyyy} werden konvertiert...", InfoState.Info);

            tblBOOKING copy = null;
            tblABSENCE_BOOKING copyAbs = null;
            foreach (var parent in db6Context.BUCHUNG.Where(m => m.BUCHUNGSZEIT >= fromDate))
            {
                try
                {
                    copy = null;
                    copyAbs = null;

                    var rEmployee = db6Context.MITARBEITER.Find(parent.KEY_MITARBEITER);
                    if (rEmployee == null)
                        throw new ArgumentNullException("Zugerhörige Mitarbeiterrolle zu der Buchung könnte nicht gefunden werden.");

                    var personTC6 = db6Context.PERSON.Find(rEmployee.KEY_PERSON);
                    tblPERSON person = null;
                    if (personTC6 != null)
                        person = Ctx.tblPERSON.Find(personTC6.Id_Db_7);
                    if (person == null)
                        throw new ArgumentNullException("Zugerhörige Person zu der Buchung könnte nicht gefunden werden.");

                    var rType = db6Context.BUCHUNGSART.Where(x => x.PK_BUCHUNGSART == parent.KEY_BUCHUNGSART).FirstOrDefault();
                    if (rType == null)
                        throw new ArgumentNullException($"Buchungsart {parent.KEY_BUCHUNGSART} nicht gefunden.");

                    // Only the short names KO, GO and AB are accepted. Any other type throws
                    // NotSupportedException, which is logged for that booking only.
                    if (rType.KURZNAME.Equals("KO") || rType.KURZNAME.Equals("GE") || rType.KURZNAME.Equals("AB"))
                    {
                        // ok, we can proceed here
                    }
                    else
                    {
                        throw new NotSupportedException($"Buchungsart {rType.NAME} wird bei der Migration nicht unterstützt.");
                    }

                    copy = Ctx.tblBOOKING.Add(new tblBOOKING()
                    {
                        BookingTime = parent.BUCHUNGSZEIT,
                        eSubSystem = (int)eSUBSYSTEM.TRECORDING,
                        tblPERSON = person
                    });
                    copy.BookingTime = parent.BUCHUNGSZEIT;
                    if (rType.KURZNAME.Equals("KO"))
                    {
                        copy.eType = (int)eBOOKING_TYPE.COME;
                    }
                    else if (rType.KURZNAME.Equals("GE"))
                    {
                        copy.eType = (int)eBOOKING_TYPE.GO;
                    }
                    else
                    {
                        copy.eType = (int)eBOOKING_TYPE.ABSENCE;
                        // Absence bookings keep only their date and are stored at 17:59 on that
                        // day.
                        copy.BookingTime = new DateTime(parent.BUCHUNGSZEIT.Year, parent.BUCHUNGSZEIT.Month, parent.BUCHUNGSZEIT.Day, 17, 59, 0);
                        var rAbs = db6Context.AZKONTO.Find(parent.KEY_AZKONTO);
                        if (rAbs == null)
                            throw new ArgumentNullException($"Abwesenheitskonto mit der ID {parent.KEY_AZKONTO} nicht gefunden.");

                        tblABSENCE abs = null;
                        // The target absence is matched by Name against the source display name,
                        // so it has to exist in the target, for example from CopyAbsences. If
                        // several absences share the name, the first one is used.
                        if (rAbs != null)
                            abs = Ctx.tblABSENCE.Where(abs_parent => abs_parent.Name.Equals(rAbs.ANZEIGENAME)).FirstOrDefault();
                        if (abs == null)
                            throw new ArgumentNullException($"Abwesenheitskonto {rAbs.ANZEIGENAME} nicht gefunden.");

                        copy.tblABSENCE_BOOKING.Add(copyAbs = new tblABSENCE_BOOKING()
                        {
                            tblABSENCE = abs,
                            IsWorkingTime = rAbs.ANWESEND,
                        });
                        // SOLLPROZENT 100 with DAUER 0 gives a full day, and 50 with DAUER 0 gives
                        // a half day. Every other combination becomes OTHER with an explicit
                        // duration.
                        if (parent.SOLLPROZENT == 100 && parent.DAUER == 0)
                        {
                            copyAbs.eDurationState = (int)eDURATION_STATE.FULLDAY;
                        }
                        else if (parent.SOLLPROZENT == 50 && parent.DAUER == 0)
                        {
                            copyAbs.eDurationState = (int)eDURATION_STATE.HALFDAY;
                        }
                        else
                        {
                            copyAbs.eDurationState = (int)eDURATION_STATE.OTHER;
                            // DAUER is divided by 1000. For example, 5400000 gives a Duration of
                            // 5400.
                            copyAbs.Duration = parent.DAUER / 1000;
                        }
                    }

                    // Non-empty booking text is kept in an extension row attached to the booking.
                    if (!string.IsNullOrEmpty(parent.BUCHUNGSTEXT))
                    {
                        copy.tblBOOKING_EXT.Add(new tblBOOKING_EXT()
                        {
                            Description = parent.BUCHUNGSTEXT
                        });
                    }

                    Ctx.SaveChangesWithoutNotify();
                    AddText($"Buchung '{copy.BookingTime.ToShortTimeString()}' übernommen", InfoState.Info);
                    // The new booking Id is stored in the source booking row.
                    parent.Id_Db_7 = copy.Id;
                }
                catch (Exception ex)
                {
                    if (copy != null)
                    {
                        AddText("Änderungen der Buchung werden zurückgesetzt...", InfoState.Info);
                        Ctx.tblBOOKING.Remove(copy);
                        Ctx.SaveChangesWithoutNotify();
                    }
                    AddError($"Buchung '{parent.BUCHUNGSZEIT.ToShortTimeString()}' nicht übernommen.", ex);
                }
            }
        }

        /// <summary>
        /// Copies project begin and end bookings from the first day of the current month onward as
        /// ACTION bookings. Each one is linked to its copied project and, if it can be resolved, to
        /// its work operation.
        /// </summary>
        private void CopyProjectBookings()
        {
            if (!iModul.HasFlag(ImportModul.ImportProjectBookings))
                return;

            var toDate = DateTime.Today;
            var fromDate = new DateTime(toDate.Year, toDate.Month, 1);
            AddText($"Projektbuchungen ab {fromDate:dd.MM.yyyy} werden konvertiert...", InfoState.Info);

            tblBOOKING copy = null;
            tblPROJECT_BOOKING copyPrj = null;
            foreach (var parent in db6Context.PROJEKT_BUCHUNG.Where(m => m.BUCHUNGSZEIT >= fromDate))
            {
                try
                {
                    copy = null;
                    copyPrj = null;

                    var rEmployee = db6Context.MITARBEITER.Find(parent.KEY_MITARBEITER);
                    if (rEmployee == null)
                        throw new ArgumentNullException("Zugerhörige Mitarbeiterrolle zu der Buchung könnte nicht gefunden werden.");

                    var personTC6 = db6Context.PERSON.Find(rEmployee.KEY_PERSON);
                    tblPERSON person = null;
                    if (personTC6 != null)
                        person = Ctx.tblPERSON.Find(personTC6.Id_Db_7);
                    if (person == null)
                        throw new ArgumentNullException("Zugerhörige Person zu der Buchung könnte nicht gefunden werden.");

                    var rType = db6Context.PROJEKT_BUCHUNGSART.Where(x => x.PK_PROJEKT_BUCHUNGSART == parent.KEY_BUCHUNGSART).FirstOrDefault();
                    if (rType == null)
                        throw new ArgumentNullException($"Buchungsart {parent.KEY_BUCHUNGSART} nicht gefunden.");

                    // Only PB and PE are accepted. PB becomes a begin entry and PE an end entry
                    // through the Begin flag below.
                    if (rType.KURZNAME.Equals("PB") || rType.KURZNAME.Equals("PE"))
                    {
                        // ok, we can proceed here
                    }
                    else
                    {
                        throw new NotSupportedException($"Buchungsart {rType.NAME} wird bei der Migration nicht unterstützt.");
                    }

                    copy = Ctx.tblBOOKING.Add(new tblBOOKING()
                    {
                        BookingTime = parent.BUCHUNGSZEIT,
                        eSubSystem = (int)eSUBSYSTEM.TRECORDING,
                        tblPERSON = person,
                        eType = (int)eBOOKING_TYPE.ACTION
                    });
                    copy.BookingTime = parent.BUCHUNGSZEIT;

                    var prod = db6Context.PROJEKT.Find(parent.KEY_PROJEKT);
                    if (prod == null)
                        throw new ArgumentNullException($"Projekt mit der ID {parent.KEY_PROJEKT} nicht gefunden.");

                    tblPROJECT project = null;
                    if (prod != null)
                        project = Ctx.tblPROJECT.Find(prod.Id_Db_7);
                    if (project == null)
                        throw new ArgumentNullException($"Projekt {prod.PROJEKTNAME} nicht gefunden.");

                    tblWORK_OPERATIONS op = null;
                    // The work operation is optional. If the source row or its mapping is missing,
                    // op stays null and the booking is still stored.
                    var rOp = db6Context.TAETIGKEIT.Find(parent.KEY_TAETIGKEIT);
                    if (rOp != null)
                        op = Ctx.tblWORK_OPERATIONS.Find(rOp.Id_Db_7);

                    copy.tblPROJECT_BOOKING.Add(copyPrj = new tblPROJECT_BOOKING()
                    {
                        tblPROJECT = project,
                        tblWORK_OPERATIONS = op,
                        Begin = rType.KURZNAME.Equals("PB")
                    });

                    if (!string.IsNullOrEmpty(parent.BUCHUNGSTEXT))
                    {
                        copy.tblBOOKING_EXT.Add(new tblBOOKING_EXT()
                        {
                            Description = parent.BUCHUNGSTEXT
                        });
                    }

                    Ctx.SaveChangesWithoutNotify();
                    AddText($"Projektbuchung '{copy.BookingTime.ToShortTimeString()}' übernommen", InfoState.Info);
                    // The new booking Id is written back into the source project booking row.
                    parent.Id_Db_7 = copy.Id;
                }
                catch (Exception ex)
                {
                    if (copy != null)
                    {
                        AddText("Änderungen der Projektbuchung werden zurückgesetzt...", InfoState.Info);
                        Ctx.tblBOOKING.Remove(copy);
                        Ctx.SaveChangesWithoutNotify();
                    }
                    AddError($"Projektbuchung '{parent.BUCHUNGSZEIT.ToShortTimeString()}' nicht übernommen.", ex);
                }
            }
        }
    }
}
