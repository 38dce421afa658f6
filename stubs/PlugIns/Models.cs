// Stand-in for the maker's plug-in models (Dial.PlugIns.Models): the configuration the program
// reads (loaded from XML), the database locations, the result-list row and the wait cursor.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using System.Xml.Serialization;

namespace Dial.PlugIns.Models
{
    public class LocalizedConfiguration
    {
        public string ManufacturerDisplayName { get; set; }
        public string ManufacturerNamePdf { get; set; }
        public string ManufacturerAddress { get; set; }
        public string ManufacturerMail { get; set; }
        public string ManufacturerPhone { get; set; }
        /// <summary>The manufacturer's name in the update server's addresses.</summary>
        public string ManufacturerOpkName { get; set; }
        public string WebsiteLink { get; set; }
        public string AboutPageLink { get; set; }
        public double HeaderHeight { get; set; }
        public double LogoMarginLeft { get; set; }
        public double LogoMarginTop { get; set; }
        public double LogoHeight { get; set; }
        public string MenuButtonBackground { get; set; }
        public string MenuButtonForeground { get; set; }
        public string MenuButtonBackgroundSelected { get; set; }
        public string MenuButtonForegroundSelected { get; set; }
        public bool ShowStartPage { get; set; }
        public bool ShowStartPageInMenu { get; set; }
        /// <summary>Searches all databases at once instead of one chosen database.</summary>
        public bool ComprehensiveSearch { get; set; }
        public bool IsUsingUniXmlExport { get; set; }
        public string PictureSearchLevel1GroupKey { get; set; }
        public string PictureSearchLevel2GroupKey { get; set; }
        public string Group1DisplayName { get; set; }
        public string Group2DisplayName { get; set; }
        /// <summary>The internal name of the database whose manufacturer information is shown.</summary>
        public string DatabaseForManufacturerInfo { get; set; }
        public List<SearchTableLocationInformation> Databases { get; set; }

        public static LocalizedConfiguration Load(byte[] xml)
        {
            using (var stream = new MemoryStream(xml))
            {
                return (LocalizedConfiguration)new XmlSerializer(typeof(LocalizedConfiguration)).Deserialize(stream);
            }
        }
    }

    public class SearchTableLocationInformation
    {
        public string SearchTablePath { get; set; }
        public string DatabaseLabel { get; set; }
        public string DatabaseInternalName { get; set; }
    }

    /// <summary>An article as a row of a result list shows it.</summary>
    public class ResultListArticle
    {
        public string UpdateGuid { get; set; }
        public int NodeId { get; set; }
        public string ArticleName { get; set; }
        public string ArticleNumber { get; set; }
        public int PictureId { get; set; }
        public int LdcId { get; set; }
        public double Power { get; set; }
        public double Flux { get; set; }
        public string Cct { get; set; }
        public string Efficacy { get; set; }
        public string Dimensions { get; set; }
        public string EmergencyLightingProperty { get; set; }
    }

    /// <summary>Shows the wait cursor until it is disposed.</summary>
    public class WaitCursor : IDisposable
    {
        private readonly Cursor _previous;

        public WaitCursor()
        {
            _previous = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = _previous;
        }
    }
}
