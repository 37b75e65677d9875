/*
 * Entity class with only PK_FINANZAMT and a Bezeichnung string.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class FINANZAMT
    {
        public int PK_FINANZAMT { get; set; }
        public string Bezeichnung { get; set; }
    }
}
