/*
 * Builds a search entry holding id, name, picture id and database label from a GroupElement.
 */
using System.Linq;
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Gold.Offline.Model
{
    internal class PictureSearchItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int PictureId { get; set; }
        public string DatabaseLabel { get; set; }

        public PictureSearchItem(GroupElement groupElement)
        {
            Id = groupElement.NodeId;
            Name = groupElement.Name;
            // When Picture is 0 the picture of the first article using the element is taken
            // instead; First throws if UsedInArticles is empty.
            PictureId = groupElement.Picture == 0 ? groupElement.UsedInArticles.First().Picture : groupElement.Picture;
            DatabaseLabel = groupElement.Database.Label;
        }

        /// <summary>
        /// The caller supplies picture id and label directly, so neither the fallback nor the
        /// element's Database is touched.
        /// </summary>
        public PictureSearchItem(GroupElement groupElement, int pictureId, string databaseLabel)
        {
            Id = groupElement.NodeId;
            Name = groupElement.Name;
            PictureId = pictureId;
            DatabaseLabel = databaseLabel;
        }
    }
}
