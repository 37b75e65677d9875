namespace Brabenia.TimeCard.Core
{
    /// <summary>
    /// The result of Partner.CheckToken for a six-character partner code.
    /// </summary>
    public enum TokenCheck
    {
        OK = 0,
        WrongLength,
        InvalidChar,
        InvalidCheckSum,
    }
}
