// Stand-in for the maker's catalogue database access (Structure.DBA). The stand-in's
// Catalogue.dxb is an XML file: root Catalogue with the database Label; Status (Name, Value),
// File (Id, Path, Reduced: paths beside the catalogue), ManufacturerInfo (Name, Pictures),
// Region, GroupElement and Article elements (see the sample catalogue).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Structure
{
    public class DBA
    {
        public enum DBState { eDBNotOpened, eDBOpened }

        public enum CacheStrategy { LeastRecentlyUsed }

        private readonly string _dbFilePath;
        private XElement _root;

        public bool UseCatalogueCache { get; set; }
        public int ArticleCacheLimit { get; set; }
        public CacheStrategy ArticleCacheStrategy { get; set; }
        public int ItemCacheLimit { get; set; }
        public CacheStrategy ItemCacheStrategy { get; set; }

        public DBState State => _root == null ? DBState.eDBNotOpened : DBState.eDBOpened;

        public DBA(string dbFilePath)
        {
            _dbFilePath = dbFilePath;
        }

        public void OpenDBConnection()
        {
            _root = XDocument.Load(_dbFilePath).Root;
        }

        public void CloseDBConnection()
        {
            _root = null;
        }

        public object GetDatabaseStatus(string name, bool useCache)
        {
            return (string)Root.Elements("Status").FirstOrDefault(s => (string)s.Attribute("Name") == name)?.Attribute("Value");
        }

        public bool AreReducedImagesAvailable()
        {
            return Root.Elements("File").Any(f => f.Attribute("Reduced") != null);
        }

        /// <summary>Throws when the file or its reduced image is missing, unless nullIfMissing.</summary>
        public File GetReducedImageFile(int nodeId, bool useCache, bool nullIfMissing)
        {
            return LoadFile(nodeId, "Reduced", nullIfMissing);
        }

        /// <summary>Throws when the file is missing, unless nullIfMissing.</summary>
        public File GetFile(int nodeId, bool useCache, bool nullIfMissing)
        {
            return LoadFile(nodeId, "Path", nullIfMissing);
        }

        public List<ManufacturerInfo> GetManufacturerInfoList(bool useCache)
        {
            return Root.Elements("ManufacturerInfo").Select(m => new ManufacturerInfo(this,
                (string)m.Attribute("Name"),
                ((string)m.Attribute("Pictures") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList()))
                .ToList();
        }

        /// <summary>The full luminaire of an article.</summary>
        public Article GetLuminaireUsingFileCache(int nodeId, int languageId)
        {
            var element = Root.Elements("Article").FirstOrDefault(a => (int)a.Attribute("Id") == nodeId)
                ?? throw new KeyNotFoundException($"No article {nodeId} in {_dbFilePath}");
            var ldc = (int?)element.Attribute("Ldc") ?? 0;
            return new Article
            {
                Name = (string)element.Attribute("Name"),
                Number = (string)element.Attribute("Number"),
                Description = (string)element.Attribute("Description"),
                Power = (double?)element.Attribute("Power") ?? 0,
                Picture = (int?)element.Attribute("Picture") ?? 0,
                Lamps = element.Descendants("Lamp").Select(l => new Lamp
                {
                    Name = (string)l.Attribute("Name"),
                    ColorTemperature = (string)l.Attribute("ColorTemperature"),
                    Flux = (double?)l.Attribute("Flux") ?? 0,
                    Power = (double?)l.Attribute("Power") ?? 0,
                    Photometry = GetFile((int?)l.Attribute("Ldt") ?? ldc, true, true)
                }).ToList()
            };
        }

        private XElement Root => _root ?? throw new InvalidOperationException("The database connection is not open.");

        private File LoadFile(int nodeId, string pathAttribute, bool nullIfMissing)
        {
            var relativePath = (string)Root.Elements("File").FirstOrDefault(f => (int)f.Attribute("Id") == nodeId)?.Attribute(pathAttribute);
            if (relativePath == null)
            {
                if (nullIfMissing)
                    return null;
                throw new FileNotFoundException($"No file {nodeId} ({pathAttribute}) in {_dbFilePath}");
            }

            return new File
            {
                Name = Path.GetFileName(relativePath),
                BinaryContent = System.IO.File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(_dbFilePath), relativePath))
            };
        }
    }
}
