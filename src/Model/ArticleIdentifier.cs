/*
 * Pairs an article's node id with the label of its database.
 */
namespace Dial.PlugIns.Gold.Offline.Model
{
    public class ArticleIdentifier
    {
        public int ArticleId { get; set; }
        public string DatabaseLabel { get; set; }
    }
}
