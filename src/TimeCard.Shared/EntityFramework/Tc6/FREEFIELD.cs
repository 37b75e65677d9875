/*
 * Entity class storing a VALUE string for a KEY_OBJECT and OBJECT_TYPE pair under KEY_RGSPALTE.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class FREEFIELD
    {
        public int PK_FREEFIELD { get; set; }
        public int KEY_RGSPALTE { get; set; }
        public int KEY_OBJECT { get; set; }
        public int OBJECT_TYPE { get; set; }
        public string VALUE { get; set; }
    }
}
