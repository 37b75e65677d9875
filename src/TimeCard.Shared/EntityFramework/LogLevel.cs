/*
 * One string property per level, Trace through Fatal; the class sets none, so each starts null.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class LogLevel
    {
        public string Trace { get; set; }

        public string Debug { get; set; }

        public string Info { get; set; }

        public string Warn { get; set; }

        public string Error { get; set; }

        public string Fatal { get; set; }
    }
}
