/*
 * Holds one login row pairing a person's id and full name with a user's id, name and profile.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    
        public class viewLOGINDATA
        {
            public int PersonId { get; set; }
            public string PersonFullName { get; set; }
            /// <summary>
            /// PersonDeputyId and UserProfileId are nullable; the person and user ids are not.
            /// </summary>
            public Nullable<int> PersonDeputyId { get; set; }
            public int UserId { get; set; }
            public string UserName { get; set; }
            public Nullable<int> UserProfileId { get; set; }
        }
    
}
