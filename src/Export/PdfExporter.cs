/*
 * Writes PDF datasheets for a list of articles into a folder the user picks, and remembers that
 * folder in the application settings. Manufacturer details from the localized configuration are
 * gathered once per export. For each article, the luminaire is loaded in the current language and
 * cloned, then a PdfCreator writes one file named after the article. When exactly one article is
 * exported, that file is opened afterwards. In demo mode a bundled sample datasheet is written and
 * opened instead.
 */
using Dial.PlugIns.Gold.Offline.Controller;
using Dial.PlugIns.Gold.Offline.DataAccess;
using Dial.PlugIns.Gold.Offline.Properties;
using Dial.PlugIns.Gold.Offline.Resources;
using Dial.PlugIns.Models;
using Dial.PlugInComponents.Model;
using Dial.PlugInComponents.Translations;
using Ookii.Dialogs.Wpf;
using PdfDocument.Model;
using PdfDocument.StructureArticle;
using Dial.Infrastructure.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows;

namespace Dial.PlugIns.Gold.Offline.Export
{
    internal class PdfExporter
    {
        private readonly DatabaseAccess _databaseAccess;
        private readonly LocalizedConfiguration _config;
        private readonly ILogger _logger;
        private readonly bool _demoMode;

        public PdfExporter(DatabaseAccess databaseAccess, LocalizedConfiguration config, LoggingController loggingController, bool demoMode)
        {
            _databaseAccess = databaseAccess;
            _config = config;
            _logger = loggingController.Factory.CreateForType<PdfExporter>();
            _demoMode = demoMode;
        }

        public void ExportDatasheet(List<Article> articles)
        {
            using (new WaitCursor())
            {
                VistaFolderBrowserDialog dialog = new VistaFolderBrowserDialog();
                dialog.SelectedPath = Properties.Settings.Default.ExportPathDatasheets;
                // Cancelling returns before anything is written and before the folder setting is
                // touched.
                if (dialog.ShowDialog() == false)
                    return;

                try
                {
                    if (_demoMode)
                    {
                        ExportDemoDatasheet( dialog.SelectedPath);
                    }
                    else
                    {
                        // The manufacturer details, logo included, are built once and shared by
                        // the PdfCreator of every article.
                        PdfManufacturerInfo manufacturerInfo = GetManufacturerInfo();

                        // The path holds the last file written, so the single-article case can
                        // open it. With an empty list it stays empty and nothing is opened.
                        string path = "";
                        foreach (var article in articles)
                        {
                            var dba = _databaseAccess.GetDba(article.Database.Label);
                            var pdfCreator = new PdfCreator(dba, manufacturerInfo, _logger);
                            var luminaire = dba.GetLuminaireUsingFileCache(article.NodeId, _databaseAccess.LanguageId).Clone() as Structure.Article;
                            var destinationFileName = DeleteForbiddenCharactersFromFilename(article.Name + "_" + article.Number + ".pdf");
                            path = Path.Combine(dialog.SelectedPath, destinationFileName);

                            // Each flag is true only when the matching group display name has
                            // non-blank text. A value of "  " counts as blank.
                            bool arrowDayText = !string.IsNullOrWhiteSpace(_config.Group1DisplayName);
                            bool lightOffDayText = !string.IsNullOrWhiteSpace(_config.Group2DisplayName);
                            pdfCreator.CreatePdf(luminaire, _databaseAccess.LanguageId, path, arrowDayText, lightOffDayText);
                        }

                        // The file is opened only for a single article, so exporting several
                        // articles opens nothing.
                        if (articles.Count == 1)
                        {
                            var startInfos = new ProcessStartInfo(path);
                            Process.Start(startInfos);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Unlike the other exports, a failure here is shown to the user in a message
                    // box as well as logged.
                    System.Windows.Forms.MessageBox.Show(Translations.CantExportDatasheet);
                    _logger.Error("Can't export data sheet. " + e.Message);
                }

                // This runs after the catch, so the folder is saved even when creating a datasheet
                // failed.
                Properties.Settings.Default.ExportPathDatasheets = dialog.SelectedPath;
                Properties.Settings.Default.Save();
            }
        }

        private PdfManufacturerInfo GetManufacturerInfo()
        {
            return new PdfManufacturerInfo
            {
                ManufacturerName = _config.ManufacturerNamePdf,
                ManufacturerAddress = _config.ManufacturerAddress,
                ManufacturerMail = _config.ManufacturerMail,
                ManufacturerPhone = _config.ManufacturerPhone,
                ManufacturerUrl = _config.WebsiteLink,
                PdfLogo = GetPdfLogoAsBase64()
            };
        }

        private string GetPdfLogoAsBase64()
        {
            ImageConverter converter = new ImageConverter();
            // ImageConverter turns the logo image into a byte array.
            byte[] imageByteArray = (byte[])converter.ConvertTo(Resource.PDFLogo, typeof(byte[]));
            // The Base64 text has a line break after every 76 characters.
            return Convert.ToBase64String(imageByteArray, Base64FormattingOptions.InsertLineBreaks);
        }

        /// <summary>
        /// Works the same as the Exporter version. For example, "Spot 3" with number "7" becomes
        /// "Spot3_7.pdf" once the extension is added.
        /// </summary>
        private string DeleteForbiddenCharactersFromFilename(string filename)
        {
            filename = filename.Replace("<", "");
            filename = filename.Replace(">", "");
            filename = filename.Replace(":", "");
            filename = filename.Replace("\"", "");
            filename = filename.Replace("/", "");
            filename = filename.Replace("\\", "");
            filename = filename.Replace("|", "");
            filename = filename.Replace("?", "");
            filename = filename.Replace("*", "");
            filename = filename.Replace(" ", "");
            return filename;
        }

        private void ExportDemoDatasheet(string exportPath)
        {
            string path = Path.Combine(exportPath, "DemoDatasheet.pdf");
            // The sample datasheet is written under a fixed name, overwriting any earlier copy,
            // and is then opened no matter how many articles were selected.
            File.WriteAllBytes(path, Resource.DemoDatasheet);

            var startInfos = new ProcessStartInfo(path);
            Process.Start(startInfos);
        }
    }
}
