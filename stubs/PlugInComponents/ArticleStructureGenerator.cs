// Stand-in for the maker's search-table reader. The stand-in's search table is an XML file
// (root SearchTable with the database Label; Region, GroupElement and Article elements), made
// from Catalogue.dxb by NewDatabaseSupport.NewDbSupporter.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Dial.PlugInComponents.Model;

namespace Dial.PlugInComponents
{
    public class ArticleStructureGenerator
    {
        private readonly string _searchTablePath;

        public ConcurrentDictionary<int, Article> Articles { get; } = new ConcurrentDictionary<int, Article>();
        public ConcurrentDictionary<int, Region> Regions { get; } = new ConcurrentDictionary<int, Region>();
        public ConcurrentDictionary<string, Group> Groups { get; } = new ConcurrentDictionary<string, Group>();

        /// <summary>Raised once Articles, Regions and Groups are filled.</summary>
        public event Action StructureCreated;

        public ArticleStructureGenerator(string searchTablePath)
        {
            _searchTablePath = searchTablePath;
        }

        /// <summary>
        /// Loads the search table, throwing when it can't be read, and builds the structure on the
        /// calling thread when synchronous, else on a worker.
        /// </summary>
        public void ReadArticles(bool synchronous)
        {
            var root = XDocument.Load(_searchTablePath).Root;
            if (synchronous)
                Read(root);
            else
                Task.Run(() => Read(root));
        }

        private void Read(XElement root)
        {
            var database = new Database { Label = (string)root.Attribute("Label") };

            foreach (var element in root.Elements("Region"))
            {
                var id = (int)element.Attribute("Id");
                Regions[id] = new Region { Name = (string)element.Attribute("Name") };
            }

            var groupElements = new Dictionary<int, KeyValuePair<string, GroupElement>>();
            foreach (var element in root.Elements("GroupElement"))
            {
                var groupElement = new GroupElement
                {
                    NodeId = (int)element.Attribute("Id"),
                    Name = (string)element.Attribute("Name"),
                    Picture = (int?)element.Attribute("Picture") ?? 0,
                    SortNo = (int?)element.Attribute("SortNo") ?? 0,
                    DescriptionText = (string)element.Attribute("Description"),
                    Database = database
                };
                var key = "Group" + (string)element.Attribute("Key");
                Groups.GetOrAdd(key, k => new Group()).Elements[groupElement.NodeId] = groupElement;
                groupElements[groupElement.NodeId] = new KeyValuePair<string, GroupElement>(key, groupElement);
            }

            foreach (var element in root.Elements("Article"))
            {
                var article = ReadArticle(element, database);
                foreach (var key in Groups.Keys)
                {
                    article.Groups[key] = new Group();
                }
                foreach (var id in Ids(element, "Groups"))
                {
                    var groupElement = groupElements[id];
                    article.Groups[groupElement.Key].Elements[id] = groupElement.Value;
                    groupElement.Value.UsedInArticles.Add(article);
                }
                foreach (var id in Ids(element, "Regions"))
                {
                    article.Regions.Add(Regions[id]);
                    Regions[id].UsedInArticles.Add(article);
                }
                Articles[article.NodeId] = article;
            }

            StructureCreated?.Invoke();
        }

        private static Article ReadArticle(XElement element, Database database)
        {
            var article = new Article
            {
                NodeId = (int)element.Attribute("Id"),
                Name = (string)element.Attribute("Name"),
                Number = (string)element.Attribute("Number"),
                DescriptionText = (string)element.Attribute("Description"),
                Picture = (int?)element.Attribute("Picture") ?? 0,
                Ldc = (int?)element.Attribute("Ldc") ?? 0,
                Power = (double?)element.Attribute("Power") ?? 0,
                Flux = (double?)element.Attribute("Flux") ?? 0,
                TotalFlux = (double?)element.Attribute("TotalFlux") ?? 0,
                SortNo = (int?)element.Attribute("SortNo") ?? 0,
                Database = database
            };
            article.MountingTypes.AddRange(element.Elements("MountingType").Select(m => new ArticleMountingType { MountingType = m.Value }));
            foreach (var equipmentElement in element.Elements("Equipment"))
            {
                var equipment = new Equipment { SortNo = (int?)equipmentElement.Attribute("SortNo") ?? 0 };
                equipment.Lamps.AddRange(equipmentElement.Elements("Lamp").Select(l => new Lamp { ColorTemperature = (string)l.Attribute("ColorTemperature") }));
                article.Equipments.Add(equipment);
            }
            foreach (var info in element.Elements("Info"))
            {
                article.AdditionalInfos[(string)info.Attribute("Key")] = (string)info.Attribute("Value");
            }
            return article;
        }

        private static IEnumerable<int> Ids(XElement element, string attribute)
        {
            return ((string)element.Attribute(attribute) ?? "")
                .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(int.Parse);
        }
    }
}
