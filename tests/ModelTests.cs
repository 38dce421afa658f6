/*
 * Checks the model types built from catalogue data. DataGridViewArticle is tested for its efficacy
 * and its choice of colour temperature. PictureSearchItem is tested for its picture fallback and
 * its database label. DbaMetadataReader is tested for reading the timestamp and for leaving the
 * DBA closed. Two helpers build the articles and equipments the tests feed in.
 */
using Dial.PlugInComponents.Model;
using Dial.PlugIns.Gold.Offline.Model;
using Dial.PlugIns.Gold.Offline.Updater;
using Xunit;

namespace Dial.PlugIns.Gold.Offline.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// Every built article gets database label A and one mounting type, so only flux, power and
        /// equipments vary between tests.
        /// </summary>
        private static Article Article(double flux, double power, params Equipment[] equipments)
        {
            var article = new Article { Database = new Database { Label = "A" }, Flux = flux, Power = power };
            article.MountingTypes.Add(new ArticleMountingType { MountingType = "Recessed" });
            article.Equipments.AddRange(equipments);
            return article;
        }

        /// <summary>
        /// Adds one lamp for each colour temperature string given. With none, the equipment has no
        /// lamps at all.
        /// </summary>
        private static Equipment Equipment(int sortNo, params string[] colorTemperatures)
        {
            var equipment = new Equipment { SortNo = sortNo };
            foreach (var colorTemperature in colorTemperatures)
            {
                equipment.Lamps.Add(new Lamp { ColorTemperature = colorTemperature });
            }
            return equipment;
        }

        [Fact]
        public void DataGridViewArticleGivesEfficacyOnlyForPositiveFluxAndPower()
        {
            // 1000 lm divided by 30 W is 33.33, which is expected as "33.3". A power of 0 gives
            // null.
            Assert.Equal("33.3", new DataGridViewArticle(Article(1000, 30)).Efficacy);
            Assert.Null(new DataGridViewArticle(Article(1000, 0)).Efficacy);
        }

        [Fact]
        public void DataGridViewArticleTakesTheColourTemperatureOfTheSortNoZeroEquipment()
        {
            // The SortNo 0 equipment wins even when it is listed second, so the expected value is
            // 4000.
            Assert.Equal(4000, new DataGridViewArticle(Article(1, 1, Equipment(1, "3000"), Equipment(0, "4000"))).Cct);
            // With no SortNo 0 equipment, the expected value is 3000, which belongs to the first
            // equipment listed.
            Assert.Equal(3000, new DataGridViewArticle(Article(1, 1, Equipment(2, "3000"), Equipment(1, "4000"))).Cct);
            // A temperature that is not a number gives 0.
            Assert.Equal(0, new DataGridViewArticle(Article(1, 1, Equipment(0, "warm"))).Cct);
            // A SortNo 0 equipment without lamps gives 0.
            Assert.Equal(0, new DataGridViewArticle(Article(1, 1, Equipment(0))).Cct);
            // When the SortNo 0 equipment has no lamps, the result is 0. The other equipment's
            // 3000 is not used.
            Assert.Equal(0, new DataGridViewArticle(Article(1, 1, Equipment(1, "3000"), Equipment(0))).Cct);
        }

        [Fact]
        public void PictureSearchItemTakesThePictureOfTheFirstArticleWhenItHasNone()
        {
            var element = new GroupElement { NodeId = 5, Name = "Office", Database = new Database { Label = "A" } };
            element.UsedInArticles.Add(new BaseArticle { Picture = 7 });
            element.UsedInArticles.Add(new BaseArticle { Picture = 8 });
            // The element's Picture defaults to 0, so the item takes the first using article's
            // picture, 7.
            Assert.Equal(7, new PictureSearchItem(element).PictureId);

            // Once the element has a picture of its own, that picture wins over the articles'
            // pictures.
            element.Picture = 3;
            var item = new PictureSearchItem(element);
            Assert.Equal(3, item.PictureId);
            Assert.Equal("A", item.DatabaseLabel);
        }

        [Fact]
        public void DbaMetadataReaderReadsTheTimestampAndClosesTheConnection()
        {
            // Builds a catalogue whose only content is the timestamp status, with nothing in the
            // search table.
            var location = TestCatalogues.Create("A", "a", "<Status Name=\"DBTimestamp\" Value=\"20261201\" />", "");
            // Catalogue.dxb is expected in the same folder as the created search table.
            var dba = new Structure.DBA(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(location.SearchTablePath), "Catalogue.dxb"));

            // Reading from a DBA that was never opened must still leave it closed.
            Assert.Equal(20261201, new DbaMetadataReader(dba).GetTimestamp());
            Assert.Equal(Structure.DBA.DBState.eDBNotOpened, dba.State);

            // Even when the DBA was opened beforehand, the reader is expected to close it
            // afterwards.
            dba.OpenDBConnection();
            Assert.Equal(20261201, new DbaMetadataReader(dba).GetTimestamp());
            Assert.Equal(Structure.DBA.DBState.eDBNotOpened, dba.State);
        }
    }
}
