/*
 * Wraps a search result row in a subclass that also carries the full Article it came from, so code
 * holding the row can reach the article too.
 */
using Dial.PlugInComponents.Model;
using Dial.PlugIns.Models;

namespace Dial.PlugIns.Gold.Offline.Model
{
    public class ExtendedResultListArticle : ResultListArticle
    {
        /// <summary>
        /// Copies the listed base properties one by one; any ResultListArticle property not named
        /// here keeps its default value on the new object.
        /// </summary>
        public ExtendedResultListArticle(ResultListArticle resultListArticle, Article article)
        {
            UpdateGuid = resultListArticle.UpdateGuid;
            NodeId = resultListArticle.NodeId;
            ArticleName = resultListArticle.ArticleName;
            ArticleNumber = resultListArticle.ArticleNumber;
            PictureId = resultListArticle.PictureId;
            LdcId = resultListArticle.LdcId;
            Power = resultListArticle.Power;
            Flux = resultListArticle.Flux;
            Cct = resultListArticle.Cct;
            Efficacy = resultListArticle.Efficacy;
            Dimensions = resultListArticle.Dimensions;
            EmergencyLightingProperty = resultListArticle.EmergencyLightingProperty;

            BaseArticle = article;
        }

        public Article BaseArticle { get; set; }
    }
}
