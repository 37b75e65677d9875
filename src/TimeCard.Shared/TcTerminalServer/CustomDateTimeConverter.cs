/*
 * Json.NET ISO converter that swaps in a long date format: day name, month abbreviation, 24-hour
 * time and UTC offset.
 */
using Newtonsoft.Json.Converters;

namespace Brabenia.TimeCard.TcTerminalServer
{
  public class CustomDateTimeConverter : IsoDateTimeConverter
  {
    public static readonly string Converterformat = "dddd, MMM dd yyyy HH:mm:ss zzz";
    public CustomDateTimeConverter()
    {
      this.DateTimeFormat = Converterformat;
    }
  }
}
