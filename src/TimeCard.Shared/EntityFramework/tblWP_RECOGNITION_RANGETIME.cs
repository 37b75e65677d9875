/*
 * Entity Framework entity for one time point in a working profile recognition, stored as a From
 * time and linked to the recognition parent and, optionally, to a working profile.
 */
using System;
using System.Data.Entity;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Brabenia.TimeCard.EntityFramework
{
    public class tblWP_RECOGNITION_RANGETIME
    {
        public int Id { get; set; }
        public int refWorkingProfileRecognition { get; set; }
        /// <summary>
        /// Only a start time is kept in each row.
        /// </summary>
        public TimeSpan From { get; set; }
        /// <summary>
        /// Should only used if parent key is null
        /// </summary>
        public Nullable<int> refWorkingProfile { get; set; }
    
        public virtual tblWORKING_PROFILE tblWORKING_PROFILE { get; set; }
        public virtual tblWORKING_PROFILE_RECOGNITION tblWORKING_PROFILE_RECOGNITION { get; set; }
    }
}
