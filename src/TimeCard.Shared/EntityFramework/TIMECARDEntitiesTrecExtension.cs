using System;
using System.Linq;

using Newtonsoft.Json;

using NLog;
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
    /// <summary>
    /// Query helpers that find recording profiles that are personal, future or group-based. Where
    /// several rows match, the highest Id wins.
    /// </summary>
    public static class TIMECARDEntitiesTrecExtension
    {
        /// <summary>
        /// Liefer das personenspezifische TRec-Profil in einer Datenbank-Abfrage.
        /// </summary>
        public static IQueryable<tblTREC_PROFILE> GetPersonalTrecProfile(this IQueryable<tblTREC_PROFILE> dbset, tblPERSON person, DateTime date)
        {
            // Matches when ValidFrom <= date <= ValidTo, and a null ValidTo counts as open-ended.
            // Descending Id makes FirstOrDefault return the most recently inserted match.
            return dbset
                          .Where(t => t.refPerson == person.Id &&
                                      t.ValidFrom <= date &&
                                      (t.ValidTo == null || t.ValidTo.Value >= date))
                          .OrderByDescending(t => t.Id);
        }

        /// <summary>
        /// Liefer das personenspezifische TRec-Profil für den angegeben Tag zurück. Wenn kein Profil gefunden wird wird null zurück geliefert.
        /// </summary>
        public static tblTREC_PROFILE GetPersonalTrecProfileFirstOrDefault(this IQueryable<tblTREC_PROFILE> dbset, tblPERSON person, DateTime date)
        {
            var query = GetPersonalTrecProfile(dbset, person, date);
            // The query built above is never null, so this null check does not change the result.
            if (query != null)
                return query.FirstOrDefault();

            return null;
        }

        /// <summary>
        /// Liefer das personenspezifische TRec-Profil in einer Datenbank-Abfrage.
        /// </summary>
        public static IQueryable<tblTREC_PROFILE> GetPersonalTrecProfile(this TIMECARDEntities timecardDB, tblPERSON person, DateTime date)
        {
            return timecardDB.tblTREC_PROFILE.GetPersonalTrecProfile(person, date);
        }

        /// <summary>
        /// Liefer das personenspezifische TRec-Profil für den angegeben Tag zurück. Wenn kein Profil gefunden wird wird null zurück geliefert.
        /// </summary>
        public static tblTREC_PROFILE GetPersonalTrecProfileFirstOrDefault(this TIMECARDEntities timecardDB, tblPERSON person, DateTime date)
        {
            return timecardDB.tblTREC_PROFILE.GetPersonalTrecProfileFirstOrDefault(person, date);
        }


        /// <summary>
        /// Liefer das zukünftige personenspezifische TRec-Profil in einer Datenbank-Abfrage.
        /// </summary>
        public static IQueryable<tblTREC_PROFILE> GetPersonalTrecProfileForFuture(this IQueryable<tblTREC_PROFILE> dbset, tblPERSON person)
        {
            // Only profiles that start after today count. DateTime.Today is read when the query
            // runs, not when it is defined.
            return dbset
                          .Where(t => t.refPerson == person.Id &&
                                      t.ValidFrom > DateTime.Today &&
                                      (t.ValidTo == null || t.ValidTo.Value >= DateTime.Today))
                          .OrderByDescending(t => t.Id);
        }

        /// <summary>
        /// Liefer das zukünftige personenspezifische TRec-Profil zurück. Wenn kein Profil gefunden wird wird null zurück geliefert.
        /// </summary>
        public static tblTREC_PROFILE GetPersonalTrecProfileForFutureFirstOrDefault(this IQueryable<tblTREC_PROFILE> dbset, tblPERSON person)
        {
            var query = GetPersonalTrecProfileForFuture(dbset, person);
            if (query != null)
                return query.FirstOrDefault();

            return null;
        }

        /// <summary>
        /// Liefer das zukünftige personenspezifische TRec-Profil in einer Datenbank-Abfrage.
        /// </summary>
        public static IQueryable<tblTREC_PROFILE> GetPersonalTrecProfileForFuture(this TIMECARDEntities timecardDB, tblPERSON person)
        {
            return timecardDB.tblTREC_PROFILE.GetPersonalTrecProfileForFuture(person);
        }

        /// <summary>
        /// Liefer das zukünftige personenspezifische TRec-Profil zurück. Wenn kein Profil gefunden wird wird null zurück geliefert.
        /// </summary>
        public static tblTREC_PROFILE GetPersonalTrecProfileForFutureFirstOrDefault(this TIMECARDEntities timecardDB, tblPERSON person)
        {
            return timecardDB.tblTREC_PROFILE.GetPersonalTrecProfileForFutureFirstOrDefault(person);
        }

        /// <summary>
        /// Liefer das Gruppen-Profil der Person in einer Datenbank-Abfrage.
        /// </summary>
        public static IQueryable<tblTREC_PROFILE> GetGroupTrecProfile(this TIMECARDEntities timecardDB, tblPERSON person, DateTime date)
        {
            // Only the default group membership that is valid on the date is used. If several
            // match, the highest Id wins.
            var personGroup = timecardDB.ltblPERSON_GROUPS.Where(t => t.refPerson == person.Id && t.IsDefault && t.ValidFrom <= date && (t.ValidTo == null || t.ValidTo.Value >= date)).OrderByDescending(t => t.Id).FirstOrDefault();
            if (personGroup != null)
            {
                // Profiles are filtered by group, and their own ValidFrom and ValidTo are
                // checked against the date.
                return timecardDB.tblTREC_PROFILE.Where(p => p.refGroup == personGroup.refGroup &&
                                                             p.ValidFrom <= date &&
                                                             (p.ValidTo == null || p.ValidTo.Value >= date)).OrderByDescending(t => t.Id);
            }

            // Returns null, not an empty query, when the person has no default group on that date.
            // Callers must check for null.
            return null;
        }

        /// <summary>
        /// Liefer das Gruppen-Profil der Person für den angegeben Tag zurück. Wenn kein Profil gefunden wird wird null zurück geliefert.
        /// </summary>
        public static tblTREC_PROFILE GetGroupTrecProfileFirstOrDefault(this TIMECARDEntities timecardDB, tblPERSON person, DateTime date)
        {
            // The null check is needed because GetGroupTrecProfile returns null when there is no
            // group.
            var query = timecardDB.GetGroupTrecProfile(person, date);
            if (query != null)
                return query.FirstOrDefault();

            return null;
        }
    }
}
