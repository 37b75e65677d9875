/*
 * Maps a database row of integer columns, one per named illness or certificate state; the class
 * carries no logic and its values come from the database through the eIllnessStates set.
 */
namespace eAU_Entity.EntityFramework
{
    public class eIllnessState
    {
        public int eAUNotPossible { get; set; }
        public int eAURequested { get; set; }
        public int eAUNotAvailable { get; set; }
        public int eAUConfirmation { get; set; }
        public int Information { get; set; }
        public int eAUAcknowledgement { get; set; }
        public int Krankenhaus { get; set; }
        public int Reha { get; set; }
        public int KrankenhausTeilstationaer { get; set; }
        public int InPruefung { get; set; }
        public int AndererNachweis { get; set; }
        public int Weiterleitungsverfahren { get; set; }
    }
}
