/*
 * Groups a database label with its DBA object and a reduced-images flag.
 */
namespace Dial.PlugIns.Gold.Offline.Model
{
    public class DbaRepository
    {
        public string DatabaseLabel { get; set; }
        public Structure.DBA Dba { get; set; }
        public bool UseReducedImages { get; set; }
    }
}
