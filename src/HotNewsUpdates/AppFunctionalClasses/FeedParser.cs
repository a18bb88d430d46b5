using LorraRo.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace HotNewsUpdates.AppFunctionalClasses
{
    /// <summary>
    /// Reads a publisher's RSS feed. The element that holds each field differs from publisher to
    /// publisher, so the names come from the publisher's feed row and may carry the feed's prefix
    /// (media:content, dc:date).
    /// </summary>
    public class FeedParser
    {
        private readonly string title, content, publishDate, link, imageUrl, videoUrl, rssUrl;

        public FeedParser(string TITLE, string CONTENT, string PUBLISHDATE, string LINK, string IMAGEURL, string VIDEOURL, string RSS_URL)
        {
            title = TITLE;
            content = CONTENT;
            publishDate = PUBLISHDATE;
            link = LINK;
            imageUrl = IMAGEURL;
            videoUrl = VIDEOURL;
            rssUrl = RSS_URL;
        }

        /// <summary>
        /// One NewsItem for each element named itemName, in document order. Text that is not XML
        /// gives null.
        /// </summary>
        public Task<IList<NewsItem>> ParseRssAdvanced(string xml, string itemName)
        {
            XDocument document;
            try
            {
                document = XDocument.Parse(xml);
            }
            catch (XmlException)
            {
                return Task.FromResult<IList<NewsItem>>(null);
            }
            IList<NewsItem> items = new List<NewsItem>();
            foreach (XElement item in document.Descendants().Where(e => IsNamed(e, itemName)))
            {
                items.Add(new NewsItem
                {
                    Title = Value(item, title),
                    Content = Value(item, content),
                    PublishDate = ParseDate(Value(item, publishDate)),
                    Link = Absolute(Value(item, link)),
                    ImageUrl = Absolute(Value(item, imageUrl)),
                    VideoUrl = Value(item, videoUrl),
                });
            }
            return Task.FromResult(items);
        }

        // The name as the feed writes it: prefix:local, or local where the element has no prefix.
        private static bool IsNamed(XElement element, string name)
        {
            string prefix = element.GetPrefixOfNamespace(element.Name.Namespace);
            return (string.IsNullOrEmpty(prefix) ? element.Name.LocalName : prefix + ":" + element.Name.LocalName) == name;
        }

        // An element with no text gives its url (or href) attribute, as media:content and enclosure do.
        private static string Value(XElement item, string name)
        {
            if (string.IsNullOrEmpty(name))
                return "";
            XElement element = item.Elements().FirstOrDefault(e => IsNamed(e, name));
            if (element == null)
                return "";
            string text = element.Value.Trim();
            if (text != "")
                return text;
            return ((string)element.Attribute("url") ?? (string)element.Attribute("href") ?? "").Trim();
        }

        // RSS dates (RFC 822, with a named zone or +hhmm) and ISO dates, as local time.
        private static DateTime ParseDate(string text)
        {
            string date = Regex.Replace(text, @"^[A-Za-z]{3},\s*", "");
            date = Regex.Replace(date, @"\s+(GMT|UTC|UT)$", " +00:00");
            date = Regex.Replace(date, @"\s([+-]\d\d)(\d\d)$", " $1:$2");
            if (DateTimeOffset.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out DateTimeOffset result))
                return result.LocalDateTime;
            return DateTime.MinValue;
        }

        // A relative address is taken against the feed's address.
        private string Absolute(string url)
        {
            if (url == "" || !Uri.TryCreate(rssUrl, UriKind.Absolute, out Uri feed))
                return url;
            return Uri.TryCreate(feed, url, out Uri result) ? result.ToString() : url;
        }
    }
}
