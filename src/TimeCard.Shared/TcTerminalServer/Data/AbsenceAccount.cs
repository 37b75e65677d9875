/*
 * Absence type as sent to a terminal, built from either of two database shapes.
 */
using Brabenia.TimeCard.EntityFramework;
using System;
using System.Runtime.Serialization;

namespace Brabenia.TimeCard.TcTerminalServer.Data
{
  [DataContract]
  public sealed class AbsenceAccount
  {

    [DataMember]
    public string Name { get; set; }

    [DataMember]
    public int Id { get; set; }

    [DataMember]
    public string ShortName { get; set; }
    [DataMember]
    public bool SendTerminalEnabled { get; set; }
    [DataMember]
    public bool AbsenceEnabled { get; set; }
    [DataMember]
    public bool IsForApplication { get; set; }
    /// <summary>
    /// Stays 0 when the parameterless constructor is used.
    /// </summary>
    [DataMember]
    public int timeType { get; set; } = 0;

    /// <summary>
    /// Leaves every member at its default: null names, zero Id, false flags.
    /// </summary>
    public AbsenceAccount() { }
    /// <summary>
    /// A null absence throws ArgumentException. A null Id becomes 0, and the nullable app and
    /// booking flags become false. Both constructors set SendTerminalEnabled to true.
    /// </summary>
    public AbsenceAccount(fctGetAllowedAbsences_Result absence, int ptimetype)
    {
      if (absence == null)
        throw new ArgumentException("Absense is null");

      this.Name = absence.Name;
      this.Id = absence.Id ?? 0;
      this.ShortName = absence.Token;
      this.IsForApplication = absence.AllowedAbsApp ?? false;
      this.AbsenceEnabled = absence.AllowedAbsBooking ?? false;
      this.SendTerminalEnabled = true;
      this.timeType = ptimetype;
    }

    /// <summary>
    /// Same mapping from the table row, whose Id and flags are not nullable, so no defaults are
    /// needed.
    /// </summary>
    public AbsenceAccount(tblABSENCE absence, int ptimetype)
    {
      if (absence == null)
        throw new ArgumentException("Absense is null");

      this.Name = absence.Name;
      this.Id = absence.Id;
      this.ShortName = absence.Token;
      this.IsForApplication = absence.AllowedAbsApp;
      this.AbsenceEnabled = absence.AllowedAbsBooking;
      this.SendTerminalEnabled = true;
      this.timeType = ptimetype;
    }
  }
}
