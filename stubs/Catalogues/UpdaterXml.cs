// Stand-in for the maker's updater file format (Dial.Catalogues.Updater.Xml): what the
// CatalogueUpdater program is to update, written as XML.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dial.Catalogues.Updater.Xml
{
    public class DatabaseUpdateInformation
    {
        public string CatalogueDatabaseUpdateIndexUrl { get; set; }
        public string DatabasePath { get; set; }
        public string UpdateLabel { get; set; }
        public string UpdateFolderPath { get; set; }
    }

    public class UpdateInformation
    {
        public string CatalogueExecutablePath { get; set; }
        public string CatalogueStartupArguments { get; set; }
        public string CatalogueUpdateInformationUrl { get; set; }
        public IEnumerable<DatabaseUpdateInformation> DatabaseUpdateInformation { get; set; }
        public string ErrorLogPath { get; set; }
    }

    public class UpdateXmlBuilder
    {
        private readonly UpdateInformation _information;

        public UpdateXmlBuilder(UpdateInformation information)
        {
            _information = information;
        }

        public void Create(string path)
        {
            new XElement("UpdateInformation",
                new XElement("CatalogueExecutablePath", _information.CatalogueExecutablePath),
                new XElement("CatalogueStartupArguments", _information.CatalogueStartupArguments),
                new XElement("CatalogueUpdateInformationUrl", _information.CatalogueUpdateInformationUrl),
                new XElement("ErrorLogPath", _information.ErrorLogPath),
                _information.DatabaseUpdateInformation.Select(d => new XElement("DatabaseUpdateInformation",
                    new XElement("CatalogueDatabaseUpdateIndexUrl", d.CatalogueDatabaseUpdateIndexUrl),
                    new XElement("DatabasePath", d.DatabasePath),
                    new XElement("UpdateLabel", d.UpdateLabel),
                    new XElement("UpdateFolderPath", d.UpdateFolderPath))))
                .Save(path);
        }
    }
}
