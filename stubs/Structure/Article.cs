// Stand-in for the maker's catalogue structures (Structure.Article, Lamp, File,
// ManufacturerInfo) as the stand-in DBA reads them from Catalogue.dxb.
using System.Collections.Generic;
using System.Linq;

namespace Structure
{
    public class File
    {
        public string Name { get; set; }
        public byte[] BinaryContent { get; set; }
    }

    /// <summary>The full luminaire of an article.</summary>
    public class Article
    {
        public string Name { get; set; }
        public string Number { get; set; }
        public string Description { get; set; }
        public double Power { get; set; }
        public int Picture { get; set; }
        public List<Lamp> Lamps { get; set; } = new List<Lamp>();

        /// <summary>A copy whose lamp list can be changed without touching the cached luminaire.</summary>
        public object Clone()
        {
            var clone = (Article)MemberwiseClone();
            clone.Lamps = Lamps.Select(l => (Lamp)l.Clone()).ToList();
            return clone;
        }
    }

    /// <summary>A light source with its photometry (an EULUMDAT file).</summary>
    public class Lamp
    {
        public string Name { get; set; }
        public string ColorTemperature { get; set; }
        public double Flux { get; set; }
        public double Power { get; set; }
        public File Photometry { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    public class ManufacturerInfo
    {
        private readonly DBA _dba;
        private readonly List<int> _pictureIds;

        public string Name { get; }

        public ManufacturerInfo(DBA dba, string name, List<int> pictureIds)
        {
            _dba = dba;
            Name = name;
            _pictureIds = pictureIds;
        }

        /// <summary>The index-th picture, or null when there is none.</summary>
        public File GetPicture(int index)
        {
            return index < _pictureIds.Count ? _dba.GetFile(_pictureIds[index], true, true) : null;
        }
    }
}
