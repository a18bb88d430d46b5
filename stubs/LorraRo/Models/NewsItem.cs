// Stand-in for the maker's LorraRo framework: a news item as the news server and the feed parser give it.
namespace LorraRo.Models
{
    public class NewsItem
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public string description { get; set; }
        public string Link { get; set; }
        public string ImageUrl { get; set; }
        public string VideoUrl { get; set; }
        public DateTime PublishDate { get; set; }
        public string FeedType { get; set; }
        public string ID { get; set; }
        public string LOGOFILENAME { get; set; }
        public string PROVIDERNAME { get; set; }
    }
}
