/*
 * List entry for a device: id, name, and whether it has HasOpentime set.
 */
namespace Brabenia.TimeCard.WebServer.Models
{
    public class DeviceListView
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool HasOpentime { get; set; }
        
    }
}
