using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Dial.Dialux.LuminaireDataTools;
using Dial.PlugIns.Backend.DataCorrection;
using Dial.PlugIns.Gold.Offline.Controller;
using Dial.PlugIns.Gold.Offline.Model;
using Dial.PlugIns.Gold.Offline.Resources;
using Dial.PlugIns.Models;
using Dial.PlugInComponents;
using Dial.PlugInComponents.Model;
using NewDatabaseSupport;

namespace Dial.PlugIns.Gold.Offline.DataAccess
{
    /// <summary>
    /// Ein Singleton, dass den DataAccess zur Verfügung stellt.
    /// </summary>
    public class DatabaseAccess
    {        
        /// <summary>
        /// Lazy&lt;T&gt; defaults to thread-safe creation, so the application and all converters
        /// share exactly one instance.
        /// </summary>
        private static readonly Lazy<DatabaseAccess> LazyInstance = new Lazy<DatabaseAccess>(() => new DatabaseAccess());
        
        private Dial.Infrastructure.Logging.ILogger _logger;
        private LanguageController _languageController;
        private List<SearchTableLocationInformation> _searchTableLocationInformation;
        private string _databaseForManufacturerInfo;

        private int _nrDatabases;
        private int _nrLoadedDatabases;
        private bool _demoMode;

        public int LanguageId { get; private set; }
        public List<DbaRepository> DbaRepository { get; private set; }
        public List<Article> Articles { get; private set; }
        public List<Region> Regions { get; private set; }
        public ConcurrentDictionary<string, MergedGroup> Groups { get; private set; }
        public string DatabaseLabel { get; private set; }
        public bool IsBusy { get; set; }
                
        /// <summary>
        /// Converters take this reference when they are constructed. Its data members stay null
        /// until one of the Initialize methods has run.
        /// </summary>
        public static DatabaseAccess GetInstance()
        {            
            return LazyInstance.Value;
        }

        private DatabaseAccess()
        {            
        }

        /// <summary>
        ///  Initialisiert den DBA für eine Datenbank.
        /// </summary>
        /// <param name="searchTableLocationInformation"></param>
        /// <param name="loggingController"></param>
        /// <param name="languageController"></param>
        /// <param name="demoMode"></param>
        public void InitializeSingleDatabaseAccess(SearchTableLocationInformation searchTableLocationInformation,
            LoggingController loggingController, LanguageController languageController, bool demoMode)
        {
            // InitializeDatabaseAccess has to come before anything that logs, because it creates
            // _logger. The catch below depends on that. Passing 1 means ArticlesRead fires once
            // this single database has been merged.
            _demoMode = demoMode;
            InitializeDatabaseAccess(loggingController, languageController, 1);
            DatabaseLabel = searchTableLocationInformation.DatabaseLabel;
            // The catalogue file is always named Catalogue.dxb and sits in the same folder as the
            // search table.
            var dbPath = Path.Combine(Path.GetDirectoryName(searchTableLocationInformation.SearchTablePath), "Catalogue.dxb");
            // Bei der Demoversion wird versucht die SearchTables neu zu erstellen, falls diese nicht gefunden werden/vollständig sind.
            // D.h. wenn die Demoversion gestartet wird und keine Searchtables gefunden werden, sind diese im Installationsordner nicht vorhanden.
            // Diese können dann mit dem u.g. Code neu erzeugt werden.
            if (demoMode)
            {
                try
                {
                    // A false result ends the application. An exception is only logged, and
                    // start-up carries on with whatever search tables exist.
                    if (!(new NewDbSupporter(dbPath, string.Empty, Resource.SearchTableProfile).CheckAndBuildSearchTable(false, false)))
                    {
                        MessageBox.Show("Can't create SearchTables.", "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        // Environment.Exit ends the whole host process, not only the plug-in.
                        Environment.Exit(0);
                    }                    
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Can't create SearchTables");
                }                                
            }

            DbaRepository = new List<DbaRepository>();

            // DbaRepository
            var dba = InitializeDba(dbPath);
            dba.OpenDBConnection();
            DbaRepository.Add(new DbaRepository()
            {
                DatabaseLabel = DatabaseLabel, 
                Dba = dba, 
                UseReducedImages = dba.AreReducedImagesAvailable()
            });

            // Articles arrive through the StructureCreated event. ArticlesRead is raised later
            // from LoadProducts, not here.
            InitArticleStructureGenerator(searchTableLocationInformation.SearchTablePath);
        }

        /// <summary>
        /// Mit mehreren searchtables kann die multimode geöffnet werden.
        /// </summary>
        /// <param name="searchTableLocationInformation"></param>
        /// <param name="loggingController"></param>
        /// <param name="languageController"></param>
        /// <param name="databaseForManufacturerInfo"></param>
        public void InitializeMultiDatabaseAccess(List<SearchTableLocationInformation> searchTableLocationInformation,
            LoggingController loggingController, LanguageController languageController, string databaseForManufacturerInfo)
        {
            // _searchTableLocationInformation is set only here. In single mode it stays null, so
            // GetManufacturerInfo falls back to the first database.
            _databaseForManufacturerInfo = databaseForManufacturerInfo;
            _searchTableLocationInformation = searchTableLocationInformation;
            // Every list entry counts, duplicates included. ArticlesRead fires only after that
            // many LoadProducts calls have succeeded.
            InitializeDatabaseAccess(loggingController, languageController, searchTableLocationInformation.Count);

            DbaRepository = new List<DbaRepository>();

            // Wichtig: Parallel.ForEach als Multi-Task ist nur stabil, wenn alle Datenbanken ungleich sind.
            // Wenn z.B. 2x die Datenbank test.dxb als Datenquelle existiert und die Übersetzungen auf Englisch sind,
            // kann die Datenbank zur Laufzeit gelockt sein.

            Parallel.ForEach(searchTableLocationInformation, info =>
            {                                               
                var dbPath = Path.Combine(Path.GetDirectoryName(info.SearchTablePath), "Catalogue.dxb");
                var dba = InitializeDba(dbPath);
                dba.OpenDBConnection();
                // List<T> is not thread-safe, so adds from parallel iterations are locked. The
                // entry order follows completion order, so in multi mode the "first" database in
                // GetDba is not fixed.
                lock (DbaRepository)
                {
                    DbaRepository.Add(new DbaRepository()
                    {
                        DatabaseLabel = info.DatabaseLabel,
                        Dba = dba,
                        UseReducedImages = dba.AreReducedImagesAvailable()
                    });
                }
                // This runs outside the lock, so several databases are read at once. Merging into
                // the shared lists is serialized in LoadProducts.
                InitArticleStructureGenerator(info.SearchTablePath);

            });            
        }

        /// <summary>
        /// Initialisiert den dba.
        /// </summary>
        /// <param name="loggingController"></param>
        /// <param name="languageController"></param>
        private void InitializeDatabaseAccess(LoggingController loggingController, LanguageController languageController, int nrDatabases)
        {
            // IsBusy stays true until the last database has been merged in LoadProducts.
            IsBusy = true;
            _logger = loggingController.Factory.CreateForType<DatabaseAccess>();            
            _languageController = languageController;
            LanguageId = languageController.LanguageId;             
            _nrDatabases = nrDatabases;
            // The counter and collections are reset, so a repeated initialisation starts empty
            // instead of appending.
            _nrLoadedDatabases = 0;
            Articles = new List<Article>();
            Regions = new List<Region>();
            Groups = new ConcurrentDictionary<string, MergedGroup>();            
        }

        /// <summary>
        /// Erzeugt den Datenbankzugriff für eine Datenbankdatei mit aktiviertem Zwischenspeicher.
        /// </summary>
        /// <param name="dbFilePath"></param>
        /// <returns></returns>
        private Structure.DBA InitializeDba(string dbFilePath)
        {
            try
            {
                // The caches keep at most 100 articles and 1000 items, evicting the least recently
                // used. Changing these values trades memory for database reads.
                return new Structure.DBA(dbFilePath)
                {
                    UseCatalogueCache = true,
                    ArticleCacheLimit = 100,
                    ArticleCacheStrategy = Structure.DBA.CacheStrategy.LeastRecentlyUsed,
                    ItemCacheLimit = 1000,
                    ItemCacheStrategy = Structure.DBA.CacheStrategy.LeastRecentlyUsed
                };
            }
            catch (Exception e)
            {
                _logger.Error(e, "Can't initialize DBA");
                // The exception is rethrown after logging, so the caller fails. Inside
                // Parallel.ForEach it arrives wrapped in an AggregateException.
                throw;
            }
        }

        /// <summary>
        /// Generiert den ArticleStructureGenerator mit den geladenen Artikeln, Regionen und Gruppen, sobald die Artikel aller Datenbanken geladen sind, wird das Event <see cref="ArticlesRead"/> gestartet.
        /// </summary>
        /// <param name="searchTablePath"></param>
        private void InitArticleStructureGenerator(string searchTablePath)
        {
            try
            {
                var articleStructureGenerator = new ArticleStructureGenerator(searchTablePath);
                // Der Start der Methode ArticleStructureGenerator::ReadArticles initialisiert das Event StructureCreated.
                // Sind die Artikel die aktuell angezeigt werden sollen geladen wird dieses Event gestartet. 
                // Die geladenen Artikel, Regionen und Gruppen werden mit den aktuell geladenenen Artikeln, Regionen und Gruppen zusammengefasst.
                articleStructureGenerator.StructureCreated +=
                    () => { LoadProducts(articleStructureGenerator); };
                // The handler is attached before ReadArticles is called, so it is in place
                // whenever the event is raised.
                articleStructureGenerator.ReadArticles(false);
            }
            catch (Exception e)
            {
                // The database is counted as loaded without articles, so the others still raise
                // ArticlesRead.
                _logger.Error(e, "Can't generate article structure.");
                LoadProducts(new ArticleStructureGenerator(searchTablePath));
            }
        }

        /// <summary>
        /// Speichert die geladenen Artikel, Regionen und Gruppen.
        /// </summary>
        /// <param name="articleStructureGenerator"></param>
        private void LoadProducts(ArticleStructureGenerator articleStructureGenerator)
        {
            var nrLoadedDatabases = 0;
            // A named mutex is system-wide. It makes merges from the parallel loaders happen one
            // at a time, and it is also shared with any process that uses the same name.
            using (var mutex = new Mutex(false, "LoadProducts"))
            {
                var hasHandle = false;
                try
                {
                    // WaitOne has no timeout and blocks until ownership is gained.
                    hasHandle = mutex.WaitOne();
                    Articles.AddRange(articleStructureGenerator.Articles.Values);
                    MergeRegions(articleStructureGenerator.Regions);                    
                    MergeGroups(articleStructureGenerator.Groups);                    
                    // The counter goes up only after all three merges succeed. A database whose
                    // merge throws is never counted.
                    nrLoadedDatabases = ++_nrLoadedDatabases;
                }
                catch (Exception e)
                {
                    _logger.Error(e, hasHandle ? "Could not load data" : "Unable to get ownership of the mutex");
                }
                finally
                {
                    if (hasHandle)
                    {
                        mutex.ReleaseMutex();
                    }
                }
            }

            // With two databases, only the call that counted the second sees 2 == 2. Correction and
            // the event then run once, over the merged list.
            if (nrLoadedDatabases == _nrDatabases)
            {
                var dataCorrector = new DataCorrector();
                dataCorrector.CorrectArticleInfos(Articles);
                InvokeArticlesRead();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Wenn dieses Event gestartet wird sind die Artikel geladen und können der GUI übergeben werden.
        /// </summary>
        public event Action ArticlesRead;

        /// <summary>
        /// Startet das <see cref="ArticlesRead"/>-Event.
        /// </summary>
        private void InvokeArticlesRead()
        {
            // Having no subscriber is allowed. The event is raised on the thread that delivered
            // the last StructureCreated, so UI work in handlers may need the dispatcher.
            ArticlesRead?.Invoke();
        }

        /// <summary>
        /// Zusammenfassen von 2 Regionen.
        /// </summary>
        /// <param name="newRegions"></param>
        private void MergeRegions(ConcurrentDictionary<int, Region> newRegions)
        {
            // Region names are compared case-insensitively, so "Europe" and "EUROPE" merge. The
            // first region object is kept, and later ones only add their article lists. Duplicate
            // entries are not removed.
            foreach (var region in newRegions.Values)
            {
                if (!Regions.Any(r => r.Name.ToLower().Equals(region.Name.ToLower())))
                {
                    Regions.Add(region);
                }
                else
                {
                    var storedRegion = Regions
                        .First(r => r.Name.ToLower().Equals(region.Name.ToLower()));
                    // Die Liste der Artikel der Suchtabelle wird mit den neuen Artikeln erweitert.
                    storedRegion.UsedInArticles.AddRange(region.UsedInArticles);
                }
            }
        }

        /// <summary>
        /// Zusammenfassen von 2 Gruppen.
        /// </summary>
        /// <param name="newGroups"></param>
        private void MergeGroups(ConcurrentDictionary<string, Group> newGroups)
        {
            foreach (var groupTuple in newGroups)
            {
                // Group keys and element names match exactly, case included, unlike regions.
                if (!Groups.ContainsKey(groupTuple.Key))
                {
                    Groups.TryAdd(groupTuple.Key, new MergedGroup()
                    {
                        Name = groupTuple.Key,
                        Elements = new List<GroupElement>()
                    });
                }
                foreach (var groupElement in groupTuple.Value.Elements.Values)
                {
                    if (!Groups[groupTuple.Key].Elements.Any(e => e.Name.Equals(groupElement.Name)))
                    {
                        Groups[groupTuple.Key].Elements.Add(groupElement);
                    }
                    else
                    {
                        var storedGroupElement = Groups[groupTuple.Key].Elements.First(e => e.Name.Equals(groupElement.Name));
                        // Die Liste der Artikel der Suchtabelle wird mit den neuen Artikeln erweitert.
                        storedGroupElement.UsedInArticles.AddRange(groupElement.UsedInArticles);
                    }
                }
            }
        }

        #region Zugriff auf die Datenbank

        /// <summary>
        /// Überträgt einen Artikel an DIALux. Dazu wird zunächst über den Zwischenspeicher einen komplette Datensatz geladen, mit diesem Datensatz als ULD exportiert
        /// und dieses dann an DIALux übergeben.
        /// </summary>
        /// <param name="article"></param>
        public void SendToDialux(Article article)
        {
            // Disposing the WaitCursor restores the cursor on every exit path, including the early
            // returns.
            using (new WaitCursor())
            {
                // Wenn der DemoMode enabled ist wird der DemoLuminaire geladen und an DIALux gegeben.
                if (_demoMode)
                {
                    // In demo mode the article argument is ignored, and the same built-in
                    // luminaire is always sent.
                    var uldCreator = new ULDCreatorClass();
                    uldCreator.CreateFromSafearray(Resource.DemoLuminaire);
                    uldCreator.SendToProject();
                    return;
                }
                
                // The language is read live from the controller, not from the cached LanguageId.
                // GetDba throws if the article's label is not in the repository. This line is
                // outside the try below, so such exceptions propagate.
                var udblArticle = GetDba(article.Database.Label).GetLuminaireUsingFileCache(article.NodeId, _languageController.LanguageId);
                // An article with invalid photometry is only logged, and nothing is sent.
                if (Structure.ULDEngine.HasArticleInvalidPhotometries(udblArticle))
                {
                    _logger.Error("Article has invalid photometries: " + article.Name + "_" + article.Number);
                    return;
                }

                try
                {
                    Structure.ULDEngine.CreateULDAndSendToProject(udblArticle, false);
                }
                catch (Exception e)
                {
                    _logger.Error("Can't send article to DIALux. " + e.Message);
                }                
            }
        }

        /// <summary>
        /// Lädt das Bild für einen Artikel/Strahlengang.
        /// </summary>
        /// <param name="fileNodeId"></param>
        /// <param name="databaseLabel"></param>
        /// <returns></returns>
        public Structure.File LoadImageFile(int fileNodeId, string databaseLabel)
        {
            // 0 means no picture, and null is returned without touching the database.
            if (fileNodeId == 0)
            {
                return null;
            }

            var dba = GetDba(databaseLabel);
            // Wenn reduzierte Bilder verfügbar geladen zuerst das reduzierte Bild, wenn das dann noch fehlt, lade das große Bild.
            if (GetUseReducedImages(databaseLabel))
            {
                try
                {
                    // The full image is used only when this call throws. A null result is returned
                    // as it is.
                    return dba.GetReducedImageFile(fileNodeId, true, false);
                }
                catch (Exception)
                {
                    return dba.GetFile(fileNodeId, true, false);
                }
            }
            return dba.GetFile(fileNodeId, true, false);
        }

        /// <summary>
        /// Lädt aus der internen Datenbankvariable die Herstellerinformationen für zu der Region dieser Anwendung passen.
        /// </summary>
        /// <returns></returns>
        public Structure.ManufacturerInfo GetManufacturerInfo()
        {
            // Bestimmen von welcher Datenbank die Daten geladen werden sollen.
            var dbLabelForManufacturerInfo = _searchTableLocationInformation != null && _searchTableLocationInformation.Any(x => x.DatabaseInternalName.Equals(_databaseForManufacturerInfo))
                ? _searchTableLocationInformation.First(x => x.DatabaseInternalName.Equals(_databaseForManufacturerInfo)).DatabaseLabel
                : "";
            // The label is empty in single mode or when no entry has the configured internal name.
            // GetDba then takes the first database.
            var manufacturerInfoList = GetDba(dbLabelForManufacturerInfo).GetManufacturerInfoList(false);
            // Es wird nur eine Information erwartet => bei mehr als einer total zufällig die erste nehmen.
            return manufacturerInfoList?.Any() == true ? manufacturerInfoList[0] : null;
        }

        #endregion

        #region Zugriffs - und Sortiermethoden

        /// <summary>
        /// Liefert den Zugriff für eine bestimmte Datenbank <see cref="DbaRepository"/>, wenn das Label der Datenbank leer ist, wird die erste verfügbare Datenbank verwendet.
        /// </summary>
        /// <param name="databaseLabel"></param>
        /// <returns></returns>
        public Structure.DBA GetDba(string databaseLabel)
        {
            // DbaRepository is null before initialisation. An empty or whitespace label selects
            // the first entry, and First throws on an empty list.
            if (string.IsNullOrWhiteSpace(databaseLabel))
            {
                return DbaRepository.First().Dba;
            }

            // The label has to match exactly, case included. If none matches, First throws
            // InvalidOperationException.
            return DbaRepository.First(x => x.DatabaseLabel.Equals(databaseLabel)).Dba;
        }
        
        /// <summary>
        /// Prüft ob in der Datenbank reduzierte Bilder verfügbar sind.
        /// </summary>
        /// <param name="databaseLabel"></param>
        /// <returns></returns>
        public bool GetUseReducedImages(string databaseLabel)
        {
            // This uses the same label rules as GetDba.
            if (string.IsNullOrWhiteSpace(databaseLabel))
            {
                return DbaRepository.First().UseReducedImages;
            }

            return DbaRepository.First(x => x.DatabaseLabel.Equals(databaseLabel)).UseReducedImages;
        }

        /// <summary>
        /// Gibt das Array mit den Artikeln für die übergebenen Artikel-nodeIds zurück.
        /// </summary>
        /// <param name="articleIdentifiers"></param>
        /// <returns></returns>
        public List<Article> GetArticles(List<ArticleIdentifier> articleIdentifiers)
        {
            // The result keeps the input order. Any identifier without a matching article throws.
            // A null label matches by node id alone across all databases, while an empty string
            // still needs an exact label match.
            var articles = new List<Article>();
            foreach (var articleIdentifier in articleIdentifiers)
            {
                if (articleIdentifier.DatabaseLabel != null)
                {
                    articles.Add(Articles.First(a => a.NodeId == articleIdentifier.ArticleId && a.Database.Label.Equals(articleIdentifier.DatabaseLabel)));
                }
                else
                {
                    articles.Add(Articles.First(a => a.NodeId == articleIdentifier.ArticleId));
                }                
            }
            return articles;
        }
    }
    #endregion
}
