using System;
using System.Globalization;
using System.Linq;
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Gold.Offline.Model
{
    /// <summary>
    /// A flat grid row that is copied once from an Article.
    /// </summary>
    public class DataGridViewArticle
    {
        public int ArticleId { get; set; }
        public string DatabaseLabel { get; set; }
        public string ArticleName { get; set; }
        public string ArticleNumber { get; set; }
        public string MountingType { get; set; }
        public double Flux { get; set; }
        public double Power { get; set; }
        public string Efficacy { get; set; }
        public int Cct { get; set; }

        public DataGridViewArticle(Article article)
        {
            ArticleId = article.NodeId;
            DatabaseLabel = article.Database.Label;
            ArticleName = article.Name;
            ArticleNumber = article.Number;
            // Throws when the article has no mounting type.
            MountingType = article.MountingTypes.First().MountingType;
            Power = article.Power;
            Flux = article.Flux;
            // Efficacy stays null unless flux and power are both positive. Example: 1000 / 30
            // gives "33.3", with a dot in every culture.
            if (article.Flux > 0 && article.Power > 0)
            {
                Efficacy = System.Math.Round(article.Flux / article.Power, 1).ToString(CultureInfo.InvariantCulture);
            }

            SetCct(article);
        }

        private void SetCct(Article article)
        {
            // Cct stays 0 when the first or the SortNo 0 equipment has no lamps or the colour
            // temperature is not a positive integer.
            if (article?.Equipments?.FirstOrDefault()?.Lamps?.Any() == true)
            {
                if (int.TryParse(GetDefaultEquipmentLamp(article)?.ColorTemperature, out var cct) && cct > 0)
                {
                    Cct = cct;
                }
            }
        }

        private Lamp GetDefaultEquipmentLamp(Article article)
        {
            // The SortNo 0 equipment is preferred. The check above covered only the first
            // equipment's lamps, so this one gives null when it has none.
            if (article.Equipments.Any(e => e.SortNo == 0))
            {
                return article.Equipments.First(e => e.SortNo == 0).Lamps.FirstOrDefault();
            }
            return article.Equipments.First().Lamps.First();
        }
    }
}
