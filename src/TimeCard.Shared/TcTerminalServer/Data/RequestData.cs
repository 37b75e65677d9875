/*
 * Holds the context a terminal sends with each request, such as its address, id, version, language
 * and local time, next to the identity fields in the other part of RequestData. GetDateTime turns
 * the optional AlternativeTime text into a DateTimeOffset with the de-DE culture. It tries the two
 * caller formats and then two fixed patterns, each in its own try block. The first pattern that
 * parses wins, and each failure is logged before control falls through to the next attempt.
 */
using System;
using System.Net.Http;
using System.Globalization;
using System.Runtime.Serialization;

namespace Brabenia.TimeCard.TcTerminalServer.Data
{
  /// <summary>
  /// Common fields sent with every terminal request.
  /// </summary>
  [KnownType(typeof(string))]
  public partial class RequestData
  {
    /// <summary>
    /// Shared by every instance; GetDateTime below logs through TerminalServerApp.Log, not through
    /// this logger.
    /// </summary>
    protected static NLog.ILogger log = NLog.LogManager.GetCurrentClassLogger();
    [DataMember]
    public HttpRequestMessage HttpRequestMessage { get; set; }

    /// <summary>
    /// This is a separate member from UserID in the other part; the two names differ only in case.
    /// </summary>
    [DataMember]
    public int UserId { get; set; }

    [DataMember]
    public string Language { get; set; }

    [DataMember]
    public string TerminalIP { get; set; }

    [DataMember]
    public string TerminalId { get; set; }

    [DataMember]
    public string RequestId { get; set; }

    [DataMember]
    public string ReferenceIP { get; set; }

    [DataMember]
    public string Name { get; set; }

    [DataMember]
    public string Action { get; set; }

    [DataMember]
    public string TerminalVersion { get; set; }

    [DataMember]
    public string TerminalLocalTime { get; set; }
  }

  public static class RequestDataExtension
  {
    /// <summary>
    /// Parses AlternativeTime by trying four patterns in turn. Returns null when it is empty, and
    /// rethrows only if the last pattern fails.
    /// </summary>
    public static DateTimeOffset? GetDateTime(this RequestData data, string dateFormat, string dateFormat2)
    {
      DateTimeOffset? dateTime = null;
      try
      {
        TcTerminalServer.TerminalServerApp.Log.Debug($"AlternativeTime:{data.AlternativeTime}");

        if (!string.IsNullOrEmpty(data.AlternativeTime))
        {
          // Parsing uses the de-DE culture, so day and month names must be German.
          dateTime = DateTime.ParseExact(data.AlternativeTime, dateFormat, new System.Globalization.CultureInfo("de-DE"));

          // A failure while formatting the log text is caught here, so a value that did parse is
          // still returned instead of falling through to the next pattern.
          try
          {
            TerminalServerApp.Log.Debug($"{dateTime.Value.ToString(dateFormat, CultureInfo.InvariantCulture)}");
          }
          catch (Exception e)
          {
            TerminalServerApp.Log.Fatal(Newtonsoft.Json.JsonConvert.SerializeObject(e));
          }

          return dateTime;
        }
      }
      catch (Exception e)
      {
        TcTerminalServer.TerminalServerApp.Log.Fatal($"Error parsing datetime from {data.AlternativeTime}", e);
      }

      // Reached after the first pattern threw, or with an empty value, which every block skips.
      try
      {

        if (!string.IsNullOrEmpty(data.AlternativeTime))
        {
          dateTime = DateTime.ParseExact(data.AlternativeTime, dateFormat2, new System.Globalization.CultureInfo("de-DE"));

          try
          {
            TerminalServerApp.Log.Debug($"{dateTime.Value.ToString(dateFormat, CultureInfo.InvariantCulture)}");
          }
          catch (Exception e)
          {
            TerminalServerApp.Log.Fatal(Newtonsoft.Json.JsonConvert.SerializeObject(e));
          }

          return dateTime;
        }

      }
      catch (Exception e)
      {
        TcTerminalServer.TerminalServerApp.Log.Fatal($"Error parsing datetime 1 from {data.AlternativeTime}", e);
      }


      // When a pattern contains zzz, as both fixed ones do, ParseExact with default styles
      // converts the result to local time. The DateTimeOffset therefore carries this machine's
      // offset, not the one written in the text.
      try
      {

        if (!string.IsNullOrEmpty(data.AlternativeTime))
        {
          // Pattern with milliseconds after a colon.
          dateTime = DateTime.ParseExact(data.AlternativeTime, "dddd, MMM dd yyyy HH:mm:ss:fff zzz", new System.Globalization.CultureInfo("de-DE")); ;
          return dateTime;
        }

      }
      catch (Exception e)
      {
        TcTerminalServer.TerminalServerApp.Log.Fatal($"Error parsing datetime 2 from {data.AlternativeTime}", e);
      }


      try
      {

        if (!string.IsNullOrEmpty(data.AlternativeTime))
        {
          // "SSS" is not a .NET specifier, so this pattern only matches input that contains those
          // letters literally.
          dateTime = DateTime.ParseExact(data.AlternativeTime, "dddd, MMM dd yyyy HH:mm:ss:SSS zzz", new System.Globalization.CultureInfo("de-DE"));

          try
          {
            TerminalServerApp.Log.Debug($"{dateTime.Value.ToString(dateFormat, CultureInfo.InvariantCulture)}");
          }
          catch (Exception e)
          {
            TerminalServerApp.Log.Fatal(Newtonsoft.Json.JsonConvert.SerializeObject(e));
          }

          return dateTime;
        }

      }
      catch (Exception e)
      {
        // Any exception here goes to the caller, including the FormatException for text that
        // matched none of the four patterns.
        TcTerminalServer.TerminalServerApp.Log.Fatal($"Error parsing datetime 3 from {data.AlternativeTime}", e);
        // "throw e" resets the stack trace.
        throw e;
      }

      // Only reached when AlternativeTime is null or empty, since non-empty text either returns
      // from a block or throws from the last one.
      return null;
    }
  }
}
