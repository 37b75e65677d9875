/*
 * Entity row assigning a working profile recognition to a tblTREC_PROFILE over a date range with a
 * non-nullable ValidFrom and a nullable ValidTo.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblTREC_PROFILE_WP_RECOGNITION
    {
        public int refTRecProfile { get; set; }
        public int refWorkingProfileRecognition { get; set; }
        public int Id { get; set; }
        public System.DateTime ValidFrom { get; set; }
        public System.DateTime? ValidTo { get; set; }

        public virtual tblTREC_PROFILE tblTREC_PROFILE { get; set; }
        public virtual tblWORKING_PROFILE_RECOGNITION tblWORKING_PROFILE_RECOGNITION { get; set; }
    }
}
