/*
 * Seeds a time-recording database with demo data through one shared Entity Framework context: a
 * holiday profile, departments and groups that each get a recording profile and schedules, persons
 * from a CSV import, work operations, projects, surcharges and generated clock bookings. Each
 * public Create method adds its entities and saves them itself with SaveChangesWithoutNotify,
 * logging progress through NLog. HolidayProfile, set by CreatHolidayProfile, is attached only to
 * groups created after it, so that call has to come first to take effect. CreateDemoPerson reads
 * departments from the database, so they must be saved beforehand. CreateBookings covers only
 * persons whose employee record has UseEmployeeLicense set, which CreateDemoPerson assigns.
 */
using NLog;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.Import;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Linq;
using Brabenia.TimeCard.Core;
using System.IO;
using System.Text;

namespace Brabenia.TimeCard.TcDbMgr
{
    internal class DemoDb
    {
        /// <summary>
        /// NLog logger for this class, fetched once in the constructor; AddInfo writes every
        /// progress message through it at info level.
        /// </summary>
        private Logger log { get; set; }
        /// <summary>
        /// The context handed in by the caller; every query and every save in this class goes
        /// through it, and the private setter keeps it fixed for the object's lifetime.
        /// </summary>
        public ContextTIMECARD ctx { get; private set; }
        /// <summary>
        /// Stays null until CreatHolidayProfile runs; while null, CreateGroupAssemblies builds
        /// groups without a holiday schedule.
        /// </summary>
        public tblHOLIDAY_PROFILE HolidayProfile { get; set; }
        /// <summary>
        /// Per-person buffer: CreateBookings gives it a new list for each person, createAbsence and
        /// createAt append to it, and it is then added in one AddRange and saved. It is null until
        /// CreateBookings assigns it, so the two helpers must only run from there.
        /// </summary>
        protected List<tblBOOKING> bookings;
        public DemoDb(ContextTIMECARD ctx)
        {
            this.ctx = ctx;
            log = LogManager.GetCurrentClassLogger();
        }

        private void AddInfo(string msg)
        {
            log.Info(msg);
        }

        public void CreatHolidayProfile(HolidayRegion region)
        {
            AddInfo("Feiertagsprofil zu " + region.ToString() + " wird erstellt...");
            AddInfo("Neue Feiertage werden importiert...");
            // The file path joins the configured application directory with the region-specific
            // sub file name, and the import is parameterised with the current year.
            Import<tblHOLIDAY> imp = new ImportHoliday("" + Path.Combine(new ApplicationProperties().Get(Core.Settings.AppDirectory), ImportHoliday.getImportSubFileName(region)), DateTime.Now.Year);
            imp.LoadFromFile();
            AddInfo("Profilverknüpfungen werden erstellt...");
            HolidayProfile = new tblHOLIDAY_PROFILE() { Name = region.ToString() };
            // All holidays in the file are loaded, but only those whose IsDefaultSelect returns
            // true are linked to the new profile.
            foreach (tblHOLIDAY h in imp.list)
            {
                // ist der Standardwert vorhanden muss dieser zum Profil hinzugefügt werden.
                if (h.IsDefaultSelect())
                {
                    HolidayProfile.tblHOLIDAY.Add(h);
                }
            }
            // Adding the profile also adds the linked holidays through the navigation collection,
            // so one save stores both.
            ctx.tblHOLIDAY_PROFILE.Add(HolidayProfile);
            ctx.SaveChangesWithoutNotify();
            AddInfo("Feiertagsprofil erfolgreich erstellt.");
        }

        public void CreateDepartment(string name)
        {
            AddInfo("Abteilung wird angelegt...");
            // Builds the full group graph with the default department flag true and saves it right
            // away.
            ctx.tblGROUP.Add(CreateGroupAssemblies(name));
            ctx.SaveChangesWithoutNotify();
        }

        public void CreateDepartments()
        {
            AddInfo("Abteilungen werden erstellt...");

            // Each name gets its own recording profile and schedules from CreateGroupAssemblies;
            // all seven departments are written in the single save below.
            ctx.tblGROUP.Add(CreateGroupAssemblies("Geschäftsleitung"));
            ctx.tblGROUP.Add(CreateGroupAssemblies("Support"));
            ctx.tblGROUP.Add(CreateGroupAssemblies("Buchhaltung / Rechnungswesen"));
            ctx.tblGROUP.Add(CreateGroupAssemblies("Forschung / Entwicklung"));
            ctx.tblGROUP.Add(CreateGroupAssemblies("Fertigung / Produktion"));
            ctx.tblGROUP.Add(CreateGroupAssemblies("Qualitätssicherung"));
            ctx.tblGROUP.Add(CreateGroupAssemblies("Vertrieb"));

            ctx.SaveChangesWithoutNotify();
        }

        public void CreateGroups()
        {
            AddInfo("Gruppen werden erstellt...");

            // Passing false makes these groups rather than departments; no parent group is passed,
            // so none gets a parent link.
            tblGROUP pa = CreateGroupAssemblies("Gruppe: Projekt A", false);
            ctx.tblGROUP.Add(pa);

            ctx.tblGROUP.Add(CreateGroupAssemblies("Geringf. Besch.", false));
            ctx.tblGROUP.Add(CreateGroupAssemblies("Azubis", false));
            ctx.tblGROUP.Add(CreateGroupAssemblies("Entwicklung", false));
            ctx.tblGROUP.Add(CreateGroupAssemblies("Marketing", false));

            ctx.SaveChangesWithoutNotify();
        }


        /// <summary>
        /// Builds an unsaved group with its recording profile, supervisor, incident message profile
        /// and five kinds of schedule (four without a holiday profile), and returns it for the
        /// caller to add and save. The lookups need a working profile with Id above zero and
        /// calculation accounts named Gleitzeit and Urlaub; First throws InvalidOperationException
        /// when any of them is missing.
        /// </summary>
        private tblGROUP CreateGroupAssemblies(string groupName, bool department = true, tblGROUP main = null)
        {
            tblWORKING_PROFILE workingProfile = ctx.tblWORKING_PROFILE.Where(s => s.Id > 0).First();

            tblCALCULATION workingAccount = ctx.tblCALCULATION.Where(s => s.Name.Equals("Gleitzeit")).First();
            tblCALCULATION vacationAccount = ctx.tblCALCULATION.Where(s => s.Name.Equals("Urlaub")).First();

            if (workingProfile == null || workingAccount == null || vacationAccount == null)
            {
                throw new KeyNotFoundException("Die Datenbank enthält die Standarddatensätze nicht mehr.");
            }

            // New groups are always active; the department flag comes from the parameter.
            tblGROUP group = new tblGROUP { Name = groupName, Department = department, Active = true };
            if (!department && main != null)
            {
                group.tblGROUP1.Add(group);
            }
            AddInfo(string.Format("{0}: {1}...", group.Department ? "Abteilung" : "Gruppe", group.Name));

            AddInfo("Zeiterfassungsprofil wird angelegt...");
            tblTREC_PROFILE recProfile = new tblTREC_PROFILE();
            group.tblTREC_PROFILE.Add(recProfile);
            // The supervisor points back at the same group it is created for.
            tblSUPERVISOR superViser = new tblSUPERVISOR { eType = 1, GlobalValidation = true };
            superViser.tblGROUP = group;
            recProfile.tblSUPERVISOR.Add(superViser);

            AddInfo("Meldungsprofil wird angelegt...");
            tblINC_MSG_PROFILE incMsgProfile = new tblINC_MSG_PROFILE();
            // The message profile only has the absence flag set in its send mask.
            incMsgProfile.SendMsgMask = (byte)IncidentMessageType.Absence;
            incMsgProfile.tblTREC_PROFILE = recProfile;

            AddInfo("Plaungsdaten werden erstellt...");
            // All schedules start on the first of the month two months back: any day in May gives
            // the first of March, and in January AddMonths rolls back to November of the previous
            // year.
            DateTime dt = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-2);

            AddInfo("Arbeitszeitprofil...");

            tblSCHEDULE schedule = new tblSCHEDULE { Created = dt, ValidFrom = dt, eScheduleTask = (int)ScheduleTask.WorkingTimeAccount };
            recProfile.tblSCHEDULE.Add(schedule);
            // The first working profile found is shared by every group's working-time schedule
            // rather than copied.
            schedule.tblWORKING_PROFILE.Add(workingProfile);

            if (HolidayProfile != null)
            {
                AddInfo("Feiertagsprofil...");

                schedule = new tblSCHEDULE { Created = dt, ValidFrom = dt, eScheduleTask = (int)ScheduleTask.Holiday };
                recProfile.tblSCHEDULE.Add(schedule);
                schedule.tblHOLIDAY_PROFILE.Add(HolidayProfile);

            }

            AddInfo("Monatsbeginn...");

            schedule = new tblSCHEDULE { Created = dt, ValidFrom = dt, eScheduleTask = (int)ScheduleTask.MonthOfYear };
            recProfile.tblSCHEDULE.Add(schedule);

            // The month-of-year schedule stores the single integer value 1.
            schedule.ltblSCHEDULE_INT.Add(new ltblSCHEDULE_INT { Value = 1 });

            AddInfo("Urlaub...");

            schedule = new tblSCHEDULE { Created = dt, ValidFrom = dt, eScheduleTask = (int)ScheduleTask.Vacation };
            recProfile.tblSCHEDULE.Add(schedule);

            // Grants 30 leave units counted in working days, with FirstAt.Restart.
            schedule.ltblSCHEDULE_LEAVE.Add(new ltblSCHEDULE_LEAVE { Leave = 30, eType = (int)LeaveType.WorkingDays, eFirstAt = (int)FirstAt.Restart });

            AddInfo("Kalkulationskonten werden erstellt...");

            schedule = new tblSCHEDULE { Created = dt, ValidFrom = dt, eScheduleTask = (int)ScheduleTask.Calculation };
            recProfile.tblSCHEDULE.Add(schedule);
            // Both calculation accounts hang under one multiple entry; refCalculation is set from
            // the Id, so the accounts must already exist in the database.
            tblSCHEDULE_MULTIPLE multiple = new tblSCHEDULE_MULTIPLE();
            schedule.tblSCHEDULE_MULTIPLE.Add(multiple);

            AddInfo("Kalkulationskonto: Gleitzeit...");
            multiple.ltblSCHEDULE_CALCULATION.Add(new ltblSCHEDULE_CALCULATION { refCalculation = workingAccount.Id, Show = true });

            AddInfo("Kalkulationskonto: Urlaub...");
            multiple.ltblSCHEDULE_CALCULATION.Add(new ltblSCHEDULE_CALCULATION { refCalculation = vacationAccount.Id, Show = true });

            return group;
        }

        /// <summary>
        /// Assigns imported demo persons to each department found in the database, count per
        /// department, linking each to the group, giving the first one the leader flag and handing
        /// out employee licences in order until free ones run out. Saves once per department, with
        /// change auto-detection turned off for speed.
        /// </summary>
        public void CreateDemoPerson(int count, bool withAddress = true)
        {
            AddInfo(string.Format("{0} Personen pro vorhandene Abteilung werden {1}angelegt.", count,
                withAddress ? "mit Adressdaten " : ""));

            ICollection<tblGROUP> createdDepartments = ctx.GetCreated(typeof(tblGROUP)).Select(o => o as tblGROUP).Where(g => g.Department).ToList();
            ICollection<tblGROUP> departments = ctx.tblGROUP.Where(g => g.Department == true).ToList();

            if (createdDepartments == null)
            {
                if (createdDepartments.Count(x => x.Name.Equals("Firma Sync UG")) == 0 && departments == null)
                {
                    if (departments.Count(x => x.Name.Equals("Firma Sync UG")) == 0)
                    {
                        ctx.tblGROUP.Add(new tblGROUP { Department = true, Level = 0, Name = "Firma Sync UG" });
                    }
                }
            }

            // Same start date as the schedules, the first of the month two months back, passed on
            // to the import.
            DateTime t0 = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-2);

            // Total persons requested from the CSV, e.g. 7 departments with count 5 asks for 35
            // rows.
            int numberOfTotalPersons = departments.Count * count;
            ImportPersonDemo imp = new ImportPersonDemo("" + Path.Combine(new ApplicationProperties().Get(Core.Settings.AppDirectory), @"demo\musterdaten.csv"), numberOfTotalPersons, withAddress, ctx.tblPOSTCODE.ToList(), t0);
            // The demo CSV is read with Windows code page 1252.
            imp.LoadFromFile(Encoding.GetEncoding(1252));
            int counter = 0;
            // Bearbeitung möglicher Licenzen
            ObjectParameter free = new ObjectParameter("count", typeof(Int32));
            int availibleLicences = 0;
            // If the procedure call fails, the exception is only logged and availibleLicences
            // stays 0, so no person gets a licence.
            try
            {
                ctx.uspGetFreeLics("Timerecording", free);
                availibleLicences = (Int32)free.Value;
            }
            catch (Exception ex)
            {
                log.Info(ex);
            }
            try
            {
                // Turned off for the bulk adds; the finally block turns it back on whether the
                // loop succeeds or throws.
                ctx.Configuration.AutoDetectChangesEnabled = false;
            
                foreach (tblGROUP group in departments.Where(g => g.Department == true).ToList())
                {
                    // The first person placed in each department becomes its leader; every later
                    // one is not.
                    bool leader = true;
                    for (int i = 0; i < count; i++)
                    {
                        // ENDE wenn COUNT zu hoch
                        if (counter >= imp.list.Count)
                        {
                            // Once the imported list is used up, each remaining department also
                            // breaks out at once and gets no persons.
                            break;
                        }
                        tblPERSON p = imp.list.ElementAt(counter++);
                        // Logik für Licence-ZUordnung
                        bool useLicence = false;
                        // counter is already incremented here, so licences go to the first
                        // availibleLicences persons overall: with 10 free licences and 35 persons,
                        // persons 1 to 10 get one and 11 to 35 do not, across department
                        // boundaries.
                        if (counter <= availibleLicences)
                        {
                            useLicence = true;
                        }
                        // Persons the import left without an employee row get one whose recording
                        // begin and entry date are today minus two months; otherwise only the
                        // licence flag of the first existing row is changed.
                        if (p.tblEMPLOYEE.Count == 0)
                        {
                             p.tblEMPLOYEE.Add(new tblEMPLOYEE() {RecordingBegin = DateTime.Today.AddMonths(-2), DateOfEntry = DateTime.Today.AddMonths(-2), UseEmployeeLicense = useLicence });
                        }
                        else
                        {
                            p.tblEMPLOYEE.FirstOrDefault().UseEmployeeLicense = useLicence;
                        }

                        // The membership is the person's default group.
                        group.ltblPERSON_GROUPS.Add(new ltblPERSON_GROUPS() { tblGROUP = group, tblPERSON = p, IsDefault = true, Leader = leader });
                        leader = false;
                        AddInfo(string.Format("{0} von {1}: {2} {3}...", counter, numberOfTotalPersons, group.Name, p.Firstname, p.Surname));
                    }
                    // Saved per department, so a failure later keeps the departments already
                    // saved.
                    ctx.SaveChangesWithoutNotify();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                ctx.Configuration.AutoDetectChangesEnabled = true;
            }
            AddInfo("Personen erfolgreich erstellt.");
        }

        public void CreateWorkOperation()
        {
            AddInfo("Tätigkeiten werden neu erstellt...");

            // Eight work operations with fixed numbers, all active and not deleted, written in the
            // single save at the end.
            tblWORK_OPERATIONS op = new tblWORK_OPERATIONS() { Number = 100, Name = "Analyse und Konzeption", Active = true, Deleted = false };
            AddInfo(string.Format("Tätigkeit: {0}, No: {1} ...", op.Name, op.Number));
            ctx.tblWORK_OPERATIONS.Add(op);

            op = new tblWORK_OPERATIONS() { Number = 101, Name = "Verhandlungen", Active = true, Deleted = false };
            AddInfo(string.Format("Tätigkeit: {0}, No: {1} ...", op.Name, op.Number));
            ctx.tblWORK_OPERATIONS.Add(op);

            op = new tblWORK_OPERATIONS() { Number = 102, Name = "Organisation / Koordination", Active = true, Deleted = false };
            AddInfo(string.Format("Tätigkeit: {0}, No: {1} ...", op.Name, op.Number));
            ctx.tblWORK_OPERATIONS.Add(op);

            op = new tblWORK_OPERATIONS() { Number = 20, Name = "Entwicklung und Programmierung", Active = true, Deleted = false };
            AddInfo(string.Format("Tätigkeit: {0}, No: {1} ...", op.Name, op.Number));
            ctx.tblWORK_OPERATIONS.Add(op);

            op = new tblWORK_OPERATIONS() { Number = 5, Name = "Lehrveranstaltung / Beratung", Active = true, Deleted = false };
            AddInfo(string.Format("Tätigkeit: {0}, No: {1} ...", op.Name, op.Number));
            ctx.tblWORK_OPERATIONS.Add(op);

            op = new tblWORK_OPERATIONS() { Number = 70, Name = "Besprechung", Active = true, Deleted = false };
            AddInfo(string.Format("Tätigkeit: {0}, No: {1} ...", op.Name, op.Number));
            ctx.tblWORK_OPERATIONS.Add(op);

            op = new tblWORK_OPERATIONS() { Number = 200, Name = "Dokumentation", Active = true, Deleted = false };
            AddInfo(string.Format("Tätigkeit: {0}, No: {1} ...", op.Name, op.Number));
            ctx.tblWORK_OPERATIONS.Add(op);

            op = new tblWORK_OPERATIONS() { Number = 23, Name = "Betriebliche Aktivitäten", Active = true, Deleted = false };
            AddInfo(string.Format("Tätigkeit: {0}, No: {1} ...", op.Name, op.Number));
            ctx.tblWORK_OPERATIONS.Add(op);

            ctx.SaveChangesWithoutNotify();
            AddInfo("Tätigkeiten erfolgreich erstellt.");
        }

        public void CreateProjects()
        {
            AddInfo("Projekte werden neu erstellt...");

            // First of next month: any day in May gives the first of June.
            DateTime demoDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(1);

            // Only this first project gets an end date; the others keep none.
            tblPROJECT pr = new tblPROJECT() { Number = 8566, Token = "PR A", Name = "Projekt A", Create = DateTime.Now, Enddate = demoDate };
            AddInfo(string.Format("Projekt: {0} / {1}, No: {2} ...", pr.Token, pr.Name, pr.Number));
            ctx.tblPROJECT.Add(pr);

            pr = new tblPROJECT() { Number = 100658, Token = "V-SaaS", Create = DateTime.Now, Name = "Vorprojekt SaaS" };
            AddInfo(string.Format("Projekt: {0} / {1}, No: {2} ...", pr.Token, pr.Name, pr.Number));
            ctx.tblPROJECT.Add(pr);

            pr = new tblPROJECT() { Number = 656, Token = "CeBIT", Create = DateTime.Now, Name = "Messe CeBIT" };
            AddInfo(string.Format("Projekt: {0} / {1}, No: {2} ...", pr.Token, pr.Name, pr.Number));
            ctx.tblPROJECT.Add(pr);

            pr = new tblPROJECT() { Number = 8352, Token = "NEU", Create = DateTime.Now, Name = "Neubau und Umzug" };
            AddInfo(string.Format("Projekt: {0} / {1}, No: {2} ...", pr.Token, pr.Name, pr.Number));
            ctx.tblPROJECT.Add(pr);

            pr = new tblPROJECT() { Number = 23, Token = "NFC", Create = DateTime.Now, Name = "RFID und NFC" };
            AddInfo(string.Format("Projekt: {0} / {1}, No: {2} ...", pr.Token, pr.Name, pr.Number));
            ctx.tblPROJECT.Add(pr);

            ctx.SaveChangesWithoutNotify();
            AddInfo("Projekte erfolgreich erstellt.");
        }

        public void CreateSurcharge()
        {
            AddInfo("Zeitzuschläge werden neu erstellt...");

            // Holiday surcharge of 150 percent calculated by days, with InTo and OutFrom set and a
            // four-hour PrefixSuffixTime.
            tblSURCHARGE su = new tblSURCHARGE()
            {
                Name = "Feiertagszuschlag",
                eType = (int)SurchargeType.Holiday,
                Percent = 150,
                eCalculationType = (int)SurchargeCalculationType.Days,
                InTo = true,
                OutFrom = true,
                PrefixSuffixTime = new TimeSpan(4, 0, 0)
            };
            AddInfo(string.Format("Zeitzuschlag: {0}...", su.Name));
            ctx.tblSURCHARGE.Add(su);

            // Weekday surcharge selected through WeekDayMask 65, at 125 percent by days and hours.
            su = new tblSURCHARGE()
            {
                Name = "Wochenendzuschlag",
                eType = (int)SurchargeType.Weekday,
                WeekDayMask = 65,
                Percent = 125,
                eCalculationType = (int)SurchargeCalculationType.DaysAndHours
            };
            AddInfo(string.Format("Zeitzuschlag: {0}...", su.Name));
            ctx.tblSURCHARGE.Add(su);

            // Weekday surcharge with WeekDayMask 62, 40 percent by hours.
            su = new tblSURCHARGE()
            {
                Name = "Spätarbeit",
                eType = (int)SurchargeType.Weekday,
                WeekDayMask = 62,
                Percent = 40,
                eCalculationType = (int)SurchargeCalculationType.Hours
            };
            AddInfo(string.Format("Zeitzuschlag: {0}...", su.Name));
            ctx.tblSURCHARGE.Add(su);

            // Fixed-date surcharge for 24 December of the current year from 20:00 to 00:00, 125
            // percent by hours.
            su = new tblSURCHARGE()
            {
                Name = "Heilig Abend",
                eType = (int)SurchargeType.SpecificDate,
                Day = new DateTime(DateTime.Now.Year, 12, 24),
                Percent = 125,
                From = new TimeSpan(20, 0, 0),
                To = new TimeSpan(0, 0, 0),
                eCalculationType = (int)SurchargeCalculationType.Hours
            };
            AddInfo(string.Format("Zeitzuschlag: {0}...", su.Name));
            ctx.tblSURCHARGE.Add(su);
            ctx.SaveChangesWithoutNotify();
            AddInfo("Zeitzuschläge erfolgreich erstellt.");
        }

        /// <summary>
        /// Generates clock bookings for every licensed employee from the first of the month two
        /// months back up to today. For each day a random value picks an absence kind, if its flag
        /// is on, or an ordinary working day with optional project bookings, and each person's
        /// bookings are saved in one batch.
        /// </summary>
        public void CreateBookings(ICollection<tblPROJECT> projects,
            ICollection<tblWORK_OPERATIONS> works,
            bool hol = true, bool ill = true, bool bw = true, bool time = true, bool med = true)
        {
            AddInfo("Demobuchungen werden erstellt...");

            DateTime startDemoDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-2);

            AddInfo(string.Format("Fixiertes Datum wird angepasst auf {0:dd.MM.yyyy}...", startDemoDate.AddDays(-1)));
            // Moves the close-date setting to the day before the demo period so the generated
            // bookings fall after it; it is saved before any booking is built. First throws if the
            // setting row is missing.
            tblSETTINGS s = ctx.tblSETTINGS.Where(setting => setting.Key == "timecard.trec.close.date").First();
            s.DateValue = startDemoDate.AddDays(-1);
            ctx.SaveChangesWithoutNotify();

            // hier müssen nur die tMitarbeiter geholt werden.
            ICollection<tblPERSON> persons = ctx.tblPERSON.Where(p => p.Id > 1 && ctx.tblEMPLOYEE.Any(e => e.refPerson == p.Id && e.UseEmployeeLicense == true)).ToList();

            AddInfo(string.Format("Buchungen für {0} Personen werden erstellt...", persons.Count));
            SubSystem subSystemId = SubSystem.TDCWIN;

            int counter = 1;
            foreach (tblPERSON p in persons)
            {
                this.bookings = new List<tblBOOKING>();

                DateTime demoDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-2);
                AddInfo(string.Format("{0} von {1}: Buchungen für {2} {3} werden erstellt...", counter++, persons.Count, p.Firstname, p.Surname));
                // Per person a 31 by 2 table of random values from 0 to 5, indexed by day of month
                // minus one; column 0 picks the kind of day and column 1 is passed on. The same
                // table serves every month, so the 10th of each month gets the same choice.
                Random r = new Random();
                int[,] rNo = new int[31, 2];
                for (int j = 0; j < 31; j++)
                {
                    rNo[j, 0] = r.Next(6);
                    rNo[j, 1] = r.Next(6);
                }

                // demoDate starts at midnight, so today is included because its midnight is
                // earlier than the current time.
                while (demoDate < DateTime.Now)
                {
                    if (rNo[1, 0] == 2 && (demoDate.DayOfWeek == DayOfWeek.Saturday || demoDate.DayOfWeek == DayOfWeek.Sunday))
                    {
                        demoDate = demoDate.AddDays(1);                        
                        continue;
                    }

                    int absence = 0;
                    // Value 2 gives a holiday, 3 illness, 4 short-term absence and 5 a time
                    // absence; each day has one value, so at most one of these branches can match.
                    if (hol && rNo[demoDate.Day - 1, 0] == 2)
                    {
                        absence = createAbsence(subSystemId, p, demoDate, AbsenceType.Holiday, rNo[demoDate.Day - 1, 1]);
                    }
                    if (ill && rNo[demoDate.Day - 1, 0] == 3)
                    {
                        absence = createAbsence(subSystemId, p, demoDate, AbsenceType.Illness, rNo[demoDate.Day - 1, 1]);
                    }
                    if (bw && rNo[demoDate.Day - 1, 0] == 4)
                    {
                        absence = createAbsence(subSystemId, p, demoDate, AbsenceType.ShortTerm, rNo[demoDate.Day - 1, 1]);
                    }
                    if (time && rNo[demoDate.Day - 1, 0] == 5)
                    {
                        absence = createAbsence(subSystemId, p, demoDate, AbsenceType.Time, rNo[demoDate.Day - 1, 1]);
                    }
                    if (med && rNo[demoDate.Day - 1, 0] == 6)
                    {
                        absence = createAbsence(subSystemId, p, demoDate, AbsenceType.Arzt, rNo[demoDate.Day - 1, 1]);
                    }


                    // A working day is built only when no absence was created for this date.
                    if (absence == 0)
                    {
                        createAt(subSystemId, p, demoDate, absence, rNo[demoDate.Day - 1, 0],
                                rNo[demoDate.Day - 1, 1], projects, works);
                    }

                    demoDate = demoDate.AddDays(1);
                };
                // Each person's bookings are saved together before the next person starts.
                ctx.tblBOOKING.AddRange(bookings);
                ctx.SaveChangesWithoutNotify();
            }

        }

        /// <summary>
        /// Adds a day-long absence booking at midnight, using the first absence row of the
        /// requested type. When a new random draw from 0 to 5 equals randomNo2, about one time in
        /// six, it adds a second absence of type Time one second later and returns 2 with the first
        /// booking left at InvalidEnd; otherwise it marks the first booking ValidEnd and returns 1.
        /// </summary>
        private int createAbsence(SubSystem subSystem, tblPERSON person, DateTime from, AbsenceType type, int randomNo2)
        {
            tblABSENCE absence = ctx.tblABSENCE.Where(s => s.eType == (int)type).First();

            tblBOOKING b1 = new tblBOOKING() { eSubSystem = (int)subSystem, tblPERSON = person, eType = (int)BookingType.Absence, BookingTime = from.Date };
            tblABSENCE_BOOKING ab = new tblABSENCE_BOOKING() { eDurationState = (int)SburEdType.InvalidEnd, tblABSENCE = absence };
            b1.tblABSENCE_BOOKING.Add(ab);
            bookings.Add(b1);

            Random r = new Random();
            if (r.Next(6) == randomNo2)
            {
                absence = ctx.tblABSENCE.Where(s => s.eType == (int)AbsenceType.Time).First();
                // One second later than the first absence, so the two bookings get different
                // times.
                tblBOOKING b3 = new tblBOOKING() { eSubSystem = (int)subSystem, tblPERSON = person, eType = (int)BookingType.Absence, BookingTime = from.Date.AddSeconds(1) };
                tblABSENCE_BOOKING ab2 = new tblABSENCE_BOOKING() { eDurationState = (int)SburEdType.InvalidEnd, tblABSENCE = absence };
                b3.tblABSENCE_BOOKING.Add(ab2);
                bookings.Add(b3);
                return 2;


            }
            ab.eDurationState = (int)SburEdType.ValidEnd;
            return 1;
        }

        /// <summary>
        /// Builds one working day: a coming booking between 06:00 and 07:00, a project start five
        /// minutes later when projects are given, an optional lunch break, and leaving between
        /// 16:00 and 18:00. An absExists value of 2 suppresses the whole day.
        /// </summary>
        private void createAt(SubSystem subSystem, tblPERSON person, DateTime from, int absExists, int randomNo1, int randomNo2,
            ICollection<tblPROJECT> projects,
            ICollection<tblWORK_OPERATIONS> works)
        {
            if (absExists == 2)
            {
                // mehr als eine Abwesenheit lassen wir nicht zu.
                return;
            }

            tblBOOKING commingBooking = new tblBOOKING() { eSubSystem = (int)subSystem, tblPERSON = person, eType = (int)BookingType.Comming, BookingTime = GetRandom(from, 6, 7) };
            bookings.Add(commingBooking);

            tblPROJECT_BOOKING pb = null;

            if (projects != null && projects.Count > 0)
            {
                // projekt begin  
                tblBOOKING pBB = new tblBOOKING() { eSubSystem = (int)subSystem, tblPERSON = person, eType = (int)BookingType.ProjectRecording, BookingTime = commingBooking.BookingTime.AddMinutes(5) };

                pb = new tblPROJECT_BOOKING()
                {
                    Begin = true
                };

                pb.tblPROJECT = GetRandomProject(projects);
                if (works != null && works.Count > 0)
                {
                    pb.tblWORK_OPERATIONS = GetRandomWorkOperation(works);
                }
                pBB.tblPROJECT_BOOKING.Add(pb);
                bookings.Add(pBB);
            }

            // A break is booked only when column 0 is greater than column 1, e.g. 4 and 1 gives a
            // break, while equal values give none.
            if (randomNo1 > randomNo2)
            {
                tblBOOKING breakBooking = new tblBOOKING() { eSubSystem = (int)subSystem, tblPERSON = person, eType = (int)BookingType.Leaving, BookingTime = GetRandom(from, 11, 12) };
                bookings.Add(breakBooking);

                tblBOOKING breakEndBooking = new tblBOOKING() { eSubSystem = (int)subSystem, tblPERSON = person, eType = (int)BookingType.Comming, BookingTime = GetRandom(from, 12, 13) };
                bookings.Add(breakEndBooking);

                if (pb != null && works != null)
                {
                    // After the break a new project start is booked five minutes after returning,
                    // so project time resumes.
                    tblBOOKING pBB = new tblBOOKING() { eSubSystem = (int)subSystem, tblPERSON = person, eType = (int)BookingType.ProjectRecording, BookingTime = breakEndBooking.BookingTime.AddMinutes(5) };

                    var tpb = new tblPROJECT_BOOKING()
                    {
                        Begin = true
                    };

                    tpb.tblPROJECT = GetRandomProject(projects);
                    if (works != null && works.Count > 0)
                    {
                        tpb.tblWORK_OPERATIONS = GetRandomWorkOperation(works);
                    }
                    pBB.tblPROJECT_BOOKING.Add(tpb);
                    bookings.Add(pBB);
                }
            }


            tblBOOKING leavingBooking = new tblBOOKING() { eSubSystem = (int)subSystem, tblPERSON = person, eType = (int)BookingType.Leaving, BookingTime = GetRandom(from, 16, 18) };
            bookings.Add(leavingBooking);
        }

        /// <summary>
        /// Returns a random second-precise time on the given date from hFrom up to but not
        /// including hTo hours. Example: 6 and 7 give 21600 plus Next(3600), which is 0 to 3599, so
        /// 06:00:00 to 06:59:59.
        /// </summary>
        private DateTime GetRandom(DateTime date, int hFrom, int hTo)
        {
            Random r = new Random();
            int fromInSeconds = hFrom * 60 * 60;
            int toInSeconds = hTo * 60 * 60;

            int randomNumberInSeconds = fromInSeconds + r.Next(toInSeconds - fromInSeconds);

            return date.Date.AddSeconds(randomNumberInSeconds);
        }

        /// <summary>
        /// Picks an index from 0 to Count minus 1; with an empty collection ElementAt throws, so
        /// callers pass projects only after checking Count above zero.
        /// </summary>
        private tblPROJECT GetRandomProject(ICollection<tblPROJECT> projects)
        {
            Random r = new Random();
            int randomNumber = Math.Abs(r.Next(projects.Count));

            return projects.ElementAt(randomNumber);

        }
        /// <summary>
        /// Same pick as GetRandomProject; callers check works.Count above zero before calling.
        /// </summary>
        private tblWORK_OPERATIONS GetRandomWorkOperation(ICollection<tblWORK_OPERATIONS> works)
        {
            Random r = new Random();
            int randomNumber = Math.Abs(r.Next(works.Count));

            return works.ElementAt(randomNumber);
        }
    }
}
