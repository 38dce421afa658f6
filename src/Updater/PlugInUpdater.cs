/*
 * Checks catalogue update indexes in the background and, on the first positive result, asks the
 * user whether to run an external updater. The constructor builds one URI-based detector per
 * search table, each reading its timestamp from the Catalogue.dxb beside that table, adds one
 * detector with a null reader, and combines them. When the user agrees, UpdateAll writes an XML
 * file describing each database plus the current executable and its arguments, then launches
 * CatalogueUpdater.exe with that file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Dial.Catalogues.UpdateDetection;
using Dial.Catalogues.Updater.Xml;
using Dial.Infrastructure.Logging;
using Dial.PlugInComponents.Translations;
using Dial.PlugIns.Gold.Offline.Controller;
using Dial.PlugIns.Gold.Offline.DataAccess;
using Dial.PlugIns.Models;
using Application = System.Windows.Forms.Application;

namespace Dial.PlugIns.Gold.Offline.Updater
{
    public class PlugInUpdater
    {
        private readonly ILogger _logger;
        private readonly DatabaseAccess _databaseAccess;
        private readonly string _manufacturerOpkName;
        private readonly List<SearchTableLocationInformation> _searchTablePaths;
        /// <summary>
        /// Set once the prompt has been shown, so later IsUpdateAvailable events from any detector
        /// are ignored.
        /// </summary>
        private bool _updateNotificationDisplayed;

        private readonly string _nullDatabaseUpdateIndexUri = "http://www.catalogue-updates.example/base/NullDatabaseUpdateIndex.bin";
        /// <summary>
        /// The updater executable is looked for in an Updater folder under the application's
        /// startup path.
        /// </summary>
        private readonly string _updaterPath = Path.Combine(Application.StartupPath, "Updater", "CatalogueUpdater.exe");

        public PlugInUpdater(LoggingController loggingController, DatabaseAccess databaseAccess, List<SearchTableLocationInformation> searchTablePaths, string manufacturerOpkName)
        {
            _logger = loggingController.Factory.CreateForType<PlugInUpdater>();
            _databaseAccess = databaseAccess;
            _searchTablePaths = searchTablePaths;
            _manufacturerOpkName = manufacturerOpkName;

            // Checking starts as soon as the object is built; detection runs on a task, but
            // opening each DBA happens on the calling thread.
            CheckForUpdates();
        }

        private void CheckForUpdates()
        {
            try
            {
                var catalogueUpdateIndex = $"http://www.catalogue-updates.example/{_manufacturerOpkName}/CatalogueUpdateInformation.bin";

                // One detector per search table location; if opening any DBA throws, the catch
                // below logs it and no check starts at all.
                var updateDetectors = new List<IUpdateDetector>(_searchTablePaths.Select(x => GetUriBasedUpdateDetector(x, catalogueUpdateIndex)));

                // add null check for first start of the update process - needed to display the hint that a catalogue update is available
                var nullReferenceUpdateDetector = new UriBasedUpdateDetector(_nullDatabaseUpdateIndexUri, catalogueUpdateIndex, new NullMetadataReader(), Application.ProductVersion, _logger);
                updateDetectors.Add(nullReferenceUpdateDetector);

                // The handler is attached before the task starts, so no result can be raised
                // before OnUpdateAvailable listens.
                var updateDetector = new CompositeUpdateDetector(updateDetectors);
                updateDetector.IsUpdateAvailable += OnUpdateAvailable;
                // The check runs on a thread-pool thread, so OnUpdateAvailable may run off the UI
                // thread, and exceptions thrown inside the task are not caught by this try block.
                Task.Factory.StartNew(updateDetector.CheckForDatabaseUpdate);
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "CheckForUpdates failed");
            }
        }

        /// <summary>
        /// The DBA is opened here and handed to DbaMetadataReader, which reopens it only while its
        /// state is not-opened and closes it after each timestamp read.
        /// </summary>
        private UriBasedUpdateDetector GetUriBasedUpdateDetector(SearchTableLocationInformation searchTableLocationInformation, string catalogueUpdateIndex)
        {
            // In search plugins we need to open the DBA to gain updates meta data
            var catalogueDba = new Structure.DBA(Path.Combine(Path.GetDirectoryName(searchTableLocationInformation.SearchTablePath), "Catalogue.dxb"));
            catalogueDba.OpenDBConnection();

            return new UriBasedUpdateDetector(GetCatalogueDatabaseUpdateIndexUrl(searchTableLocationInformation.DatabaseInternalName), catalogueUpdateIndex, new DbaMetadataReader(catalogueDba), Application.ProductVersion, _logger);
        }

        /// <summary>
        /// For label "EU" the index lies in an EU subfolder of the manufacturer's folder; a null,
        /// empty or blank label puts it directly in the manufacturer's folder.
        /// </summary>
        private string GetCatalogueDatabaseUpdateIndexUrl(string label)
        {
            if (string.IsNullOrWhiteSpace(label))
            {
                return $"http://www.catalogue-updates.example/{_manufacturerOpkName}/CatalogueDatabaseUpdateIndex.bin";
            }

            return $"http://www.catalogue-updates.example/{_manufacturerOpkName}/{label}/CatalogueDatabaseUpdateIndex.bin";
        }

        /// <summary>
        /// Any result other than true, including null, leaves the flag unset, so a later positive
        /// result can still prompt.
        /// </summary>
        private void OnUpdateAvailable(bool? updateAvailable)
        {
            if (_updateNotificationDisplayed)
                return;

            if (updateAvailable == true)
            {
                _updateNotificationDisplayed = true;
                SuggestUpdate();
            }
        }

        /// <summary>
        /// Blocks on a modal Yes/No box; only Yes starts UpdateAll, and No still leaves the flag
        /// set, so no further prompt appears in this run.
        /// </summary>
        private void SuggestUpdate()
        {
            var title = Translations.UpdateAvailable;
            var message = Translations.OneOrMoreUpdatesAvailable;
            if (MessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                UpdateAll();
            }
        }

        /// <summary>
        /// Starts the updater with a xml-file containing necessary information.
        /// </summary>
        public void UpdateAll()
        {
            var commandLineArgs = Environment.GetCommandLineArgs();
            // Each argument after the first is wrapped in quotes; for app.exe, a, b this gives
            // app.exe "a" "b", while the first element, the program name, stays unquoted.
            var startupArguments = commandLineArgs.Any() ? commandLineArgs.Aggregate((cur, nxt) => $"{cur} \"{nxt}\"") : string.Empty;
            var catalogueUpdateInformationUrl = $"http://www.catalogue-updates.example/{_manufacturerOpkName}/CatalogueUpdateInformation.bin";

            // Select is lazy, so these entries are built only when enumerated; each database file
            // and Update folder sit beside its search table, and if GetDirectoryName gives null
            // the table path itself is used.
            var databaseUpdateInformation = _searchTablePaths.Select(x => new DatabaseUpdateInformation
            {
                CatalogueDatabaseUpdateIndexUrl = GetCatalogueDatabaseUpdateIndexUrl(x.DatabaseInternalName),
                DatabasePath = Path.Combine(Path.GetDirectoryName(x.SearchTablePath) ?? x.SearchTablePath, "Catalogue.dxb"),
                UpdateLabel = x.DatabaseLabel,
                UpdateFolderPath = Path.Combine(Path.GetDirectoryName(x.SearchTablePath) ?? x.SearchTablePath, "Update"),
            });

            var updateXmlBuilder = new UpdateXmlBuilder(new UpdateInformation
            {
                CatalogueExecutablePath = Application.ExecutablePath,
                CatalogueStartupArguments = startupArguments,
                CatalogueUpdateInformationUrl = catalogueUpdateInformationUrl,
                DatabaseUpdateInformation = databaseUpdateInformation,
                ErrorLogPath = Path.Combine(Path.GetTempPath(), _manufacturerOpkName, "Update", "Error.log")
            });

            // The XML file uses one fixed name per manufacturer in the temp folder.
            var xmlFile = Path.Combine(Path.GetTempPath(), _manufacturerOpkName + "_UpdateInfo.xml");
            updateXmlBuilder.Create(xmlFile);

            var startInfo = new ProcessStartInfo(_updaterPath, $"-xml \"{xmlFile}\"");
            var process = new Process
            {
                StartInfo = startInfo,
                EnableRaisingEvents = true
            };
            // EnableRaisingEvents must be true for Exited to fire; the handler deletes the XML
            // file once the updater process ends.
            process.Exited += (sender, args) => { File.Delete(xmlFile); };
            process.Start();
        }
    }
}
