/*
 * Keeps an integer file sequence number per Acceptancepoint string.
 */
namespace eAU_Entity.EntityFramework
{
    public class tblFILESEQUENCENUMBER
    {
        public int Id { get; set; }
        public int FilesequenceNumber { get; set; }
        public string Acceptancepoint { get; set; }
    }
}
