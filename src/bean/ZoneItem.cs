/*
 * Pairs a string id with a zone name, both set at construction and writable later.
 */
namespace LanleVio.bean
{
    public class ZoneItem
    {
        public ZoneItem(string id, string zoneName)
        {
            Id = id;
            ZoneName = zoneName;
        }

        public string Id { get; set; }
        public string ZoneName { get; set; }
    }
}
