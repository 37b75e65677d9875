/*
 * Attaches an integer error code to an exception's Data dictionary under a fixed key and reads it
 * back.
 */
using System;

namespace Brabenia.TimeCard.TerminalServer.Controllers.Terminal
{
    public static class ExceptionExtension
    {
        public static String ErrorCode = "tCErrorCode";

        public static int GetTCErrorCode(this Exception exc)
        {
            try
            {
                // A missing entry (null unboxed to int) or a non-int value throws, which the catch
                // turns into -1.
                return (int)exc.Data[ErrorCode];
            }
            catch (Exception)
            {
                return -1;
            }
        }
        public static void SetTCErrorCode(this Exception exc, int errocode)
        {
            // Add throws if the exception already carries a code, so each exception can be set
            // only once.
            exc.Data.Add(ErrorCode,errocode);
        }
    }
}
