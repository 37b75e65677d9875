/*
 * Entity class whose fields besides PK_DOKUMENT and KEY_PERSON_EX are byte arrays, including Pfad,
 * Erstelldatum, Von, Bis and AGAnteil.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class DOKUMENT
    {
        public int PK_DOKUMENT { get; set; }
        public int KEY_PERSON_EX { get; set; }
        public byte[] Bezeichnung { get; set; }
        public byte[] Bemerkung { get; set; }
        public byte[] Endung { get; set; }
        /// <summary>
        /// Pfad and Endung are raw bytes, so they must be decoded to text before any string use.
        /// </summary>
        public byte[] Pfad { get; set; }
        public byte[] Erstelldatum { get; set; }
        public byte[] Flag { get; set; }
        public byte[] Bearbeitet { get; set; }
        public byte[] BearbeitetAm { get; set; }
        public byte[] Bildungsart { get; set; }
        public byte[] Vermerk { get; set; }
        public byte[] Von { get; set; }
        public byte[] Bis { get; set; }
        public byte[] AGAnteil { get; set; }
        public byte[] Foerdermittel { get; set; }
    }
}
