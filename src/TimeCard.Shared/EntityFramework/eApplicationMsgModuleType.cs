/*
 * Names five message module kinds as settable int properties, none with an initializer.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class eApplicationMsgModuleType
    {
        public int Update { get; set; }
        public int Error { get; set; }
        public int Terminal { get; set; }
        public int UserInterActionNeccessary { get; set; }
        public int Zuko { get; set; }
    }
}
