/*
 * Entity for one localized text: a locale, a lookup key and a format message.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class tblLANGUAGE
    {
        public int Id { get; set; }

        public string Locale { get; set; }

        public string Key { get; set; }

        public string FormatMsg { get; set; }
    }
}
