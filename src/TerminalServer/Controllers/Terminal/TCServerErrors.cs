/*
 * Defines named integer result codes for the terminal server. Most fall in the 200000 range, one
 * is in the 250000 range and one in the 300000 range, and a single generic code uses 1. No two
 * constants share a value, so a code identifies its case unambiguously, for example when stored on
 * an exception with SetTCErrorCode. The value -1, which GetTCErrorCode returns when no code is
 * set, is not among these constants.
 */
namespace Brabenia.TimeCard.TerminalServer.Controllers.Terminal
{
    public class TCServerErrors
    {
        public const int RC_ANTRAGWESEN_SUPERIOR_CANNOT_BE_FOUND = 250004;

        public const int RC_INVALID_INPUT_PARAMETER = 200010;

        public const int RC_CLIENT_ALREADY_REGISTERED = 200011;

        public const int RC_CLIENT_NOT_REGISTERED = 200012;

        public const int RC_USER_NOT_FOUND = 200013;

        public const int RC_INVALID_PASSWORD = 200014;

        public const int RC_USER_NOT_REGISTERED = 200015;

        public const int RC_BONOBOX_NOT_FOUND = 200065;

        public const int RC_TERMINAL3_NOT_CONFIGURED_MISSING_FLAG_INITIALIZE_FLAG = 200066;

        public const int RC_TERMINAL3__NOT_CONFIGURED_MISSING_FLAG_TERMINAL3_FLAG = 200067;

        public const int RC_TERMINAL3_NOT_CONFIGURED_PASSWORD_WRONG = 200068;

        public const int RC_TERMINAL3_ERROR_CREDENTIALS_NULL = 200069;

        public const int RC_USER_NOT_ENOUGH_RIGHTS = 200070;

        public const int RC_TERMINAL3_SAME_SERIALNUMBER_EXIST = 200071;

        public const int RC_TERMINAL3_PIN_WRONG = 200073;

        public const int RC_TERMINAL3_INITIALIZED = 200074;

        public const int RC_PERSON_NOT_FOUND = 200075;

        public const int RC_PROJECT_NOT_FOUND = 200076;

        public const int RC_TAETIGKEIT_NOT_FOUND = 200077;

        public const int RC_ABSENSE_TIME_NULL = 200079;

        public const int RC_NO_ACCESS_DEFINED = 200080;

        public const int RC_AZ_KONTO_NOT_FOUND = 200081;

        public const int RC_ABSENCE_CHANGE_FORBIDDEN = 200082; 

        /// <summary>
        /// This generic code is 1, far outside the 200000 range of the specific codes.
        /// </summary>
        public const int RC_TCSERVER_ERROR = 1;

        /// <summary>
        /// Both server start codes sit in their own 2004xx block, apart from the request-related
        /// 2000xx codes.
        /// </summary>
        public const int RC_SERVER_RESTART = 200400;

        public const int RC_SERVER_PRESTART = 200402;

        public const int RC_PERSON_IS_NOT_WORKER = 200026;

        /// <summary>
        /// It shares the low digits 026 with RC_PERSON_IS_NOT_WORKER but differs in the leading
        /// range, so the two codes stay distinct.
        /// </summary>
        public const int RC_REDUNDAND_APPLICATION = 300026;
    }
}
