/*
 * Decides whether a list of usernames may be used by checking it against a set of reserved names.
 * The reserved set holds the fixed constants below plus the admin and database usernames read from
 * the application settings. IsValid rebuilds that set on each call and returns false as soon as
 * one name matches.
 */
using Brabenia.TimeCard.Core;
using System.Collections.Generic;

namespace Brabenia.TimeCard.WebServer.Helper
{
    public class UsernameValidation
    {
        //username to check
        public const string sauser = "sa";
        public const string dbo = "dbo";
        public const string rsctapp = "BrabeniaApp";
        public const string rsctagent = "BrabeniaAgent";
        public const string ReportUser = "ReportUser";

        public const string internalrwuser = "rscttcreadwriteinternaldatabaseuser";

        /// <summary>
        /// Liste aller verbotenen Usernamen
        /// </summary>
        /// <returns></returns>
        public static List<string> ForbiddenUsernames()
        {
            List<string> forbiddenNames = new List<string>
            {
                sauser,
                dbo,
                rsctagent,
                rsctapp,
                ReportUser,
                internalrwuser
            };

            var apps = (new Brabenia.TimeCard.Core.ApplicationProperties());
            // The admin name is added unconditionally, but the database user only when it is not
            // already present, so it appears once even if it equals a constant.
            forbiddenNames.Add(apps.Get(Core.Settings.db_adminUsername));
            var dbUser = apps.Get(Core.Settings.db_username);
            if (!forbiddenNames.Contains(dbUser))
                forbiddenNames.Add(dbUser);

            return forbiddenNames;
        }

        /// <summary>
        /// Ist die zu prüfende Liste gültig
        /// </summary>
        /// <param name="usernames"></param>
        /// <returns></returns>
        public static bool IsValid(List<string> usernames)
        {
            var forbiddenNames = ForbiddenUsernames();
            foreach (var checkUser in usernames)
            {
                // Null entries are skipped. List.Contains compares strings exactly and
                // case-sensitively, so "SA" does not match "sa".
                if (checkUser != null && forbiddenNames.Contains(checkUser))
                    return false;
            }
            // An empty list has nothing to reject and returns true.
            return true;
        }
    }
}
