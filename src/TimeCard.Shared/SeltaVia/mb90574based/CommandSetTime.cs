/*
 * Sends a date and time to the application, one byte per field with the year counted from 1900,
 * followed by 0x03.
 */
using System;

namespace SeltaVia.mb90574based
{
  public class CommandSetTime : CommandMB90574<MB90574Based>
  {
    public CommandSetTime(MB90574Based device) : this(device, DateTime.Now)
    {
    }
    public CommandSetTime (MB90574Based device, DateTime dateTime)
      : base(device, TargetApp.ID_APPLIC)
    {
      bytes.Add((byte)2);
      bytes.Add((byte)1);
      // 2024 becomes 124; years after 2155 no longer fit in one byte.
      bytes.Add((byte)(dateTime.Year - 1900));
      bytes.Add((byte)dateTime.Month);
      bytes.Add((byte)dateTime.Day);
      bytes.Add((byte)dateTime.Hour);
      bytes.Add((byte)dateTime.Minute);
      bytes.Add((byte)dateTime.Second);
      bytes.Add((byte)0x03);
    }
  }
}
