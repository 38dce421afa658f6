using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dial.Css.Api.Client.PlugIns;
using Dial.Css.Api.Client.PlugIns.Enums;
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Gold.Offline.Controller
{
    /// <summary>
    /// Hands one statistics entry per action to the statistics client; an entry names each article
    /// by its database label and number.
    /// </summary>
    public class StatisticsController
    {
        private readonly StatisticsClient _client = new StatisticsClient(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Dial.PlugIns.Gold.Offline", "Statistics.txt"));

        public void SendStatisticEntry(PlugInAction action, Article article)
        {
            SendStatisticEntry(action, new List<Article> { article });
        }

        public void SendStatisticEntry(PlugInAction action, List<Article> articles)
        {
            _client.SendEntry(action, articles.Select(a => a.Database.Label + ":" + a.Number));
        }
    }
}
