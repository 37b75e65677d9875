using Brabenia.TimeCard.EntityFramework;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.Linq;

namespace Brabenia.TimeCard.TcEntity.Helper
{
    /// <summary>
    /// Hilfsfunktionen für ein Entity Framework DbContext.
    /// </summary>
    public class DbExtension
    {
        /// <summary>
        /// Permanente oder aktuelle Person des Timecards aus dem viewLoginData-Eintrag
        /// </summary>
        /// <param name="timecardDB"></param>
        /// <returns></returns>
        public static String GetCurrentPersonName(TIMECARDEntities timecardDB)
        {
            // Stays empty when viewLOGINDATA has no row, so callers get an empty string rather
            // than null.
            String result = String.Empty;

            // Only the first row of viewLOGINDATA is read; the view is expected to hold the login
            // of the current session.
            viewLOGINDATA loginData = timecardDB.viewLOGINDATA.AsNoTracking().FirstOrDefault();

            if (loginData != null)
            {
                tblPERSON person = timecardDB.tblPERSON.AsNoTracking().FirstOrDefault(t => t.Id == loginData.PersonId);

                // A login row whose PersonId matches no person yields this fixed name instead of
                // an empty string.
                if (person == null)
                    return "James Bond";

                // Trim removes the leading blank left when Title is empty, e.g. "" + " " + "Anna"
                // + " " + "Berg" gives "Anna Berg".
                if (string.IsNullOrEmpty(person.NamePrefix))
                    result = (person.Title + " " + person.Firstname + " " + person.Surname).Trim();
                else
                    result = (person.Title + " " + person.Firstname + " " + person.NamePrefix + " " + person.Surname).Trim();

                // With a deputy set, the text reads "<login person> für <deputy person>".
                if (loginData.PersonDeputyId != null)
                {
                    result += " für ";
                    // Unlike the login person, a missing deputy row is not checked for null here.
                    tblPERSON deputyPerson = timecardDB.tblPERSON.AsNoTracking().FirstOrDefault(t => t.Id == loginData.PersonDeputyId.Value);

                    if (string.IsNullOrEmpty(deputyPerson.NamePrefix))
                        result += (deputyPerson.Title + " " + deputyPerson.Firstname + " " + deputyPerson.Surname).Trim();
                    else
                        result += (deputyPerson.Title + " " + deputyPerson.Firstname + " " + deputyPerson.NamePrefix + " " + deputyPerson.Surname).Trim();
                }
            }

            // Final Trim covers the case where every name part was empty.
            return result.Trim();
        }

        

        /// <summary>
        /// Permanente oder aktuelle Person der Timecards aus dem viewLoginData-Eintrag
        /// </summary>
        /// <param name="timecardDB"></param>
        /// <returns></returns>
        public static Int32 GetCurrentPersonId(TIMECARDEntities timecardDB)
        {
            // Same single-row view as GetCurrentPersonName, but here the deputy wins: the id
            // returned is the person being acted for.
            viewLOGINDATA loginData = timecardDB.viewLOGINDATA.AsNoTracking().FirstOrDefault();

            if (loginData != null)
            {
                if (loginData.PersonDeputyId != null)
                    return loginData.PersonDeputyId.Value;

                return loginData.PersonId;
            }

            // -1 means no login row; no person has this id, so queries filtered by it match
            // nothing.
            return -1;
        }

        /// <summary>
        /// liefert den Arbeitsbereich des Mitarbeiters (erste Org.Einheit, die als Arbeitsbereich gekennzeichnet ist, wenn mehr als eine)
        /// </summary>
        /// <param name="timecardDB"></param>
        /// <param name="personId"></param>
        /// <param name="date">das Datum, für das der Arbeitsbereich zutreffen soll oder DateTime.Mindate</param>
        /// <param name="department">out - der Name des Arbeitsbereiches</param>
        /// <returns></returns>
        public static Int32 GetDepartment(TIMECARDEntities timecardDB, Int32 personId, DateTime date, out String department)
        {
            // Only non-leader, non-default memberships of department groups valid on the date
            // count; with several matches, which one FirstOrDefault picks is not fixed by any
            // ordering.
            var department_groups = timecardDB.ltblPERSON_GROUPS.Where(s => s.refPerson == personId && s.tblGROUP.Department && !s.Leader && !s.IsDefault
                && s.ValidFrom <= date && (!s.ValidTo.HasValue || s.ValidTo.Value >= date)).FirstOrDefault();

            if (department_groups != null)
            {
                department = department_groups.tblGROUP.Name;
                return department_groups.refGroup;
            }

            // "-" and -1 signal that no department is valid on the date.
            department = "-";
            return -1;

        }

        /// <summary>
        /// liefert ein Trec-Profile für den zuländigen Soll Plan einer Person für einen Tag
        /// </summary>
        /// <param name="tc">TC-DB-Kontext</param>
        /// <param name="person">gesuchte Person</param>
        /// <param name="date">das Datum, für das der Soll-Plan zutreffen soll</param>
        /// <returns>gefundenes Trec Profil (gültig, persönlich vor grp) oder null</returns>
        public static tblTREC_PROFILE GetTRecProfile(TIMECARDEntities tc, tblPERSON person, DateTime date)
        {
            // Lookup order is personal profile for the date, then group profile for the date, then
            // a personal profile valid only in the future; the first hit wins.
            var tRecProfile = tc.GetPersonalTrecProfileFirstOrDefault(person, date);   //das persönliche Trec Profil

            if (tRecProfile == null)                                    //kein pers TrecProf=> Gruppen TProf prüfen
            {
                tRecProfile = tc.GetGroupTrecProfileFirstOrDefault(person, date);

                if (tRecProfile == null)                                //kein Gruppen TProf=> irgedwann pers Tprof prüfen
                {
                    // Fallback so a person whose profile starts later still gets one instead of
                    // null.
                    tRecProfile = tc.GetPersonalTrecProfileForFutureFirstOrDefault(person);
                    if (tRecProfile == null)
                        return null;     //für diesen User kein aktuelles TrecProfile gefunden
                    else
                        return tRecProfile;
                }
                else
                    return tRecProfile;
            }
            else
                return tRecProfile;
        }

        /// <summary>
        /// bestimmt die Liste der Personen, die für diesen Benutzer angezeigt werden
        /// - Month am Zuordnung Ltbl_Person_Group, parameter
        /// - außer eigene, die bei der Person im Trec angegeben sind
        /// </summary>
        /// <param name="timecardDB"></param>
        /// <param name="selfEntries">eigene Zeiterfassung einbeziehen</param>
        /// <param name="inferiorEntries">untergeordnete Zeiterfassung einbeziehen</param>
        /// <param name="showDeletedPersons">gelöschte Personen mit einbeziehen</param>
        /// <returns></returns>
        public static List<Int32> GetAllowedPersons(TIMECARDEntities timecardDB, Boolean selfEntries, Boolean inferiorEntries, bool showDeletedPersons = false, Int32? pId = null)
        {
            DateTime today = DateTime.Today;

            List<Int32> personIds = new List<Int32>();

            // Without pId the current login id is used, which is the deputy's id when one is set.
            Int32 personId = pId == null ? DbExtension.GetCurrentPersonId(timecardDB) : pId.Value;

            // With neither flag set, every person is returned (deleted ones only if requested),
            // not an empty list.
            if (!selfEntries && !inferiorEntries)
                personIds = timecardDB.tblPERSON.Where(t => !t.Deleted || showDeletedPersons).AsNoTracking().Select(t => t.Id).ToList();
            else
            {
                if (selfEntries)
                    personIds.Add(personId);    //eigene Zeiten

                if(inferiorEntries)
                {
                    //    //vorgesetzte Gruppen betrachten und als verknüpft markieren
                    var groups = timecardDB.ltblPERSON_GROUPS.AsNoTracking().Where(t => t.refPerson == personId
                                        && t.Leader && !t.IsDefault
                                        && t.ValidFrom <= today && (!t.ValidTo.HasValue || t.ValidTo.Value >= today)).Select(t => t.refGroup);

                    //    //undurch die Gruppen inferioren Personen
                    foreach (int group in groups)
                    {
                        //und alle untergeordneten Mitarbeiter hinzufügen
                        foreach (int p in timecardDB.ltblPERSON_GROUPS.AsNoTracking().Where(t => t.refGroup == group && !t.Leader && !t.IsDefault
                                        && t.ValidFrom <= today && (!t.ValidTo.HasValue || t.ValidTo.Value >= today)).Select(t => t.refPerson))
                        {
                            // Each staff member is checked against tblPERSON so deleted persons
                            // are left out unless showDeletedPersons is set.
                            if (timecardDB.tblPERSON.Any(t => t.Id == p && (!t.Deleted || showDeletedPersons)))
                            {
                                if (!personIds.Contains(p))
                                    personIds.Add(p);
                            }
                        }
                    }

                    // Profiles the person supervises directly; profiles supervised by the led
                    // groups are merged in below without duplicates.
                    var trecProfsFromGroups = timecardDB.tblSUPERVISOR.AsNoTracking().Where(t => t.refPerson == personId).Select(t => t.refTrecProfile).ToList();

                    foreach (int group in groups)
                    {
                        foreach (var trec_profile in timecardDB.tblSUPERVISOR.AsNoTracking().Where(t => t.refGroup == group).Select(t => t.refTrecProfile))
                        {
                            // Value is read unchecked, so a tblSUPERVISOR row for a group must
                            // carry a refTrecProfile.
                            if (!trecProfsFromGroups.Contains(trec_profile.Value))
                                trecProfsFromGroups.Add(trec_profile.Value);
                        }
                    }


                    foreach (int trec_profile in trecProfsFromGroups)
                    {
                        var profile = timecardDB.tblTREC_PROFILE.AsNoTracking().FirstOrDefault(t => t.Id == trec_profile);

                        if (profile != null)
                        {
                            if (profile.refPerson != null)
                            {
                                if (timecardDB.tblPERSON.Any(t => t.Id == profile.refPerson.Value && (!t.Deleted || showDeletedPersons)))
                                {
                                    if (!personIds.Contains(profile.refPerson.Value))
                                        personIds.Add(profile.refPerson.Value);
                                }
                            }

                            if (profile.refGroup != null)
                            {
                                // Unlike the leader scan above, membership validity dates and
                                // IsDefault are not checked here.
                                foreach (int p in timecardDB.ltblPERSON_GROUPS.AsNoTracking().Where(t => t.refGroup == profile.refGroup.Value && !t.Leader).Select(t=> t.refPerson))
                                {
                                    if (timecardDB.tblPERSON.Any(t => t.Id == p && (!t.Deleted || showDeletedPersons)))
                                    {
                                        // Group members that own any personal profile are skipped;
                                        // they appear only through their own profile.
                                        if (!timecardDB.tblTREC_PROFILE.Any(t => t.refPerson == p) && !personIds.Contains(p))
                                            personIds.Add(p);
                                    }
                                }
                            }
                        }
                    }


                }
            }

            // Order is self first, then staff in the order found; the list never holds duplicates.
            return personIds;
        }

        /// <summary>
        /// Texte für den Übersichtsbereich der R_ÜB-Meldungen bilden
        /// </summary>
        /// <param name="t1"></param>
        /// <param name="t2"></param>
        /// <returns></returns>
        public static String GetRangeText(DateTime t1, DateTime t2)
        {
            // Both ends count, so 1 Jan to 31 Dec 2023 is 365 days and 1 to 31 Mar is 31.
            Double length = (t2 - t1).TotalDays + 1;

            // Thresholds leave room for month and leap-year lengths: over 370 days gets no label,
            // 361 to 370 the year, 171 to 360 a half year, 81 to 170 a quarter, 26 to 80 a month,
            // 7 to 25 a week, fewer nothing.
            if (length > 370)
                return String.Empty;
            else if (length > 360)
                return t1.Year.ToString();
            else if (length > 170)
                return ((t1.Month - 1) / 6 + 1).ToString() + ".Halbjahr " + t1.Year.ToString();
            else if (length > 80)
                return ((t1.Month - 1) / 3 + 1).ToString() + ".Quartal " + t1.Year.ToString();
            else if (length > 25)
                return t1.ToString("MMMM yyyy", CultureInfo.CurrentCulture);
            else if (length > 6)
            {
                CultureInfo ci = CultureInfo.CurrentCulture;

                // Week number follows the current culture's week rule and first weekday, so it can
                // differ between cultures.
                Int32 calendarWeek = ci.Calendar.GetWeekOfYear(t1, ci.DateTimeFormat.CalendarWeekRule, ci.DateTimeFormat.FirstDayOfWeek);

                return "KW " + calendarWeek.ToString();
            }
            else
                return String.Empty;
        }

        /// <summary>
        /// liefert die interne Nr des Feiertagsprofiles, das als Standard in den Verwaltungseinstellungen defin. wird
        /// </summary>
        /// <param name="timecardDB"></param>
        /// <returns></returns>
        public static Int32 GetDefaultHolidayProfile(TIMECARDEntities timecardDB)
        {
            // First throws if viewSettingsKeyname has no row.
            String keyDefaultHolidayProfile = timecardDB.viewSettingsKeyname.Select(t => t.KeyDefaultHolidayProfile).First();

            Int32? defaultHolidayProfile = timecardDB.tblSETTINGS.Where(t => t.Key == keyDefaultHolidayProfile).Select(t => t.IntValue).FirstOrDefault();

            // A missing, null or non-positive setting falls back to profile 1.
            if (defaultHolidayProfile != null && defaultHolidayProfile > 0)
                return defaultHolidayProfile.Value;
            else
                return (Int32)1;
        }
                
        /// <summary>
        /// das letzte, zumindest angelegt gewesene, aktuelle Sollzeitmodell dieser Person- ermittelt
        /// </summary>
        /// <param name="db"></param>
        /// <param name="refTRecProfile"></param>
        /// <param name="day"></param>
        /// <param name="scheduleNo"></param>
        /// <returns></returns>
        public static tblSCHEDULE GetLastCreatedSchedule(TIMECARDEntities db, Int32 refTRecProfile, DateTime day, Int32 scheduleNo)
        {
            // Among schedules valid on the day, the most recently created one wins.
            return db.tblSCHEDULE.AsNoTracking().Where(t => t.refTRecProfile == refTRecProfile && t.eScheduleTask == scheduleNo &&
                t.ValidFrom <= day && (t.ValidTo == null || t.ValidTo.Value >= day)).OrderByDescending(t => t.Created).FirstOrDefault();
        }

        /// <summary>
        /// liefert das Intervall der möglichen Buchungszeiten der Person an einem Kalendertag zurück (Uhrzzeitangaben)
        /// </summary>
        /// <param name="personId">interne Nr der Person</param>
        /// /// <param name="dt">das Datum der Modifizierung</param>
        public static void GetBookingTimeLimits(TIMECARDEntities timecardDB, Int32 personId, DateTime dt, out DateTime limitStart, out DateTime limitEnd)
        {
            // Default window is the whole calendar day, midnight to midnight; it is kept if no
            // person, profile or schedule is found.
            DateTime date = dt.Date;
            limitStart = date;
            limitEnd = date.AddDays(1);

            tblPERSON person = timecardDB.tblPERSON.AsNoTracking().FirstOrDefault(t => t.Id == personId);     //Benutzer

            if (person == null)
                return;

            var tRecProfile = GetTRecProfile(timecardDB, person, date);

            if (tRecProfile == null)
                return;

            Int32 begin = 0;

            // The last argument is the schedule task number; 1 is used for every lookup here.
            tblSCHEDULE sPlan = GetLastCreatedSchedule(timecardDB, tRecProfile.Id, date, 1);    //aktuelles SPlan dieser Person ermitteln - evt 1. 

            if (sPlan != null)                                                 //SPlan für Person gefunden
            {
                tblWORKING_PROFILE workingProfile = sPlan.tblWORKING_PROFILE.FirstOrDefault(); //1 WorkingProfile

                if (workingProfile != null)
                {
                    // BeginAddHours shifts the booking start by whole hours from midnight.
                    begin = workingProfile.BeginAddHours;

                    // With no offset today, the previous day's schedule can pull the start back,
                    // since its times begin on the day before.
                    if (begin == 0)                                         //0 Resturlaub?
                    {
                        sPlan = GetLastCreatedSchedule(timecardDB, tRecProfile.Id, date.AddDays(-1), 1);    //letztes SPlan am Vortag

                        if (sPlan != null)                                  //Vortag gefunden
                        {
                            tblWORKING_PROFILE previousProfile = sPlan.tblWORKING_PROFILE.FirstOrDefault(); //letztes WP
                            if (previousProfile != null)
                            {
                                Int32 begin2 = previousProfile.BeginAddHours;      //wieviel StuNacht 

                                // E.g. a previous-day offset of 10 gives begin 6, so booking
                                // starts at 06:00.
                                if (begin2 > 4)
                                    begin = begin2 - 4;       //Zeiten starten schon am Vortag
                            }
                        }

                    }

                    limitStart = limitStart.AddHours(begin);    //praktische BuStart als Zeit
                    // begin is reset to today's own offset, which the end calculation below refers
                    // to.
                    begin = workingProfile.BeginAddHours;
                }
            }

            // The end is taken from the next day's schedule: its offset extends the window past
            // midnight, e.g. 4 gives an end of 04:00 next day.
            sPlan = GetLastCreatedSchedule(timecardDB, tRecProfile.Id, date.AddDays(1), 1);    //letztes SPlan am Folgetag 

            if (sPlan != null)                                     //Folgetag gefunden
            {
                tblWORKING_PROFILE workingProfile = sPlan.tblWORKING_PROFILE.FirstOrDefault();  //1. WP

                if (workingProfile != null)
                {
                    Int32 end = workingProfile.BeginAddHours;

                    if (end == 0 && end < begin - 4)    //Urlaub am Folgetag 
                        end = begin - 4;

                    limitEnd = limitEnd.AddHours(end);
                }
            }
        }
    }
}
