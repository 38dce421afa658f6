using System;
using System.IO;
using System.Linq;
using System.Windows;
using Dial.PlugIns.Gold.Offline.Controller;
using Dial.PlugIns.Gold.Offline.DataAccess;
using Dial.PlugIns.Gold.Offline.Properties;
using Dial.PlugIns.Gold.Offline.Resources;
using Dial.PlugIns.Gold.Offline.Updater;
using Dial.PlugIns.Gold.Offline.ViewModel;
using Dial.PlugIns.Models;

namespace Dial.PlugIns.Gold.Offline
{
    /// <summary>
    /// The start: reads the configuration, creates the controllers, the data access, the updater
    /// and the main view model, opens the window and loads the catalogue. "-demo" starts the demo.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var config = LocalizedConfiguration.Load(Resource.Configuration);
            var demoMode = e.Args.Contains("-demo");
            // The configuration gives the search tables relative to the program's folder.
            foreach (var database in config.Databases)
            {
                database.SearchTablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, database.SearchTablePath);
            }

            var loggingController = new LoggingController();
            var languageController = new LanguageController();
            var statisticsController = new StatisticsController();
            var databaseAccess = DatabaseAccess.GetInstance();
            var updater = new PlugInUpdater(loggingController, databaseAccess, config.Databases, config.ManufacturerOpkName);
            var mainContent = new MainContentViewModel(config, loggingController, statisticsController, updater, config.Databases, demoMode);

            // ArticlesRead comes from the reading thread while the data access is still busy, so
            // the database picker's echo of the new selection is dropped.
            databaseAccess.ArticlesRead += () => Dispatcher.Invoke(() => mainContent.InitializeArticleSearch(databaseAccess));
            mainContent.DatabaseSelected += database =>
            {
                Settings.Default.LastDatabase = database.DatabaseLabel;
                Settings.Default.Save();
                databaseAccess.InitializeSingleDatabaseAccess(database, loggingController, languageController, demoMode);
            };

            var window = new MainWindow { DataContext = mainContent };
            RestoreWindow(window);
            window.Closing += (sender, args) => SaveWindow(window);
            window.Show();

            if (config.ComprehensiveSearch)
            {
                databaseAccess.InitializeMultiDatabaseAccess(config.Databases, loggingController, languageController, config.DatabaseForManufacturerInfo);
            }
            else
            {
                var lastDatabase = config.Databases.FirstOrDefault(d => d.DatabaseLabel == Settings.Default.LastDatabase) ?? config.Databases.First();
                databaseAccess.InitializeSingleDatabaseAccess(lastDatabase, loggingController, languageController, demoMode);
            }
        }

        private static void RestoreWindow(Window window)
        {
            if (Settings.Default.WindowWidth > 0 && Settings.Default.WindowHeight > 0)
            {
                window.Width = Settings.Default.WindowWidth;
                window.Height = Settings.Default.WindowHeight;
            }

            if (Enum.TryParse(Settings.Default.WindowState, out WindowState windowState))
            {
                window.WindowState = windowState;
            }
        }

        /// <summary>
        /// The size kept is the normal one, so a maximised window comes back to it when restored.
        /// </summary>
        private static void SaveWindow(Window window)
        {
            Settings.Default.WindowWidth = window.RestoreBounds.Width;
            Settings.Default.WindowHeight = window.RestoreBounds.Height;
            // A window closed while minimised opens as a normal one.
            Settings.Default.WindowState = (window.WindowState == WindowState.Minimized ? WindowState.Normal : window.WindowState).ToString();
            Settings.Default.Save();
        }
    }
}
