/*
 * Codes skip 4, so casting 0 or 4 gives an unnamed value.
 */
namespace Brabenia.TimeCard.EntityFramework
{

    public enum CorrAppChangeType
    {
        Insert = 1,
        Change = 2,
        Delete = 3,
        ChangeOrig = 5,
        DeleteOrig = 6,
    }
}
