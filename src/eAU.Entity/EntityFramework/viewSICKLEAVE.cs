namespace eAU_Entity.EntityFramework
{
    /// <summary>
    /// A sick leave with the day range of its case (From/To are NULL while the case has no range yet).
    /// </summary>
    public class viewSICKLEAVE
    {
        public int Id { get; set; }
        public int IdOriginal { get; set; }
        public string PersonalNoAlpha { get; set; }
        public int AURequiredPeriod { get; set; }
        public bool Storno { get; set; }
        public bool Cancellation { get; set; }
        public System.DateTime? From { get; set; }
        public System.DateTime? To { get; set; }
    }
}
