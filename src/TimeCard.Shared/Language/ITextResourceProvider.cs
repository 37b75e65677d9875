namespace Brabenia.TimeCard.Language
{
    //The interface is located here, while actual implementations are located in Implementation 
    //to better comply to the architecture.
    public interface ITextResourceProvider
    {
        /// <summary>
        /// Returns the translated text stored under resourceName; the result for an unknown name is
        /// left to the implementation.
        /// </summary>
        string GetTextResource(string resourceName);
    }
}
