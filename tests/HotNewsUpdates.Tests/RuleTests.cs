/*
 * Drives the news page and the feed parser through their search and parsing rules. The search
 * tests open the app through TestApp, write server rows, press the page's search button and fill
 * the popup. They then poll the page's newsItems until the expected titles appear and the loading
 * indicator has stopped. The parser tests feed inline XML to FeedParser.ParseRssAdvanced and check
 * each item's fields, how relative URLs are resolved, how dates are converted, and the empty and
 * null results for feeds without items or without valid XML.
 */
using HotNewsUpdates.AppFunctionalClasses;
using LorraRo;
using Microsoft.Maui.Controls;
using static HotNewsUpdates.Tests.TestApp;

namespace HotNewsUpdates.Tests;

public class RuleTests
{
    [Fact]
    public async Task SearchTextDropsStopWordsAndSeparators()
    {
        using TestApp app = new TestApp("<PRODUCT STATUS='AVAILABLE' />");
        AppMainPage page = await app.OpenNews();
        // The words "what", "is" and "of" are dropped, but "the" stays, and the "?" stays attached
        // to "gold".
        Assert.Equal("the price gold?", page.filtersearch("What is the price of gold?"));
        Assert.Equal("rain storm delhi", page.filtersearch("Rain--storm,  in (Delhi)"));
        // Once the stop words are removed, the lone "?" is dropped too, so nothing is left.
        Assert.Equal("", page.filtersearch("what is a ?"));
    }

    [Fact]
    public async Task SearchFallsBackFromAllWholeWordsToAnyMatch()
    {
        const string Available = "<PRODUCT STATUS='AVAILABLE' />";
        using TestApp app = new TestApp(Available + string.Concat(Enumerable.Range(1, 50).Select(i => Item(100 + i, "1", "Rain storm " + i, new DateTime(2026, 12, 1).AddMinutes(i).ToString("s") + "Z")))
            + Item(1, "1", "Storm only", "2026-12-14T08:00:00Z") + Item(2, "1", "Stormy night", "2026-12-15T08:00:00Z"));
        AppMainPage page = await app.OpenNews();
        // The page has a single CollectionView, and its threshold command is what loads the next
        // page of results.
        CollectionView list = await Ui(() => Find<CollectionView>(page, l => true));
        async Task Search(string words)
        {
            // Waiting for the indicator to stop makes each search begin on an idle page, not in
            // the middle of a load.
            await Until(() => !Find<ActivityIndicator>(page, a => true).IsRunning);
            // The search button is found by its image file, not by text.
            await Ui(() => Find<LorraRoButton>(page, b => (b.ImageSource as FileImageSource)?.File == "search.png").PerformClick());
            // The popup is the only modal page, so it sits at index 0.
            await Until(() => Shell.Current.Navigation.ModalStack.Count == 1);
            await Ui(() =>
            {
                Page popup = Shell.Current.Navigation.ModalStack[0];
                Find<LorraRoEntry>(popup, e => true).Text = words;
                Find<LorraRoButton>(popup, b => b.Text == " Search ").PerformClick();
            });
        }
        // Paging on: the all-words stage runs out, and the any-word stage's page comes before any match.
        await Until(() => page.newsItems.Count == 50);
        await Search("rain storm");
        // All fifty "Rain storm" rows match both words whole. Row 50 has the latest minute, so it
        // comes first, even though "Storm only" is newer: the stage decides the order before the
        // date does.
        await Until(() => page.newsItems.Count == 50 && page.newsItems[0].Title == "Rain storm 50" && !Find<ActivityIndicator>(page, a => true).IsRunning);
        // Each threshold call here appends one item from the any-word stage.
        await Ui(() => list.RemainingItemsThresholdReachedCommand.Execute(null));
        await Until(() => page.newsItems.Count == 51 && page.newsItems[50].Title == "Storm only");
        await Ui(() => list.RemainingItemsThresholdReachedCommand.Execute(null));
        await Until(() => page.newsItems.Count == 52 && page.newsItems[51].Title == "Stormy night");
        app.Data(Available
            + Item(1, "1", "Heavy rainfall in Kerala", "2026-12-12T08:00:00Z")
            + Item(2, "1", "Storm warning for coast", "2026-12-13T08:00:00Z")
            + Item(3, "1", "Rain and storm hit Delhi", "2026-12-14T08:00:00Z")
            + Item(4, "1", "Stormy night ahead", "2026-12-15T08:00:00Z"));
        // All words whole (five or fewer found: the next stage appended), any word whole (any match appended),
        // any match, all words anywhere in a word.
        foreach ((string words, string[] titles) in new[]
        {
            ("rain storm", new[] { "Rain and storm hit Delhi", "Storm warning for coast" }),
            ("storm kerala", new[] { "Rain and storm hit Delhi", "Storm warning for coast", "Heavy rainfall in Kerala", "Stormy night ahead" }),
            ("rainf coastal", new[] { "Heavy rainfall in Kerala" }),
            ("rainfal kerala", new[] { "Heavy rainfall in Kerala" }),
        })
        {
            // For "storm kerala", no title has both words whole. The any-whole-word stage gives
            // Delhi (14th), coast (13th) and Kerala (12th) newest first, and "Stormy night" is
            // then added by the any-match stage.
            await Search(words);
            await Until(() => Titles(page).SequenceEqual(titles) && !Find<ActivityIndicator>(page, a => true).IsRunning);
        }
    }

    /// <summary>
    /// The base URL is only used to resolve relative links and images, so nothing is ever fetched
    /// from it.
    /// </summary>
    static FeedParser Parser(string date = "pubDate") =>
        new FeedParser("title", "description", date, "link", "media:content", "enclosure", "http://127.0.0.1:1/feeds/news.xml");

    [Fact]
    public async Task FeedParserReadsTheNamedElementsOfEachItem()
    {
        var items = await Parser().ParseRssAdvanced("<rss xmlns:media='http://search.yahoo.com/mrss/'><channel><title>Feed</title>"
            + "<item><title>One</title><description>Body</description><pubDate>Mon, 14 Dec 2026 08:30:00 +0530</pubDate><link>https://x.example/1</link>"
            + "<media:content url='img/1.jpg' /><enclosure url='https://x.example/1.mp4' /></item>"
            + "<item><title>Two</title><pubDate>Mon, 14 Dec 2026 08:30:00 GMT</pubDate><link>/2</link><content>no prefix</content></item></channel></rss>", "item");
        Assert.Equal(new[] { "One", "Two" }, items.Select(i => i.Title));
        Assert.Equal("Body", items[0].Content);
        Assert.Equal("", items[1].Content);
        // "img/1.jpg" is resolved against the feed's folder, "/feeds/".
        Assert.Equal("http://127.0.0.1:1/feeds/img/1.jpg", items[0].ImageUrl);
        Assert.Equal("", items[1].ImageUrl);
        Assert.Equal("https://x.example/1.mp4", items[0].VideoUrl);
        Assert.Equal("https://x.example/1", items[0].Link);
        // "/2" starts at the root, so "/feeds" is dropped.
        Assert.Equal("http://127.0.0.1:1/2", items[1].Link);
        // 08:30 at +0530 is 08:30 minus 5:30, which gives 03:00 UTC.
        Assert.Equal(new DateTime(2026, 12, 14, 3, 0, 0, DateTimeKind.Utc), items[0].PublishDate.ToUniversalTime());
        Assert.Equal(new DateTime(2026, 12, 14, 8, 30, 0, DateTimeKind.Utc), items[1].PublishDate.ToUniversalTime());
    }

    [Fact]
    public async Task FeedParserDatesAndBadFeeds()
    {
        var items = await Parser("dc:date").ParseRssAdvanced("<rss xmlns:dc='http://purl.org/dc/elements/1.1/'>"
            + "<item><dc:date>2026-12-14T08:30:00Z</dc:date></item><item><dc:date>yesterday</dc:date></item></rss>", "item");
        Assert.Equal(new DateTime(2026, 12, 14, 8, 30, 0, DateTimeKind.Utc), items[0].PublishDate.ToUniversalTime());
        // A date that cannot be parsed leaves the item with DateTime.MinValue, not an error.
        Assert.Equal(DateTime.MinValue, items[1].PublishDate);
        Assert.Empty(await Parser().ParseRssAdvanced("<rss><channel /></rss>", "item"));
        // Text that is not valid XML gives null, while a well-formed feed with no items gives an
        // empty list.
        Assert.Null(await Parser().ParseRssAdvanced("<html><body>Not found", "item"));
    }
}
