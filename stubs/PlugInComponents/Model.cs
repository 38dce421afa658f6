// Stand-in for the maker's Dial.PlugInComponents.Model library: the search-table model of the
// catalogue's articles, filled by ArticleStructureGenerator from the stand-in's search table.
using System.Collections.Generic;
using System.Linq;

namespace Dial.PlugInComponents.Model
{
    /// <summary>The database an article or group element comes from.</summary>
    public class Database
    {
        public string Label { get; set; }
    }

    /// <summary>What group elements list: the fields that the picture search reads.</summary>
    public class BaseArticle
    {
        public int NodeId { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public int Picture { get; set; }
        public int SortNo { get; set; }
        public Database Database { get; set; }

        /// <summary>The article's elements of each group, keyed Group&lt;key&gt;; every group key of the search table is present.</summary>
        public Dictionary<string, Group> Groups { get; } = new Dictionary<string, Group>();
    }

    public class Article : BaseArticle
    {
        public string DescriptionText { get; set; }
        public int Ldc { get; set; }
        public double Power { get; set; }
        public double Flux { get; set; }
        public double TotalFlux { get; set; }
        public List<ArticleMountingType> MountingTypes { get; } = new List<ArticleMountingType>();
        public List<Equipment> Equipments { get; } = new List<Equipment>();
        public Dictionary<string, string> AdditionalInfos { get; } = new Dictionary<string, string>();
        public List<Region> Regions { get; } = new List<Region>();

        /// <summary>The lamps of all equipments.</summary>
        public List<Lamp> Lamps => Equipments.SelectMany(e => e.Lamps).ToList();
    }

    public class ArticleMountingType
    {
        public string MountingType { get; set; }
    }

    public class Equipment
    {
        public int SortNo { get; set; }
        public List<Lamp> Lamps { get; } = new List<Lamp>();
    }

    public class Lamp
    {
        public string ColorTemperature { get; set; }
    }

    public class Region
    {
        public string Name { get; set; }
        public List<Article> UsedInArticles { get; } = new List<Article>();
    }

    public class Group
    {
        /// <summary>The elements by node id.</summary>
        public Dictionary<int, GroupElement> Elements { get; } = new Dictionary<int, GroupElement>();
    }

    public class GroupElement
    {
        public int NodeId { get; set; }
        public string Name { get; set; }
        public int Picture { get; set; }
        public int SortNo { get; set; }
        public string DescriptionText { get; set; }
        public Database Database { get; set; }
        public List<BaseArticle> UsedInArticles { get; } = new List<BaseArticle>();
    }
}
