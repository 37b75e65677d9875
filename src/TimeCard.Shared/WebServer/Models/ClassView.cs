/*
 * Names a class and lists its calculation ids, with their names joined as text.
 */
namespace Brabenia.TimeCard.WebServer.Models
{
    public class ClassView
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int[] CalcIds { get; set; }
        public string CalcNames { get; set; }
    }
}
