/*
 * Drives a three-level picture search. Level 1 lists elements of one configured group. Picking one
 * lists the level-2 elements that share articles with it, and picking one of those shows the
 * matching articles as tiles. The shared state is the _level field (1, 2 or 3) plus the selected
 * level-1 and level-2 names: every loader sets them, and the selection, breadcrumb and hover
 * handlers branch on them. When a region other than Translations.Region is selected, each level
 * keeps only articles of that region. Hovering fills ItemName/ItemInfo, and leaving brings the
 * hint back after a one-second delay that a new hover cancels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Dial.PlugInComponents.Model;
using Dial.PlugInComponents.Translations;
using Dial.PlugIns.Backend.ArticleDetails;
using Dial.PlugIns.Gold.Offline.Controller;
using Dial.PlugIns.Gold.Offline.DataAccess;
using Dial.PlugIns.Gold.Offline.Model;
using Dial.PlugIns.Models;

namespace Dial.PlugIns.Gold.Offline.ViewModel
{
    internal class PictureSearchViewModel : ViewModelBase
    {
        public ICommand ItemSelectedCommand { get; set; }
        public ICommand BreadcrumbClickedCommand { get; set; }
        public ICommand MouseEnterCommand { get; set; }
        public ICommand MouseLeaveCommand { get; set; }
        private readonly DatabaseAccess _databaseAccess;
        private readonly RegionController _regionController;
        private readonly LoggingController _loggingController;
        private readonly StatisticsController _statisticsController;
        private readonly LocalizedConfiguration _config;
        /// <summary>
        /// Built as "Group" plus the configured key, so a key of 5 gives "Group5". The same string
        /// indexes both _databaseAccess.Groups and each article's own Groups.
        /// </summary>
        private readonly string _level1GroupKey;
        private readonly string _level2GroupKey;
        /// <summary>
        /// Set to 1, 2 or 3 by LoadLevel1Items, LoadLevel2Items and LoadArticles respectively;
        /// ShowInfo, HideInfo, ItemSelected and GetProductsFromGroup all branch on it.
        /// </summary>
        private int _level;
        private string _selectedItemLevel1;
        private string _selectedItemLevel2;
        /// <summary>
        /// Holds the pending delayed-hint task started by HideInfo, so that ShowInfo can cancel it
        /// before the hint reappears over a hovered item.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private readonly ArticleDetailsGenerator _articleDetailListGenerator;

        /// <summary>
        /// Keys are the levels a crumb returns to. SortedDictionary keeps them in display order,
        /// and because only the setter raises change notification, each in-place Add/Remove is
        /// followed by a refresh of the default collection view.
        /// </summary>
        private SortedDictionary<int, string> _breadcrumbs;
        public SortedDictionary<int, string> Breadcrumbs
        {
            get { return _breadcrumbs; }
            set
            {
                _breadcrumbs = value;
                RaisePropertyChanged("Breadcrumbs");
            }
        }

        private List<PictureSearchItem> _elements;
        public List<PictureSearchItem> Elements
        {
            get { return _elements; }
            set
            {
                _elements = value;
                RaisePropertyChanged("Elements");
            }
        }

        private ArticleDetailsViewModel _articleDetails;
        public ArticleDetailsViewModel ArticleDetails
        {
            get { return _articleDetails; }
            set
            {
                _articleDetails = value;
                RaisePropertyChanged("ArticleDetails");
            }
        }

        private string _itemName;
        public string ItemName
        {
            get { return _itemName; }
            set
            {
                _itemName = value;
                RaisePropertyChanged("ItemName");
            }
        }

        private string _itemInfo;
        public string ItemInfo
        {
            get { return _itemInfo; }
            set
            {
                _itemInfo = value;
                RaisePropertyChanged("ItemInfo");
            }
        }

        private Visibility _hintVisibility;
        public Visibility HintVisibility
        {
            get { return _hintVisibility; }
            set
            {
                _hintVisibility = value;
                RaisePropertyChanged("HintVisibility");
            }
        }

        private ArticleListTilesViewModel _articleList;
        public ArticleListTilesViewModel ArticleList
        {
            get { return _articleList; }
            set
            {
                _articleList = value;
                this.RaisePropertyChanged("ArticleList");
            }
        }

        /// <summary>
        /// The level-2 element whose articles are currently shown; HideInfo at level 3 reloads its
        /// summary.
        /// </summary>
        private GroupElement _selectedGroupElement;
        private bool _demoMode;

        /// <summary>
        /// Loads level-1 items immediately, so the view model is usable as soon as it is
        /// constructed; the breadcrumb root (key 0) is set afterwards.
        /// </summary>
        public PictureSearchViewModel(DatabaseAccess databaseAccess, LocalizedConfiguration config, RegionController regionController, LoggingController loggingController, StatisticsController statisticsController, bool demoMode)
        {
            _databaseAccess = databaseAccess;
            _config = config;
            _regionController = regionController;
            _loggingController = loggingController;
            _statisticsController = statisticsController;
            _demoMode = demoMode;
            _level1GroupKey = string.Format("Group{0}", _config.PictureSearchLevel1GroupKey);
            _level2GroupKey = string.Format("Group{0}", _config.PictureSearchLevel2GroupKey);
            _articleDetailListGenerator = new ArticleDetailsGenerator();

            // commands
            ItemSelectedCommand = new RelayCommand(ItemSelected);
            BreadcrumbClickedCommand = new RelayCommand(BreadcrumbClicked);
            MouseEnterCommand = new RelayCommand(ShowInfo);
            // HideInfo takes no argument, so the command parameter is discarded.
            MouseLeaveCommand = new RelayCommand((param) =>
            {
                HideInfo();
            });

            // generate content
            LoadLevel1Items();

            // generate breadcrumbs
            Breadcrumbs = new SortedDictionary<int, string>
            {
                { 0, Translations.SearchByApplication }
            };
        }

        /// <summary>
        /// Shows the top level and sets _level to 1, either from the selected region's articles or
        /// from the whole level-1 group.
        /// </summary>
        private void LoadLevel1Items()
        {
            IEnumerable<PictureSearchItem> items;
            if (_regionController.SelectedRegion != Translations.Region)
            {
                // First throws if no region has the selected name. Distinct removes the repeats
                // that occur when several of the region's articles carry the same level-1 element.
                items = _databaseAccess.Regions.First(r => r.Name.Equals(_regionController.SelectedRegion)).UsedInArticles
                    .SelectMany(a => a.Groups[_level1GroupKey].Elements.Values)
                    .Distinct()
                    .OrderBy(e => e.SortNo).ThenBy(e => e.Name)
                    .Select(e => new PictureSearchItem(e));
            }
            else
            {
                // No region filter: every element of the level-1 group, sorted by SortNo then
                // Name.
                items = _databaseAccess.Groups[_level1GroupKey].Elements
                .OrderBy(e => e.SortNo).ThenBy(e => e.Name)
                .Select(e => new PictureSearchItem(e));
            }
            Elements = items.ToList();
            _level = 1;
        }

        /// <summary>
        /// Shows the level-2 elements that occur together with the chosen level-1 item, and stores
        /// that item's name for later breadcrumb reloads.
        /// </summary>
        private void LoadLevel2Items(string selectedItemLevel1)
        {
            _selectedItemLevel1 = selectedItemLevel1;
            // Collects the level-2 element names used by the articles of the chosen level-1
            // element, de-duplicated by name rather than by instance.
            IEnumerable<string> names = _databaseAccess.Groups[_level1GroupKey].Elements
                    .First(e => e.Name.Equals(selectedItemLevel1)).UsedInArticles
                    .SelectMany(x => x.Groups[_level2GroupKey].Elements.Values)
                    .Select(e => e.Name)
                    .Distinct();
            List<GroupElement> groupElements = new List<GroupElement>();
            // Maps each name back to the element held in the database's level-2 group, so later
            // lookups and NodeIds refer to those instances.
            foreach (string name in names)
            {
                groupElements.Add(_databaseAccess.Groups[_level2GroupKey].Elements.First(e => e.Name.Equals(name)));
            }
            if (_regionController.SelectedRegion != Translations.Region)
            {
                // An element stays only with an article that is in the region and also belongs to
                // the chosen level-1 item. Assumes every entry of UsedInArticles is an Article; the
                // explicit cast throws otherwise.
                groupElements = groupElements.Where(e => e.UsedInArticles.Any(a => ((Article)a).Regions.Any(r => r.Name.Equals(_regionController.SelectedRegion))
                    && a.Groups[_level1GroupKey].Elements.Any(g => g.Value.Name.Equals(_selectedItemLevel1)))).ToList();
            }
            // Runs after _selectedItemLevel1 is assigned, which GroupElementHasArticles depends
            // on; it drops elements with no article in the chosen level-1 item.
            groupElements = groupElements
                    .Where(e => GroupElementHasArticles(e.Name))
                    .OrderBy(e => e.SortNo).ThenBy(e => e.Name)
                    .ToList();

            List<PictureSearchItem> elements = new List<PictureSearchItem>();
            foreach (GroupElement groupElement in groupElements)
            {
                // A Picture of 0 means the element has no picture of its own. The first article of
                // the element that also belongs to the chosen level-1 item then lends its picture
                // and database label.
                if (groupElement.Picture == 0)
                {
                    Article template = _databaseAccess.Groups[_level2GroupKey].Elements.First(e => e.Name.Equals(groupElement.Name))
                        .UsedInArticles.First(a => a.Groups[_level1GroupKey].Elements.Any(e => e.Value.Name.Equals(_selectedItemLevel1))) as Article;
                    elements.Add(new PictureSearchItem(groupElement, template.Picture, template.Database.Label));
                }
                else
                {
                    elements.Add(new PictureSearchItem(groupElement));
                }
                
            }
            Elements = elements;
            _level = 2;
        }

        /// <summary>
        /// Shows the article tiles for the chosen level-2 element and moves to level 3.
        /// </summary>
        private void LoadArticles(string selectedItemLevel2)
        {
            Elements = null;
            _selectedItemLevel2 = selectedItemLevel2;
            // Stores the element for HideInfo's level-3 branch; First throws if no level-2 element
            // has this name.
            _selectedGroupElement = _databaseAccess.Groups[_level2GroupKey].Elements
                .First(e => e.Name.Equals(selectedItemLevel2));

            // Keeps only articles that also carry the selected level-1 item, then converts each
            // with as to Article.
            IEnumerable<Article> articles = _selectedGroupElement.UsedInArticles
                    .Where(a => a.Groups[_level1GroupKey].Elements.Any(e => e.Value.Name.Equals(_selectedItemLevel1)))
                    .Select(a => a as Article);
            
            if (_regionController.SelectedRegion != Translations.Region)
            {
                articles = articles.Where(a => a.Regions.Any(r => r.Name.Equals(_regionController.SelectedRegion)));
            }
            // Articles sort by SortNo descending, whereas group elements elsewhere sort ascending.
            articles = articles
                    .OrderByDescending(a => a.SortNo).ThenBy(a => a.Name);

            // show articles
            ArticleList = new ArticleListTilesViewModel(_databaseAccess, _config, _loggingController, _statisticsController, _demoMode);
            // Tile events are routed back here: article pages and hover text are handled locally,
            // while image and LDC requests are re-raised through this class's own events.
            ArticleList.ShowArticle += ShowArticlePage;
            ArticleList.ShowInfo += ShowInfo;
            ArticleList.HideInfo += HideInfo;
            ArticleList.ShowImage += InvokeShowImage;
            ArticleList.ShowLdc += InvokeShowLdc;
            ArticleList.ShowArticles(articles.ToList());

            // Must be set before LoadGroupInfos, so that GetProductsFromGroup takes its level-2/3
            // branch and filters by the level-1 item.
            _level = 3;

            LoadGroupInfos(_selectedGroupElement);
        }

        /// <summary>
        /// True when the named level-2 element has at least one article that also belongs to
        /// _selectedItemLevel1.
        /// </summary>
        private bool GroupElementHasArticles(string groupName)
        {
            return _databaseAccess.Groups[_level2GroupKey].Elements
                .First(e => e.Name.Equals(groupName)).UsedInArticles
                .Where(a => a.Groups[_level1GroupKey].Elements.Any(e => e.Value.Name.Equals(_selectedItemLevel1))).Any();
        }

        /// <summary>
        /// Returns to level 1 and drops every crumb except the root, along with any tiles or
        /// details. It leaves ItemName, ItemInfo and HintVisibility as they are.
        /// </summary>
        public void ResetPictureSearch()
        {
            LoadLevel1Items();
            DeleteBreadcrumbsFromIndex(0);
            ArticleList = null;
            ArticleDetails = null;
        }

        /// <summary>
        /// Only levels 1 and 2 react; a selection at level 3 changes nothing here.
        /// </summary>
        private void ItemSelected(object value)
        {
            if (value != null)
            {
                PictureSearchItem item = value as PictureSearchItem;
                if (item != null)
                {
                    if (_level == 1)
                    {
                        // Add throws if the key already exists, so deeper crumbs must already have
                        // been removed, as BreadcrumbClicked and ResetPictureSearch do.
                        Breadcrumbs.Add(1, item.Name);
                        LoadLevel2Items(item.Name);
                    }
                    else if (_level == 2)
                    {
                        Breadcrumbs.Add(2, item.Name);
                        LoadArticles(item.Name);
                    }
                    CollectionViewSource.GetDefaultView(Breadcrumbs).Refresh();
                }
            }
        }

        /// <summary>
        /// Opens the details of one article; its Close handler clears the details and removes crumb
        /// 3 again.
        /// </summary>
        private void ShowArticlePage(Article article)
        {
            ArticleDetailsViewModel avm = new ArticleDetailsViewModel(_databaseAccess, article, _config, _loggingController, _statisticsController, _demoMode);
            avm.Close += () =>
                {
                    ArticleDetails = null;
                    Breadcrumbs.Remove(3);
                    CollectionViewSource.GetDefaultView(Breadcrumbs).Refresh();
                };
            avm.ShowLdc += InvokeShowLdc;
            avm.ShowImage += InvokeShowImage;
            ArticleDetails = avm;
        }

        /// <summary>
        /// The clicked crumb's key arrives as the command parameter and is converted with
        /// Convert.ToInt16, so both a number and a numeric string work. Each branch reloads that
        /// level from the stored names and trims the crumbs above it.
        /// </summary>
        private void BreadcrumbClicked(object value)
        {
            if (value != null)
            {
                ItemName = string.Empty;
                ItemInfo = string.Empty;
                short level = Convert.ToInt16(value);
                if (level == 0)
                {
                    LoadLevel1Items();
                    DeleteBreadcrumbsFromIndex(0);
                    ArticleDetails = null;
                    ArticleList = null;
                    HintVisibility = Visibility.Visible;
                }
                else if (level == 1)
                {
                    // Reloads level 2 from the stored level-1 name, keeping crumbs 0 and 1.
                    LoadLevel2Items(_selectedItemLevel1);
                    DeleteBreadcrumbsFromIndex(1);
                    ArticleDetails = null;
                    ArticleList = null;
                    HintVisibility = Visibility.Visible;
                }
                else if (level == 2)
                {
                    // Rebuilds the tile list for the stored level-2 name; only the details view is
                    // closed, and the hint is left unchanged.
                    LoadArticles(_selectedItemLevel2);
                    DeleteBreadcrumbsFromIndex(2);
                    ArticleDetails = null;
                }
            }
        }

        /// <summary>
        /// Removes every key greater than index, so index 1 with keys {0, 1, 2} leaves {0, 1}.
        /// </summary>
        private void DeleteBreadcrumbsFromIndex(int index)
        {
            List<int> keysToRemove = new List<int>();
            // Keys are collected first because removing entries while enumerating Keys would
            // invalidate the enumerator.
            foreach (var key in Breadcrumbs.Keys)
            {
                if (key > index)
                {
                    keysToRemove.Add(key);
                }
            }
            foreach (int i in keysToRemove)
            {
                Breadcrumbs.Remove(i);
            }
            CollectionViewSource.GetDefaultView(Breadcrumbs).Refresh();
        }

        /// <summary>
        /// At level 3 the hovered value is a tile's ExtendedResultListArticle; at levels 1 and 2 it
        /// is a PictureSearchItem, and the explicit casts throw on anything else.
        /// </summary>
        private void ShowInfo(object value)
        {
            if (value != null)
            {
                if (_level == 3)
                {
                    var item = (ExtendedResultListArticle)value;
                    LoadArticleInfos(item.BaseArticle);
                }
                else
                {
                    var item = (PictureSearchItem)value;
                    HintVisibility = Visibility.Hidden;
                    // Cancels a pending delayed hint so it does not reappear while an item is
                    // hovered.
                    if (_cancellationTokenSource != null)
                    {
                        _cancellationTokenSource.Cancel();
                        _cancellationTokenSource.Dispose();
                        _cancellationTokenSource = null;
                    }
                    string groupKey = _level == 1 ? _level1GroupKey : _level2GroupKey;
                    // Looks the element up by NodeId in the group of the current level; First
                    // throws if none matches.
                    GroupElement groupElement = _databaseAccess.Groups[groupKey].Elements.First(e => e.NodeId == item.Id);
                    LoadGroupInfos(groupElement);
                }
            }
        }

        /// <summary>
        /// Builds a summary for a group element: the product count, then lumen, watt and kelvin
        /// ranges, then the description. For example, fluxes of 800 and 1200 give "800 - 1200 lm",
        /// while equal values give "800 lm".
        /// </summary>
        private void LoadGroupInfos(GroupElement groupElement)
        {
            ItemName = groupElement.Name;
            List<Article> products = GetProductsFromGroup(groupElement).Select(x => x as Article).ToList();
            // Min and Max throw on an empty list, so the group must yield at least one product.
            double min = products.Min(a => a.TotalFlux), max = products.Max(a => a.TotalFlux);
            string totalFlux = min == max ? $"{min} lm" : $"{min} - {max} lm";
            min = products.Min(a => a.Power); max = products.Max(a => a.Power);
            string power = min == max ? $"{min} W" : $"{min} - {max} W";
            string cct = string.Empty;
            // Only lamp colour temperatures that parse as integers are counted; when none do, the
            // CCT line stays empty.
            var colorTemperatures = products.SelectMany(a => a.Lamps.Where(l => Int32.TryParse(l.ColorTemperature, out int _)).Select(l => Convert.ToInt32(l.ColorTemperature))).Distinct().ToList();
            if (colorTemperatures.Any())
            {
                int minCct = colorTemperatures.Min(); int maxCct = colorTemperatures.Max();
                cct = minCct == maxCct ? $"{minCct} K" : $"{minCct} - {maxCct} K";
            }

            // The description, when present, is separated from the ranges by a blank line.
            string info = string.IsNullOrWhiteSpace(groupElement.DescriptionText) ? "" : "\r\n\r\n" + groupElement.DescriptionText;
            ItemInfo = $"{products.Count} {Translations.Products}\r\n\r\n{totalFlux}\r\n{power}\r\n{cct}{info}";
        }

        /// <summary>
        /// At level 1, returns all articles of the element. At levels 2 and 3, re-finds the element
        /// by NodeId in the level-2 group and keeps only articles of the selected level-1 item. Any
        /// other level gives an empty list.
        /// </summary>
        private List<BaseArticle> GetProductsFromGroup(GroupElement groupElement)
        {
            if (_level == 1)
            {
                return groupElement.UsedInArticles;
            }
            else if (_level > 1)
            {
                return _databaseAccess.Groups[_level2GroupKey].Elements.First(e => e.NodeId == groupElement.NodeId).UsedInArticles
                    .Where(a => a.Groups[_level1GroupKey].Elements.Any(e => e.Value.Name.Equals(_selectedItemLevel1)))
                    .ToList();
            }
            return new List<BaseArticle>();
        }

        /// <summary>
        /// Hover text for a single article: its number, a blank line, one "key: value" line per
        /// generated detail, then the description if there is one.
        /// </summary>
        private void LoadArticleInfos(Article article)
        {
            ItemName = article.Name;
            var infoDict = _articleDetailListGenerator.GetArticleDetails(article, _config);
            string info = article.Number + "\r\n\r\n";
            foreach (KeyValuePair<string, string> kv in infoDict)
            {
                info += kv.Key + ": " + kv.Value + "\r\n";
            }
            if (!string.IsNullOrWhiteSpace(article.DescriptionText))
            {
                info += "\r\n" + article.DescriptionText;
            }
            ItemInfo = info;
        }

        /// <summary>
        /// At level 3, leaving a tile restores the summary of the shown group. Otherwise the text
        /// is cleared and the hint returns after one second.
        /// </summary>
        private void HideInfo()
        {
            if (_level == 3)
            {
                LoadGroupInfos(_selectedGroupElement);
            }
            else
            {
                ItemName = string.Empty;
                ItemInfo = string.Empty;
                _cancellationTokenSource = new CancellationTokenSource();
                CancellationToken cancellationToken = _cancellationTokenSource.Token;
                // The token is passed to StartNew, so a cancellation before the task starts skips
                // it. It is also checked after the sleep, so a hover within that second keeps the
                // hint hidden.
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(1000);
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }
                    HintVisibility = Visibility.Visible;
                }, cancellationToken);
            }
        }

        /// <summary>
        /// Raised for image requests coming from the article tiles or the article details.
        /// </summary>
        public event Action<Article> ShowImage;
        private void InvokeShowImage(Article article)
        {
            this.ShowImage?.Invoke(article);
        }

        /// <summary>
        /// Raised for LDC requests coming from the article tiles or the article details.
        /// </summary>
        public event Action<Article> ShowLdc;
        private void InvokeShowLdc(Article article)
        {
            this.ShowLdc?.Invoke(article);
        }
    }
}
