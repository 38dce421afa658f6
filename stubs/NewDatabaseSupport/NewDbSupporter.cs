// Stand-in for the maker's search-table builder. It reads a profile (XML: root SearchTableProfile
// with the search table's File name and one Element per top-level catalogue element to copy) and
// writes the search table that ArticleStructureGenerator reads from the stand-in's Catalogue.dxb.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace NewDatabaseSupport
{
    public class NewDbSupporter
    {
        private readonly string _dbPath;
        private readonly string _searchTableFolder;
        private readonly XElement _profile;

        /// <param name="dbPath">The Catalogue.dxb.</param>
        /// <param name="searchTableFolder">Where the search table goes; blank for the catalogue's folder.</param>
        /// <param name="profile">The profile as XML bytes.</param>
        public NewDbSupporter(string dbPath, string searchTableFolder, byte[] profile)
        {
            _dbPath = dbPath;
            _searchTableFolder = string.IsNullOrWhiteSpace(searchTableFolder) ? Path.GetDirectoryName(dbPath) : searchTableFolder;
            using (var stream = new MemoryStream(profile))
            {
                _profile = XDocument.Load(stream).Root;
            }
        }

        /// <summary>
        /// Builds the search table when it is missing (or always, with forceRebuild), unless
        /// checkOnly. Returns whether a search table is there afterwards.
        /// </summary>
        public bool CheckAndBuildSearchTable(bool forceRebuild, bool checkOnly)
        {
            var searchTablePath = Path.Combine(_searchTableFolder, (string)_profile.Attribute("File"));
            if (checkOnly || (File.Exists(searchTablePath) && !forceRebuild))
                return File.Exists(searchTablePath);
            if (!File.Exists(_dbPath))
                return false;

            var catalogue = XDocument.Load(_dbPath).Root;
            var copied = _profile.Elements("Element").Select(e => e.Value).ToList();
            var searchTable = new XElement("SearchTable", catalogue.Attribute("Label"),
                catalogue.Elements().Where(e => copied.Contains(e.Name.LocalName)));
            searchTable.Save(searchTablePath);
            return true;
        }
    }
}
