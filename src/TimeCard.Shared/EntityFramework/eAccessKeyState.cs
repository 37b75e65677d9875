namespace Brabenia.TimeCard.EntityFramework
{
    public partial class eAccessKeyState
    {
        /// <summary>
        /// Valid and Locked sit beside the documented Lost and OtherInValid states.
        /// </summary>
        public int Valid { get; set; }

        public int Locked { get; set; }
        /// <summary>
        /// Signal, dass der Transponder verloren gemeldet wurde.
        /// </summary>
        public int Lost { get; set; }
        /// <summary>
        /// Signal, dass der Transponder als nicht gültig gemeldet wurde.
        /// </summary>
        public int OtherInValid { get; set; }
    }
}
