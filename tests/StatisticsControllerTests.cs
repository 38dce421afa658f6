/*
 * Checks that StatisticsController appends a tab-separated line to Statistics.txt in the local
 * application data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dial.Css.Api.Client.PlugIns.Enums;
using Dial.PlugInComponents.Model;
using Dial.PlugIns.Gold.Offline.Controller;
using Xunit;

namespace Dial.PlugIns.Gold.Offline.Tests
{
    public class StatisticsControllerTests
    {
        [Fact]
        public void AnEntryNamesTheActionAndEachArticleByDatabaseAndNumber()
        {
            var articles = new List<Article>
            {
                new Article { Number = "A-1", Database = new Database { Label = "Indoor" } },
                new Article { Number = "B-2", Database = new Database { Label = "Outdoor" } }
            };

            new StatisticsController().SendStatisticEntry(PlugInAction.UldExported, articles);

            var entries = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Dial.PlugIns.Gold.Offline", "Statistics.txt");
            // Field 1 is the action's enum name and field 2 lists each article as label:number,
            // separated by semicolons; field 0 goes unchecked.
            var entry = File.ReadAllLines(entries).Last().Split('\t');
            Assert.Equal("UldExported", entry[1]);
            Assert.Equal("Indoor:A-1;Outdoor:B-2", entry[2]);
        }
    }
}
