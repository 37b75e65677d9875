namespace eAU_Manager
{
    /// <summary>
    /// The codes of ErrorResultView.Code that are not a failed field check: the eAU Manager's
    /// pages read 0 as success; the field checks use the codes 10 and up.
    /// </summary>
    public static class CError
    {
        public const int NoError = 0;
        public const int ResourceNotFound = 1;
    }
}
