using System;
using System.Collections.Generic;
using System.Linq;
using Brabenia.TimeCard.WebServer.Security;

namespace Brabenia.TimeCard.EntityFramework.other
{
    /// <summary>
    /// The rights of one user: for each function (tblFUNCTION.No) the operations that the user's
    /// profile grants (ltblUSERPROFILE_FUNCTION), as Operation flags: Select, Insert, Update,
    /// Delete, the restrictions OnlySelfEntries and OnlyInferiorEntries, and AnsehenAlle where
    /// Select is granted without a restriction.
    /// </summary>
    public class UserRightsManager
    {
        private readonly Dictionary<int, Operation> rights = new Dictionary<int, Operation>();

        /// <summary>The user whose rights are loaded, null before InitRightsManagerForPerson.</summary>
        public string UserName { get; private set; }

        /// <summary>The person of the user.</summary>
        public int PersonId { get; private set; }

        /// <summary>
        /// Loads into manager the rights of the user userName of the person personId: those of
        /// the user's elevated profile when elevated is set, else of its profile. A user without
        /// a profile has no rights; an unknown user is an error.
        /// </summary>
        public static void InitRightsManagerForPerson(TIMECARDEntities entities, UserRightsManager manager, string userName, int personId, bool elevated)
        {
            if (entities == null) throw new ArgumentNullException(nameof(entities));
            if (manager == null) throw new ArgumentNullException(nameof(manager));

            var user = entities.tblUSER.Where(u => u.UserName == userName && u.refPerson == personId)
                .Select(u => new { u.refUserProfile, u.refUserProfileElevated }).FirstOrDefault();
            if (user == null)
                throw new ArgumentException("Der Benutzer " + userName + " ist nicht bekannt.", nameof(userName));

            manager.rights.Clear();
            manager.UserName = userName;
            manager.PersonId = personId;

            int? profile = elevated ? user.refUserProfileElevated : user.refUserProfile;
            if (!profile.HasValue)
                return;

            var grants = entities.ltblUSERPROFILE_FUNCTION.Where(f => f.refUserProfile == profile.Value).ToList();
            foreach (var grant in grants)
            {
                Operation operation = Operation.None;
                if (grant.CanSelect == true) operation |= Operation.Select;
                if (grant.CanInsert == true) operation |= Operation.Insert;
                if (grant.CanUpdate == true) operation |= Operation.Update;
                if (grant.CanDelete == true) operation |= Operation.Delete;
                if (grant.OnlySelfEntries) operation |= Operation.OnlySelfEntries;
                if (grant.OnlyInferiorEntries) operation |= Operation.OnlyInferiorEntries;
                if (grant.CanSelect == true && !grant.OnlySelfEntries && !grant.OnlyInferiorEntries)
                    operation |= Operation.AnsehenAlle;

                manager.rights.TryGetValue(grant.refFunction, out Operation before);
                manager.rights[grant.refFunction] = before | operation;
            }
        }

        /// <summary>True when every flag of operation is granted on function.</summary>
        public bool IsFunctionAllowed(Function function, Operation operation)
        {
            if (!rights.TryGetValue((int)function, out Operation granted))
                return false;
            return (granted & operation) == operation;
        }
    }
}
