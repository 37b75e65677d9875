using System.Data.Entity;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;

namespace Brabenia.TimeCard.EntityFramework
{
    public class tblWORKING_PROFILE_RECOGNITION
    {
        /// <summary>
        /// Both link sets start empty; a recognition with no range times matches nothing.
        /// </summary>
        public tblWORKING_PROFILE_RECOGNITION()
        {
            this.ltblTREC_PROFILE_WP_RECOGNITION = new HashSet<ltblTREC_PROFILE_WP_RECOGNITION>();
            this.tblWP_RECOGNITION_RANGETIME = new HashSet<tblWP_RECOGNITION_RANGETIME>();
        }
    
        public int Id { get; set; }
        /// <summary>
        /// The recognition picks a working profile from the start time, using its range times.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// This flag indicates if the working profile to use must that with the first correction application.
        /// </summary>
        public bool UseFirstCO { get; set; }
    
        public virtual ICollection<ltblTREC_PROFILE_WP_RECOGNITION> ltblTREC_PROFILE_WP_RECOGNITION { get; set; }
        /// <summary>
        /// child table
        /// </summary>
        public virtual ICollection<tblWP_RECOGNITION_RANGETIME> tblWP_RECOGNITION_RANGETIME { get; set; }
    }
}
