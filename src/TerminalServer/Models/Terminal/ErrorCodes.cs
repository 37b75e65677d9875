using System;

namespace Brabenia.TimeCard.TerminalServer.Models.Terminal
{
    public static class ExceptionExtension
    {
        public static String ErrorCode = "tCErrorCode";
        /// <summary>
        /// Returns -1 when the exception has no code or the stored value is not a boxed int.
        /// </summary>
        public static int GetTCErrorCode(this Exception exc)
        {
            try
            {
                return (int)exc.Data[ErrorCode];
            }
            catch (Exception)
            {
                return -1;
            }
        }
        public static void SetTCErrorCode(this Exception exc, int errocode)
        {
            // Data.Add throws if a code is already set on this exception.
            exc.Data.Add(ErrorCode, errocode);
        }
    }

    /// <summary>
    /// Result codes sent to terminals; the values are part of the protocol and must not be
    /// renumbered.
    /// </summary>
    public class ErrorCodes
    {
        // Antragwesen
        public const int RC_ANTRAGWESEN_SUPERIOR_CANNOT_BE_FOUND = 250004;  // Superiors cannot be found

        public const int RC_INVALID_INPUT_PARAMETER = 200010;       // Invalid input parameter, e.g. null

        public const int RC_CLIENT_ALREADY_REGISTERED = 200011;     // Client already registered at server

        public const int RC_CLIENT_NOT_REGISTERED = 200012;         // Client not registered at server

        public const int RC_USER_NOT_FOUND = 200013;                // User couldn't be found TimeCardDB

        public const int RC_INVALID_PASSWORD = 200014;              // Invalid password

        public const int RC_USER_NOT_REGISTERED = 200015;           // tblUSER has not registered a policy and salt

        public const int RC_BONOBOX_NOT_FOUND = 200065;             // BRANETORBox client not found in TimeCardDB

        // Terminal3
        public const int RC_TERMINAL3_NOT_CONFIGURED_MISSING_FLAG_INITIALIZE_FLAG = 200066; // Missing flag in tblDEVICE -> Initialize

        public const int RC_TERMINAL3__NOT_CONFIGURED_MISSING_FLAG_TERMINAL3_FLAG = 200067; // Missing flag in tblDEVICE -> Terminal 3

        public const int RC_TERMINAL3_NOT_CONFIGURED_PASSWORD_WRONG = 200068; // Device is not configured in TC-Server (serial is same as in TimeCard but not password)

        public const int RC_TERMINAL3_ERROR_CREDENTIALS_NULL = 200069; // Credentials from Terminal 3 are null

        public const int RC_USER_NOT_ENOUGH_RIGHTS = 200070; // User has not enough rights

        public const int RC_TERMINAL3_SAME_SERIALNUMBER_EXIST = 200071; // Can not configurate same device serial twice because there is a device in production

        public const int RC_TERMINAL3_PIN_NULL = 200072; // Terminal cannot setup because PIN of usercredential is NULL.

        public const int RC_TERMINAL3_PIN_WRONG = 200073; // Wrong PIN inside serialNumber for Terminal 3
        public const int RC_TERMINAL3_INITIALIZED = 200074; // Terminal 3 already initialized
        public const int RC_PERSON_NOT_FOUND = 200075; // Person could not be found
        public const int RC_PROJECT_NOT_FOUND = 200076; // ProjektId is wrong or could not be found
        public const int RC_TAETIGKEIT_NOT_FOUND = 200077; // ActivityId is wrong or could not be found
        public const int RC_ABSENSE_TIME_NULL = 200079; // Absence data could not be null
        public const int RC_NO_ACCESS_DEFINED = 200080; // Terminal cannot setup because ZuIstTokenresultiert aus der Zutrittskette.

        public const int RC_AZ_KONTO_NOT_FOUND = 200081; // KontoId not found, probably wrong KontoId
        public const int RC_ABSENCE_CHANGE_FORBIDDEN = 200082; // You are not allowed to change this absence

        // Fehler Codes
        public const int RC_TCSERVER_ERROR = 1; // TimeCard-Server Error

        //TC Server restarting
        public const int RC_SERVER_RESTART = 200400; // TC Server is in Restart process
        /// <summary>
        /// Bookings already in progress are finished while new connections are refused.
        /// </summary>
        public const int RC_SERVER_PRESTART = 200402; // TC Server is in Pre-Restart process, new Connections get refused for new Bookings but while booking progress gets finished

        // Keine Tätigkeit
        public const int RC_PERSON_IS_NOT_WORKER = 200026; // You DO not have an current valid worker activity, You cannot booking
        /// <summary>
        /// Same low digits as RC_PERSON_IS_NOT_WORKER but in the 300000 range.
        /// </summary>
        public const int RC_REDUNDAND_APPLICATION = 300026; // Application exist 
    }
}
