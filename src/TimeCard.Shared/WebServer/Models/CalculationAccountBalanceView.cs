using System;

namespace Brabenia.TimeCard.WebServer.Models
{
    /// <summary>
    /// One booked balance entry on a calculation account.
    /// </summary>
    public class CalculationAccountBalanceView
    {
        public int Id { get; set; }
        public int PersonId { get; set; }                  // for transfer to client
        public int CalculationId { get; set; }             // Object of Carry-Over-Account
        public int CalcAccount { get; set; }
        public DateTime BalanceDate { get; set; }
        public bool IsDays { get; set; }                   // Calculation.Value is in Days
        /// <summary>
        /// Example with IsDays false: 1.5 means one and a half hours and formats as 01:30.
        /// </summary>
        public float Value { get; set; }                   // Value in Hours / Days depends of IsDays
        public string FormattedValue { get; set; }         // hh:mm / dd
        public string Reason { get; set; }
        public bool AddToTotal { get; set; }
        public string LastChanged { get; set; }
    }
}
