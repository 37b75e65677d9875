/*
 * Exception type that carries a caller-supplied message about a calculation already running.
 */
namespace TcCore.Calculations
{
    using System;

    public class CalculationCurrentlyRunningException : Exception
    {
        public CalculationCurrentlyRunningException(string message) : base(message)
        {
        }
    }
}
