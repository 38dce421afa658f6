// Stand-in for the maker's translations (Dial.PlugInComponents.Translations): the English texts.
namespace Dial.PlugInComponents.Translations
{
    public static class Translations
    {
        /// <summary>The first entry of the region picker: no region filter.</summary>
        public static string Region => "All regions";
        public static string SearchByApplication => "Search by application";
        public static string SearchBySpecifications => "Search by specifications";
        public static string Products => "products";
        public static string UpdateAvailable => "Update available";
        public static string OneOrMoreUpdatesAvailable => "One or more catalogue updates are available. Update now?";
        public static string Update => "Update";
        public static string AboutUs => "About us";
        public static string Search => "Search";
        public static string Reset => "Reset";
        public static string SortBy => "Sort by";
        public static string SwitchView => "Tiles / table";
        public static string Hint => "Point at a picture to see its summary, click it to go on.";
        public static string ListUpdated => "The list has been updated.";
        public static string ArticlePage => "Article page";
        public static string ViewImage => "Show picture";
        public static string ViewLdc => "Show light distribution";
        public static string SendToPlanning => "Send to the planning program";
        public static string ExportPhotometry => "Export photometry (LDT/IES)";
        public static string ExportUld => "Export luminaire file (ULD)";
        public static string ExportDatasheet => "Export datasheet (PDF)";
        public static string ExportIesXml => "Export IES XML";
        public static string Close => "Close";
        public static string CantExportDatasheet => "The datasheet could not be exported.";
        public static string MoreThanTenArticlesAreSelectedToSendToDialux => "More than ten articles are selected. Send them all?";
        public static string MoreThanTenArticlesAreSelectedToExportPhotometry => "More than ten articles are selected. Export them all?";
        public static string ArticleName => "Name";
        public static string ArticleNumber => "Article number";
        public static string MountingType => "Mounting type";
        public static string ColorTemperature => "Colour temperature";
        public static string Power => "Power";
        public static string LuminousFlux => "Luminous flux";
        public static string TotalLuminousFlux => "Total luminous flux";
        public static string Efficacy => "Efficacy";
        public static string FluxHighestFirst => "Luminous flux, highest first";
        public static string PowerLowestFirst => "Power, lowest first";
    }
}
