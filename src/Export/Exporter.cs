/*
 * Exports one or more articles as photometry files, IES XML, ULD files or PDF datasheets. Each
 * single-article overload wraps its article in a list and calls the list version. Each list method
 * asks the user for a target through an export dialog or a folder browser and shows a wait cursor
 * while it works. Outside demo mode it loads each article's luminaire through the database access
 * for that article's database label and hands the luminaire to the matching exporter. Datasheet
 * export is passed entirely to the PdfExporter built in the constructor.
 */
using System;
using System.Collections.Generic;
using Dial.PlugIns.Gold.Offline.Controller;
using Dial.PlugIns.Gold.Offline.DataAccess;
using Dial.PlugIns.Gold.Offline.Properties;
using Dial.PlugIns.Gold.Offline.Resources;
using Dial.PlugIns.Models;
using Dial.PlugInComponents.Model;
using Dial.PlugInComponents.Translations;
using Ookii.Dialogs.Wpf;
using Dial.IESTM33.Parsing;
using System.IO;
using System.Linq;
using System.Windows;
using Dial.FilepathGenerator.GenerationPattern;
using Dial.FilepathGenerator.GenerationPattern.Enums;
using Dial.Infrastructure.Logging;
using Dial.PhotometryExport.Export;
using Dial.PhotometryExport.Gui;
using Dial.PhotometryExport.Import;
using Dial.PhotometryExport.Import.Structure;
using Dial.PhotometryExport.Model;
using Dial.PhotometryExport.Model.Enumerations;
using Dial.PhotometryExport.PhotometrySuiteWrapping.Abstractions;
using PdfDocument.StructureArticle;
using ImportStructure = Dial.PhotometryExport.Import.Structure;
using PhotometrySuiteWrapping = Dial.PhotometryExport.PhotometrySuiteWrapping;

namespace Dial.PlugIns.Gold.Offline.Export
{
    public class Exporter
    {
        private readonly DatabaseAccess _databaseAccess;
        private readonly LocalizedConfiguration _config;
        private readonly ILogger _logger;
        /// <summary>
        /// In demo mode, photometry and ULD export write bundled resource files, and IES XML export
        /// does nothing. The flag is also passed on to the PdfExporter.
        /// </summary>
        private readonly bool _demoMode;

        private PdfExporter _pdfExporter;

        public Exporter(DatabaseAccess databaseAccess, LocalizedConfiguration config, LoggingController loggingController, bool demoMode)
        {
            _databaseAccess = databaseAccess;
            _config = config;
            _logger = loggingController.Factory.CreateForType<Exporter>();
            _demoMode = demoMode;

            // One PdfExporter is built here from the same dependencies and reused by both
            // ExportDatasheet overloads.
            _pdfExporter = new PdfExporter(databaseAccess, config, loggingController, demoMode);
        }

        public void ExportPhotometry(Article article)
        {
            ExportPhotometry(new List<Article> {article});
        }

        public void ExportPhotometry(List<Article> articles)
        {
            try
            {
                PhotometryExportDialog exportDialog = new PhotometryExportDialog(false);

                // Export goes ahead only when the dialog returns true. The file types, export path
                // and rotation angle are read from the dialog after it closes.
                if (exportDialog.ShowDialog() == true)
                {
                    using (new WaitCursor())
                    {
                        // Demo mode ignores the articles passed in and writes fixed sample files
                        // for the chosen file type.
                        if (_demoMode)
                        {
                            ExportDemoPhotometries(exportDialog.GetExportFileTypes, exportDialog.GetExportPath);
                        }
                        else
                        {
                            List<Structure.Article> luminaires = new List<Structure.Article>();
                            foreach (var articleToExport in articles)
                            {
                                // Every luminaire is loaded before any parsing starts, so one
                                // failing lookup stops the whole export. This call passes 0 as the
                                // second argument, while the other exports pass LanguageId.
                                var luminaire = _databaseAccess.GetDba(articleToExport.Database.Label)
                                    .GetLuminaireUsingFileCache(articleToExport.NodeId, 0);
                                luminaires.Add(luminaire);
                            }

                            var importer = new Importer();

                            // Output file names are built from the article fragment followed by
                            // the light source index, joined by a space.
                            FilenamePattern pattern = new FilenamePattern();
                            pattern.Separator = SeparatorOptions.Space;
                            pattern.PatternOptions.Add(new PatternFragment(DynamicPatternOptions.Article));
                            pattern.PatternOptions.Add(new PatternFragment(DynamicPatternOptions.LightsourceIndex));

                            // The importer turns the loaded luminaires into photometry models,
                            // using the chosen file types, naming pattern, target folder and
                            // rotation angle.
                            var photometryModels = importer.Parse(luminaires, exportDialog.GetExportFileTypes, pattern,
                                exportDialog.GetExportPath, exportDialog.GetRotationAngle, false, true);

                            PhotometrySuiteWrapping.Abstractions.IPhotometrySuiteWrapper wrapper =
                                new PhotometrySuiteWrapping.PhotometrySuiteWrapper();
                            // The exporter writes the files through the suite wrapper created just
                            // above, and a new wrapper is created for each export.
                            PhotometryExporter exporter = new PhotometryExporter(wrapper);

                            exporter.ExportFiles(photometryModels);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in the dialog, the loading, the parsing or the writing ends up here.
                // It is only logged with its message, the user is not told, and no step after the
                // failing one runs.
                _logger.Error("Can't export photometry. " + e.Message);
            }
        }

        /// <summary>
        /// FileType.Ldt writes only the LDT sample and FileType.Ies only the IES sample. Any other
        /// value writes both, each under a fixed name in exportPath, overwriting files with the
        /// same name.
        /// </summary>
        private void ExportDemoPhotometries(FileType fileType, string exportPath)
        {
            var contentDictionary = new Dictionary<string, byte[]>();

            if (fileType == FileType.Ldt)
            {
                contentDictionary.Add("DemoLdt.ldt", Resource.DemoLdt);
            }
            else if (fileType == FileType.Ies)
            {
                contentDictionary.Add("DemoIes.ies", Resource.DemoIes);
            }
            else
            {
                contentDictionary.Add("DemoLdt.ldt", Resource.DemoLdt);
                contentDictionary.Add("DemoIes.ies", Resource.DemoIes);
            }

            if (contentDictionary.Any())
            {
                foreach (var content in contentDictionary)
                {
                    File.WriteAllBytes(Path.Combine(exportPath, content.Key), content.Value);
                }
            }
        }

        public void ExportIesXml(Article article)
        {
            ExportIesXml(new List<Article> {article});
        }

        public void ExportIesXml(List<Article> articles)
        {
            if (_demoMode)
            {
                return;
            }

            using (new WaitCursor())
            {
                // This naming pattern is handed to the IES exporter for every article, and that
                // exporter resolves the placeholders.
                var dialogFilenameSearchPattern = "<Article_Name> <Article_Number> <Lamp_Name>";
                VistaFolderBrowserDialog dialog = new VistaFolderBrowserDialog();
                // The browser opens at the folder last used for IES XML export, which is kept in
                // the application settings.
                dialog.SelectedPath = Properties.Settings.Default.ExportPathIesXmls;
                // Returning here still disposes the wait cursor, because the return is inside the
                // using block.
                if (dialog.ShowDialog() == false)
                    return;

                try
                {
                    var exportPath = dialog.SelectedPath;
                    foreach (var article in articles)
                    {
                        var dba = _databaseAccess.GetDba(article.Database.Label);
                        var iesExporter = new IESTM33Exporter(dba);
                        
                        // The luminaire is loaded in the current language and cloned, so the
                        // exporter gets a copy and not the object returned by the lookup.
                        var luminaire = dba.GetLuminaireUsingFileCache(article.NodeId, _databaseAccess.LanguageId).Clone() as Structure.Article;

                        iesExporter.ExportIESTM33s(luminaire, exportPath, dialogFilenameSearchPattern);
                    }

                    // The folder is remembered only when every article exported without an
                    // exception. The ULD and datasheet exports save the folder even after a
                    // failure.
                    Properties.Settings.Default.ExportPathIesXmls = dialog.SelectedPath;
                    Properties.Settings.Default.Save();
                }
                catch (Exception e)
                {
                    _logger.Error("Can't export IES XML. " + e.Message);
                }
                finally
                {
                    // clean up memory
                    GC.Collect(); GC.WaitForPendingFinalizers();
                }
            }
        }

        public void ExportUld(Article article)
        {
            ExportUld(new List<Article> {article});
        }

        /// <summary>
        /// Unlike IES XML export, demo mode still asks for a folder here and then writes the sample
        /// ULD file into it.
        /// </summary>
        public void ExportUld(List<Article> articles)
        {
            using (new WaitCursor())
            {
                VistaFolderBrowserDialog dialog = new VistaFolderBrowserDialog();
                dialog.SelectedPath = Properties.Settings.Default.ExportPathUlds;
                if (dialog.ShowDialog() == false)
                    return;

                try
                {
                    var exportPath = dialog.SelectedPath;
                    if (_demoMode)
                    {
                        ExportDemoUld(dialog.SelectedPath);
                    }
                    else
                    {
                        foreach (var article in articles)
                        {
                            var luminaire = _databaseAccess.GetDba(article.Database.Label)
                                .GetLuminaireUsingFileCache(article.NodeId, _databaseAccess.LanguageId);

                            // Set filename and modify it
                            string destFileName = DeleteForbiddenCharactersFromFilename(article.Name + "_" + article.Number + ".uld");
                            // For example, name "Wall Light" and number "12/34" give "Wall
                            // Light_12/34.uld", which becomes "WallLight_1234.uld" before it is
                            // joined to the chosen folder.
                            string destPath = Path.Combine(exportPath, destFileName);

                            // create ULD content    
                            Structure.ULDEngine.CreateULDAndSaveToFile(luminaire, destPath, false);
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure stops the remaining articles, and files already written stay on
                    // disk.
                    _logger.Error("Can't export ULD file. " + e.Message);
                }

                // This runs after the catch, so the chosen folder is saved whether or not the
                // export succeeded.
                Properties.Settings.Default.ExportPathUlds = dialog.SelectedPath;
                Properties.Settings.Default.Save();
            }
        }

        private void ExportDemoUld(string exportPath)
        {
            // The sample file always has the same name, so a repeated demo export overwrites it.
            File.WriteAllBytes(Path.Combine(exportPath, "DemoLuminaire.uld"), Resource.DemoLuminaire);
        }

        public void ExportDatasheet(Article article)
        {
            _pdfExporter.ExportDatasheet(new List<Article>(){article});
        }

        public void ExportDatasheet(List<Article> articles)
        {
            _pdfExporter.ExportDatasheet(articles);
        }
        
        /// <summary>
        /// Removes &lt; &gt; : " / \ | ? * and spaces, one character type at a time. For example,
        /// "A: B?" becomes "AB". Every other character is kept, and nothing is put in place of the
        /// removed ones.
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
    }
}
