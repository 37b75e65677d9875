namespace Brabenia.TimeCard.Language
{
    //The interface is located here, while actual implementations are located in Implementation 
    //to better comply to the architecture.
    public interface IErrorCodeConverter
    {
        /// <summary>
        /// Convert an errorCode with error message
        /// <param name = "errorCode">The TCErrorCode.</param>
        /// <returns>The translated error message</returns> 
        /// </summary>
        string GetErrorTextFromCode(string errorCode);
        /// <summary>
        /// Numeric overload of the string version above, for callers holding the code as an int.
        /// </summary>
        string GetErrorTextFromCode(int errorCode);

        /// <summary>
        /// Looks the message up by resource name directly, skipping the code-to-name step.
        /// </summary>
        string GetErrorTextFromResourceName(string resourceName);
    }
}
