/*
 * Plain entity class for TMasterdata rows: an integer id plus the licence, firsttype and fnsecret
 * string columns.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class TMasterdata
    {
        public int id { get; set; }
        public string licence { get; set; }
        public string firsttype { get; set; }
        public string fnsecret { get; set; }
    }
}
