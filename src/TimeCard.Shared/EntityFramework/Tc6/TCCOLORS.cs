/*
 * Entity row holding an ID, red, green and blue components, and a LEGENDE flag.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public partial class TCCOLORS
    {
        public int PK_TCCOLORS { get; set; }
        public int ID { get; set; }
        public int RED { get; set; }
        public int GREEN { get; set; }
        public int BLUE { get; set; }
        public bool LEGENDE { get; set; }
    }
}
