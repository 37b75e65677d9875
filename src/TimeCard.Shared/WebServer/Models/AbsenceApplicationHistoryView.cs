/*
 * Builds the change history of one absence application as display rows. GetAbsAppsHistory first
 * finds the person the application belongs to and checks whether the caller may see it. If so, it
 * joins each history entry with its detail record, sorts the entries newest first, and turns each
 * one into a row of preformatted strings. The private helpers supply the texts for actions,
 * weekday sets and person names. Each person-name or deputy lookup runs its own query, so every
 * row adds up to three person queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.WebServer.Data.Models;
using Brabenia.TimeCard.AbsenceApplication;

namespace Brabenia.TimeCard.WebServer.Models
{
    /// <summary>
    /// Serves both as the row type and as the builder of rows. GetAbsAppsHistory reads no instance
    /// state, so any instance can call it.
    /// </summary>
    public class AbsenceApplicationHistoryView
    {
        /// <summary>
        /// Set to the application id on every row, not to a history entry id.
        /// </summary>
        public int HAbsAppId { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Holds a ready-formatted day.month.year hour:minute:second string, so callers cannot sort
        /// by it as a date.
        /// </summary>
        public string Date { get; set; }
        public string PersonName { get; set; }
        public string Action { get; set; }
        public string Period { get; set; }
        public string DetailsTyp { get; set; }
        /// <summary>
        /// Holds text built by GetWeekdayMaskText, not the raw bit mask.
        /// </summary>
        public string Weekdays { get; set; }

        /// <summary>
        /// Returns an empty list both when the caller may not see the application and when it has
        /// no history, so callers cannot tell these cases apart.
        /// </summary>
        public List<AbsenceApplicationHistoryView> GetAbsAppsHistory(TIMECARDEntities entity, int AbsAppId,  int supervisorId, List<int> persons)
        {
            List<AbsenceApplicationHistoryView> listAbsAppHistoryView = new List<AbsenceApplicationHistoryView>();
            // If no application has this id, FirstOrDefault gives 0, and the access check below
            // runs against person 0.
            int refPersonAbsApp = entity.tblABSAPP.Where(t => t.Id == AbsAppId).Select(t => t.refPerson).FirstOrDefault();
            // Problem: Wenn ein Vertretter einen Abwesenheit erzeugt, dann hat der User sich der Vertretung ausgetragen = SPV "null", dann gibt es für den User 
            // kein HTA-Treffer und die findet keine SPVs. Datensatz von tblABSAPP ist aber der PG der Person (refPerson). Deswegen gerechnet: Wenn der bearbeitete User betrifft
            // dann immer returns true.
            bool isListedPerson = persons.Contains(refPersonAbsApp);
            // Access is granted if the caller supervises the owner, is the owner, has a supervisor
            // id of 1, or the owner is in the passed persons list.
            if (DbHelper.IsSupervisorOf(entity, refPersonAbsApp, supervisorId, new List<byte>(), out _) || refPersonAbsApp == supervisorId || supervisorId == 1 || isListedPerson)
            {
                // This is an inner join, so a history entry whose detail id has no matching
                // details row does not appear.
                var query = from absHistory in entity.tblABSAPP_HISTORY
                            join absDetails in entity.tblABSAPP_DETAILS on absHistory.refAbsAppDetails equals absDetails.Id
                            where absHistory.refAbsApp == AbsAppId
                            select new
                            {
                                detailTyp    = absDetails.eType,
                                personId     = absHistory.refPerson,
                                action       = absHistory.eActionType,
                                date         = absHistory.ActionTime,
                                refDeputy    = absHistory.refDeputy,
                                comment      = absHistory.Description,
                                Begin        = absDetails.Begin,
                                End          = absDetails.End,
                                WeekDayMask  = absDetails.WeekDayMask,
                                CalcOnLeisureTime = absDetails.CalcOnLeisureTime
                            };

                // Sorting happens in the query, so rows come out newest action first.
                foreach (var x in query.OrderByDescending(x => x.date))
                {
                    AbsenceApplicationHistoryView ah = new AbsenceApplicationHistoryView
                    {
                        DetailsTyp = GetTypAsString(x.detailTyp),
                        HAbsAppId = AbsAppId,
                        Action = GetHistoryAction(x.action),
                        Description = x.comment,
                        Date = x.date.ToString("dd.MM.yyyy HH:mm:ss"),
                        Weekdays = GetWeekdayMaskText(x.WeekDayMask, x.CalcOnLeisureTime),
                        Period = (x.Begin == x.End ? x.Begin.ToString("dd.MM.yyyy") : x.Begin.ToString("dd.MM.yyyy") + " - " + x.End.ToString("dd.MM.yyyy"))
                    };

                    // With a deputy, the text is the actor's name, then a deputy phrase whose
                    // wording depends on the actor's sex, then the deputy's name.
                    if (x.refDeputy.HasValue)
                    {
                        // GetPersonDeputy gets the acting person's id, not the deputy's id,
                        // because the phrase describes the actor.
                        ah.PersonName = GetPersonName(x.personId, entity) + " " + GetPersonDeputy(x.personId, entity) + " " + GetPersonName(x.refDeputy, entity);
                    }
                    else
                    {
                        ah.PersonName = GetPersonName(x.personId, entity);
                    }

                    listAbsAppHistoryView.Add(ah);
                }
            }

            return listAbsAppHistoryView;
        }

        /// <summary>
        /// Bits 0x01 to 0x40 map in turn to WeekdaySo, Mo, Tu, We, Th, Fr and Sa, and any higher
        /// bits are ignored. For example, mask 0x22 with calcOnLeisureTime false gives WeekdayMo +
        /// "," + WeekdayFr + " (" + OnlyWorkingDays + ")".
        /// </summary>
        private string GetWeekdayMaskText(int weekdayMask, bool calcOnLeisureTime)
        {
            // 127 has all seven day bits set. Only in that case, and only when leisure time is not
            // counted, is the single AllWorkingDays text returned without a suffix.
            if (weekdayMask == 127 && !calcOnLeisureTime)
            {
                return Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.AllWorkingDays;
            }

            string weekday = string.Empty;
            if ((weekdayMask & 0x01) != 0) 
            {
                // The comma goes before the second and later days only, so there is no leading
                // comma. The same check repeats for each bit below.
                if (weekday.Length > 0) 
                {
                    weekday = weekday + ","; 
                }
                weekday = weekday + Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.WeekdaySo;
            }
            if ((weekdayMask & 0x02) != 0) 
            {
                if (weekday.Length > 0) 
                {
                    weekday = weekday + ","; 
                }
                weekday = weekday + Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.WeekdayMo;
            }
            if ((weekdayMask & 0x04) != 0) 
            {
                if (weekday.Length > 0) 
                {
                    weekday = weekday + ","; 
                }
                weekday = weekday + Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.WeekdayTu;
            }
            if ((weekdayMask & 0x08) != 0) 
            {
                if (weekday.Length > 0) 
                {
                    weekday = weekday + ","; 
                }
                weekday = weekday + Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.WeekdayWe;
            }
            if ((weekdayMask & 0x10) != 0) 
            {
                if (weekday.Length > 0) 
                {
                    weekday = weekday + ","; 
                }
                weekday = weekday + Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.WeekdayTh;
            }
            if ((weekdayMask & 0x20) != 0) 
            {
                if (weekday.Length > 0) 
                {
                    weekday = weekday + ","; 
                }
                weekday = weekday + Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.WeekdayFr;
            }
            if ((weekdayMask & 0x40) != 0) 
            {
                if (weekday.Length > 0) 
                {
                    weekday = weekday + ","; 
                }
                weekday = weekday + Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.WeekdaySa;
            }

            // The suffix is always added. A mask of 0 therefore returns just a space and the
            // bracketed suffix.
            if (calcOnLeisureTime)
            {
                weekday = weekday + " (" + Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.DaysOff + ")";
            }
            else
            {
                weekday = weekday + " (" + Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.OnlyWorkingDays + ")";
            }

            return weekday;
        }

        /// <summary>
        /// When no person row matches, the result falls back to the RetiredEmployee text.
        /// </summary>
        private string GetPersonName(int? id, TIMECARDEntities entity) 
        {
            var person = entity.tblPERSON.Where(t => t.Id == id).FirstOrDefault();
            string name = Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.RetiredEmployee;

            if (person != null)
            {
                if (string.IsNullOrEmpty(person.NamePrefix))
                {
                    // Trim removes only the outer spaces left by an empty Title or Surname. An
                    // empty middle part still leaves a double space.
                    name = (person.Title + " " + person.Firstname + " " + person.Surname).Trim();
                }
                else
                {
                    name = (person.Title + " " + person.Firstname + " " + person.NamePrefix + " " + person.Surname).Trim();
                }
            }

            return name;
        }

        /// <summary>
        /// A Sex value of 0 selects AsDeputyOfF. Any other value, a null Sex, or a missing person
        /// gives AsDeputyOfM.
        /// </summary>
        private string GetPersonDeputy(int? id, TIMECARDEntities entity)
        {
            var person = entity.tblPERSON.Where(t => t.Id == id).FirstOrDefault();
            string deputyText = Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.AsDeputyOfM;
            if (person != null)
            {
                if (person.Sex.HasValue)
                {
                    if (person.Sex.Value == 0)
                    {
                        deputyText = Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.AsDeputyOfF;
                    }
                    else
                    {
                        deputyText = Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.AsDeputyOfM;
                    }
                }
                else
                {
                    deputyText = Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.AsDeputyOfM;
                }
            }

            return deputyText;
        }

        /// <summary>
        /// Codes 1 to 6 map to created, changed, rejected, approved, canceled and ResetQueue. Null
        /// and any other code give the unknown text.
        /// </summary>
        private string GetHistoryAction(int? id) 
        {
            string action = "";
            if (id.HasValue)
            {
                switch(id.Value) 
                {
                    case 4: 
                        action = Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.approved;
                        break;
                    case 5: 
                        action = Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.canceled;
                        break;
                    case 1: 
                        action = Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.created;
                        break;
                    case 2: 
                        action = Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.changed;
                        break;
                    case 3: 
                        action = Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.rejected;
                        break;
                    case 6: 
                        action = Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.ResetQueue;
                        break;
                    default:
                        action = Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.unknown;
                        break;
                }
            }
            else
            {
                action = Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.unknown;
            }
            return action;
        }

        /// <summary>
        /// Public and static, so callers can get the type text without a view instance. Values
        /// outside the three AbsAppTyp cases give the unknown text.
        /// </summary>
        public static string GetTypAsString(int detailsTyp) 
        {
            string type = string.Empty;
            switch(detailsTyp) 
            {
                case (int)AbsAppTyp.AbsAppNew: 
                    type = Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.Request;
                break;
                case (int)AbsAppTyp.AbsAppChanged: 
                    type = Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.ChangeRequestTpye;
                break;
                case (int)AbsAppTyp.AbsAppCanceled: 
                    type = Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.CancelRequestType;
                break;
                default:
                    type = Brabenia.TimeCard.AbsenceApplication.AbsenceApplication.unknown;
                break;
            };
            return type;
        }
    }
}
