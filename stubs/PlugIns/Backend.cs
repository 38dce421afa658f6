// Stand-in for the maker's search back end (Dial.PlugIns.Backend): text search, sort orders,
// result-list rows, article details and the correction of the read articles.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dial.PlugInComponents.Model;
using Dial.PlugIns.Models;
using T = Dial.PlugInComponents.Translations.Translations;

namespace Dial.PlugIns.Backend
{
    internal static class ArticleValues
    {
        /// <summary>"33.3 lm/W", or empty when flux or power is not positive.</summary>
        public static string Efficacy(Article article)
        {
            return article.Flux > 0 && article.Power > 0
                ? (article.Flux / article.Power).ToString("0.#", CultureInfo.InvariantCulture) + " lm/W"
                : "";
        }

        /// <summary>The lamps' colour temperatures, e.g. "3000 K / 4000 K".</summary>
        public static string ColorTemperatures(Article article)
        {
            return string.Join(" / ", article.Lamps.Select(l => l.ColorTemperature).Where(c => !string.IsNullOrWhiteSpace(c)).Distinct().Select(c => c + " K"));
        }

        public static string Info(Article article, string key)
        {
            return article.AdditionalInfos.TryGetValue(key, out var value) ? value : "";
        }
    }
}

namespace Dial.PlugIns.Backend.ArticleSearch
{
    public class TextSearch
    {
        /// <summary>The articles in which every word of the text stands in the name, number or description, in any case.</summary>
        public List<Article> SearchByText(List<Article> articles, string text)
        {
            var words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            bool Has(string field, string word) => field != null && field.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0;
            return articles.Where(a => words.All(w => Has(a.Name, w) || Has(a.Number, w) || Has(a.DescriptionText, w))).ToList();
        }
    }
}

namespace Dial.PlugIns.Backend.ResultList
{
    public class SortDefinition
    {
        public string Name { get; set; }
        public Func<Article, object> Key { get; set; }
        public bool Descending { get; set; }
    }

    public class ArticleSortOrder
    {
        public List<SortDefinition> SortOrder { get; } = new List<SortDefinition>
        {
            new SortDefinition { Name = T.ArticleName, Key = a => a.Name },
            new SortDefinition { Name = T.ArticleNumber, Key = a => a.Number },
            new SortDefinition { Name = T.FluxHighestFirst, Key = a => a.Flux, Descending = true },
            new SortDefinition { Name = T.PowerLowestFirst, Key = a => a.Power }
        };
    }

    public class ArticleSorter
    {
        public List<Article> SortArticles(List<Article> articles, SortDefinition sortDefinition)
        {
            return (sortDefinition.Descending ? articles.OrderByDescending(sortDefinition.Key) : articles.OrderBy(sortDefinition.Key)).ToList();
        }
    }

    public class ArticleToResultListArticleConverter
    {
        public ResultListArticle ConvertArticle(Article article)
        {
            return new ResultListArticle
            {
                UpdateGuid = ArticleValues.Info(article, "UpdateGuid"),
                NodeId = article.NodeId,
                ArticleName = article.Name,
                ArticleNumber = article.Number,
                PictureId = article.Picture,
                LdcId = article.Ldc,
                Power = article.Power,
                Flux = article.Flux,
                Cct = ArticleValues.ColorTemperatures(article),
                Efficacy = ArticleValues.Efficacy(article),
                Dimensions = ArticleValues.Info(article, "Dimensions"),
                EmergencyLightingProperty = ArticleValues.Info(article, "EmergencyLighting")
            };
        }
    }
}

namespace Dial.PlugIns.Backend.ArticleDetails
{
    public class ArticleDetailsGenerator
    {
        /// <summary>The technical values by name, in reading order; the configured groups by their display names.</summary>
        public Dictionary<string, string> GetArticleDetails(Article article, LocalizedConfiguration config)
        {
            var details = new Dictionary<string, string>
            {
                { T.Power, $"{article.Power} W" },
                { T.LuminousFlux, $"{article.Flux} lm" },
                { T.TotalLuminousFlux, $"{article.TotalFlux} lm" },
                { T.Efficacy, ArticleValues.Efficacy(article) },
                { T.ColorTemperature, ArticleValues.ColorTemperatures(article) },
                { T.MountingType, string.Join(", ", article.MountingTypes.Select(m => m.MountingType)) }
            };
            AddGroup(details, article, config.Group1DisplayName, config.PictureSearchLevel1GroupKey);
            AddGroup(details, article, config.Group2DisplayName, config.PictureSearchLevel2GroupKey);
            return details;
        }

        private static void AddGroup(Dictionary<string, string> details, Article article, string displayName, string groupKey)
        {
            if (!string.IsNullOrWhiteSpace(displayName) && article.Groups.TryGetValue("Group" + groupKey, out var group))
            {
                details[displayName] = string.Join(", ", group.Elements.Values.Select(e => e.Name));
            }
        }
    }
}

namespace Dial.PlugIns.Backend.DataCorrection
{
    public class DataCorrector
    {
        /// <summary>Trims names and numbers, and gives an article without a total flux its flux.</summary>
        public void CorrectArticleInfos(List<Article> articles)
        {
            foreach (var article in articles)
            {
                article.Name = article.Name?.Trim();
                article.Number = article.Number?.Trim();
                if (article.TotalFlux <= 0)
                    article.TotalFlux = article.Flux;
            }
        }
    }
}
