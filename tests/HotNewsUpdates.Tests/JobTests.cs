/*
 * Drives the whole app against a data file of news rows: first start, the status pages, the news
 * page's category picker, paging, refresh, search, publisher feeds, the country and language tabs,
 * and the other bottom tabs. Each test builds its own TestApp from an XML fragment with a PRODUCT
 * status and NEWSITEMS rows. app.Data swaps that data mid-test, and the next load shows the
 * change. States the app reaches after its asynchronous loads are awaited with Until rather than
 * asserted at once. Console lines from the host's Browser and Share are checked in app.Output.
 */
using LorraRo;
using Microsoft.Maui.Controls;
using static HotNewsUpdates.Tests.TestApp;

namespace HotNewsUpdates.Tests;

public class JobTests
{
    /// <summary>
    /// A status the app runs under; AnExpiredOrDisabledAppStopsAtItsStatusPage puts EXPIRED and
    /// DISABLED in its place.
    /// </summary>
    const string Available = "<PRODUCT STATUS='AVAILABLE' />";

    /// <summary>
    /// Category 1 has three rows, and items 1 and 3 share a title on different days. Category 2 has
    /// one row, and 99 is a code with no NewsCategory name. Items 2 and 4 are the newest in their
    /// categories.
    /// </summary>
    static readonly string India = Available
        + Item(1, "1", "Rain in Mumbai", "2026-12-13T08:00:00Z")
        + Item(2, "1", "Metro line opens", "2026-12-14T08:00:00Z")
        + Item(3, "1", "Rain in Mumbai", "2026-12-12T08:00:00Z")
        + Item(4, "2", "Trade pact signed", "2026-12-14T09:00:00Z")
        + Item(5, "99", "Unknown category", "2026-12-14T09:00:00Z");

    [Fact]
    public async Task FirstStartGoesThroughSetUpToTheNews()
    {
        using TestApp app = new TestApp(India);
        // A first start with no set-up done shows InitialSetUp, which is not marked unavailable
        // here, so it offers Continue.
        await app.Start();
        Assert.IsType<InitialSetUp>(Screen);
        // InitialSetUp's Continue makes the instructions page it was given the MainPage, and that
        // page's Next makes its TargetPage the MainPage.
        await Ui(() => Find<LorraRoButton>(Screen, b => b.Text == "Continue").PerformClick());
        Assert.IsType<InitialSetUpInstructions>(Screen);
        // InitialSetUpInstructions adds one label per instruction line, and LorraRoPage's title
        // label also counts if Title is set, so this pins how many lines are shown.
        Assert.Equal(5, All<Label>(Screen).Count(l => !string.IsNullOrEmpty(l.Text)));
        await Ui(() => Find<LorraRoButton>(Screen, b => b.Text == "Next").PerformClick());
        // Reaching the country settings does not finish set-up; the status stays RequiresSetUp
        // until Start is pressed.
        Assert.IsType<CashCalCPlus.CountrySettings>(Screen);
        Assert.Equal(InitialisationStatus.RequiresSetUp, AppGlobal.GetStartUpStatus());
        await Ui(() => Find<LorraRoButton>(Screen, b => b.Text == "Start").PerformClick());
        // The switch to AppShell happens after the click returns, so it is awaited, not asserted.
        await Until(() => Screen is AppShell);
        Assert.IsType<AppMainPage>(((Shell)Screen).CurrentPage);
        Assert.Equal(InitialisationStatus.SetupCompleted, AppGlobal.GetStartUpStatus());
    }

    [Fact]
    public async Task DefaultNewsShowsTheFirstCategoryNewestFirst()
    {
        using TestApp app = new TestApp(India);
        AppMainPage page = await app.OpenNews();
        await Until(() => page.newsItems.Count > 0);
        // NewsServer.Categories orders codes numerically, giving 1, 2, 99. The codes NewsCategory
        // names show by name, and 99, which it lacks, shows as its code.
        Assert.Equal(new[] { "National", "World", "99" }, await Ui(() => Picker(page).Items.ToArray()));
        // Category 1 comes newest first: item 2 (14th), item 1 (13th), item 3 (12th). Only two
        // titles are expected, so the older row repeating "Rain in Mumbai" is not listed.
        Assert.Equal(new[] { "Metro line opens", "Rain in Mumbai" }, await Ui(() => Titles(page)));
    }

    [Theory]
    [InlineData("EXPIRED", typeof(AppVersionExpired))]
    [InlineData("DISABLED", typeof(AppDisabled))]
    public async Task AnExpiredOrDisabledAppStopsAtItsStatusPage(string status, Type page)
    {
        using TestApp app = new TestApp($"<PRODUCT STATUS='{status}' />" + Item(1, "1", "Rain", "2026-12-13T08:00:00Z"));
        await app.Start();
        Assert.IsType(page, Screen);
        // AppVersionExpired and AppDisabled set just a label as their content and add no tabs or
        // title-bar buttons, so there is nothing to press.
        Assert.Empty(All<LorraRoButton>(Screen));
    }

    [Fact]
    public async Task AnotherCategoryLoadsItsNews()
    {
        using TestApp app = new TestApp(India);
        AppMainPage page = await app.OpenNews();
        // Waiting for exactly two items makes sure category 1's load has finished before the
        // picker changes.
        await Until(() => page.newsItems.Count == 2);
        // Index 1 is World, code 2, whose only row is item 4.
        await Ui(() => Picker(page).SelectedIndex = 1);
        await Until(() => Titles(page).SequenceEqual(new[] { "Trade pact signed" }));
    }

    [Fact]
    public async Task TheEndOfTheListAppendsTheNextFifty()
    {
        using TestApp app = new TestApp(Available + string.Concat(Enumerable.Range(1, 60).Select(i => Item(i, "1", "Story " + i, new DateTime(2026, 12, 1).AddMinutes(i).ToString("s") + "Z"))));
        AppMainPage page = await app.OpenNews();
        // The first load stops at fifty items.
        await Until(() => page.newsItems.Count == 50);
        CollectionView list = await Ui(() => Find<CollectionView>(page, l => true));
        // Running the list's threshold command is what the end of scrolling does; it should append
        // the ten items after offset 50.
        await Ui(() => list.RemainingItemsThresholdReachedCommand.Execute(null));
        await Until(() => page.newsItems.Count == 60);
        // The list stays newest first across both pages, so the last of the sixty, at index 59, is
        // the oldest story.
        Assert.Equal("Story 1", page.newsItems[59].Title);
    }

    [Fact]
    public async Task PullToRefreshAndTheReloadButtonReadTheServerAgain()
    {
        using TestApp app = new TestApp(India);
        AppMainPage page = await app.OpenNews();
        await Until(() => page.newsItems.Count == 2);
        // Item 6 is now the newest in category 1. Item 7 has code 0, which sorts ahead of 1 in
        // Categories and has no NewsCategory name.
        app.Data(India + Item(6, "1", "Fresh story", "2026-12-14T10:00:00Z") + Item(7, "0", "Zero", "2026-12-14T10:00:00Z"));
        // Pull-to-refresh reloads only the current category: Fresh story, Metro line opens, Rain
        // in Mumbai, with the repeated title still dropped.
        await Ui(() => Find<RefreshView>(page, r => true).Command.Execute(null));
        await Until(() => page.newsItems.Count == 3 && page.newsItems[0].Title == "Fresh story");
        // The ↻ label also reloads the category list, so "0" becomes the first entry and its
        // single item is loaded.
        await Ui(() => Tap(Find<Label>(page, l => l.Text == "↻")));
        await Until(() => Picker(page).Items.FirstOrDefault() == "0" && page.newsItems.Count == 1);
        Assert.Equal("Zero", page.newsItems[0].Title);
    }

    [Fact]
    public async Task SearchFindsNewsAndRefusesEmptyOrStopWords()
    {
        using TestApp app = new TestApp(India);
        AppMainPage page = await app.OpenNews();
        await Until(() => page.newsItems.Count == 2);
        // The search button is found by its search.png image, and it opens a modal popup.
        await Ui(() => Find<LorraRoButton>(page, b => (b.ImageSource as FileImageSource)?.File == "search.png").PerformClick());
        await Until(() => Shell.Current.Navigation.ModalStack.Count == 1);
        Page popup = Shell.Current.Navigation.ModalStack[0];
        LorraRoButton search = await Ui(() => Find<LorraRoButton>(popup, b => b.Text == " Search "));
        // An empty keyword box keeps the popup open with a message, and no search runs.
        await Ui(() => search.PerformClick());
        Assert.NotNull(await Ui(() => Find<Label>(popup, l => l.Text == "Please enter keywords to search.")));
        // "what is a" holds only words the app refuses as keywords, so it is turned away like an
        // empty box.
        await Ui(() => { Find<LorraRoEntry>(popup, e => true).Text = "what is a"; search.PerformClick(); });
        Assert.NotNull(await Ui(() => Find<Label>(popup, l => l.Text == "Please enter valid keyword(s).")));
        // BroadSearch matches case-insensitively, so "trade" finds item 4's "Trade pact signed".
        // The popup then closes, and the list shows only the results.
        await Ui(() => { Find<LorraRoEntry>(popup, e => true).Text = "trade"; search.PerformClick(); });
        await Until(() => Shell.Current.Navigation.ModalStack.Count == 0 && Titles(page).SequenceEqual(new[] { "Trade pact signed" }));
        // Back leaves the search results and restores the category view: three categories and
        // category 1's two titles.
        await Ui(() => page.SendBackButtonPressed());
        await Until(() => Picker(page).Items.Count == 3 && Titles(page).SequenceEqual(new[] { "Metro line opens", "Rain in Mumbai" }));
    }

    [Fact]
    public async Task APublishersFeedFillsThePickerAndTheList()
    {
        using TestApp app = new TestApp(India);
        // The feed has two items titled "Older story" on different days. The newest item's date
        // has a +0530 offset and a relative media:content image.
        string feed = app.Serve("<rss xmlns:media='http://search.yahoo.com/mrss/'><channel>"
            + "<item><title>Older story</title><pubDate>Sat, 12 Dec 2026 08:00:00 GMT</pubDate><link>/a</link></item>"
            + "<item><title>Newest story</title><pubDate>Mon, 14 Dec 2026 08:00:00 +0530</pubDate><link>/b</link><media:content url='/b.jpg' /></item>"
            + "<item><title>Older story</title><pubDate>Fri, 11 Dec 2026 08:00:00 GMT</pubDate><link>/c</link></item></channel></rss>");
        // Per publisher and language, these attributes name the feed element that holds each
        // field. NewsServer.Links sends all of them except NEWSCATEGORY encrypted, and LINKURL is
        // the feed's address.
        string link = $"PUBLISHERID='7' LANGUAGE='ENGLISH' TITLE='title' PUBDATE='pubDate' LINK='link' IMAGELINK='media:content' LINKURL='{feed}'";
        // Publisher 7 is listed because it has NEWSLINKS rows in ENGLISH. Its categorised rows
        // come in the order 2, then 1.
        app.Data(India
            + "<PUBLISHERS ID='7' NAME='Daily Example' WEBSITE='https://daily.example' LOGOFILENAME='daily.png' COUNTRY='INDIA' />"
            + $"<NEWSLINKS PUBLISHERID='7' LANGUAGE='ENGLISH' /><NEWSLINKS NEWSCATEGORY='2' {link} /><NEWSLINKS NEWSCATEGORY='1' {link} />");
        AppMainPage page = await app.OpenNews();
        await Until(() => page.newsItems.Count == 2);
        // Tab 3 opens PublisherList; its list is filled after opening, hence the wait for
        // ItemsSource.
        await Ui(() => Tab(page, 3));
        await Until(() => Shell.Current.CurrentPage is PublisherList list && Find<CollectionView>(list, c => true).ItemsSource != null);
        await Ui(() => { CollectionView list = Find<CollectionView>(Shell.Current.CurrentPage, c => true); list.SelectedItem = list.ItemsSource.Cast<object>().First(); });
        // Picking the publisher returns to the news page with the feed's items newest first. 14
        // Dec 08:00 +0530 is 02:30 UTC and still the latest, and the second "Older story" is
        // dropped.
        await Until(() => Shell.Current.CurrentPage == page && Titles(page).SequenceEqual(new[] { "Newest story", "Older story" }));
        // Feed categories keep the order of the NEWSLINKS rows, World before National, unlike the
        // server news, whose codes are sorted.
        Assert.Equal(new[] { "World", "National" }, await Ui(() => Picker(page).Items.ToArray()));
        // The relative /b.jpg comes back resolved against the feed's address.
        Assert.Equal(feed.Replace("feed.xml", "b.jpg"), page.newsItems[0].ImageUrl);
        // The provider shown for feed items is the publisher's NAME.
        Assert.Equal("Daily Example", page.newsItems[0].PROVIDERNAME);
    }

    [Fact]
    public async Task TheCountryAndLanguageTabsChangeTheNews()
    {
        using TestApp app = new TestApp(Available + Item(1, "1", "Delhi", "2026-12-13T08:00:00Z") + Item(2, "2", "Dilli", "2026-12-13T08:00:00Z", language: "HINDI")
            + Item(3, "3", "London", "2026-12-13T08:00:00Z", "UNITED KINGDOM"), "UNITED KINGDOM");
        AppMainPage page = await app.OpenNews();
        // The country tab shows the country shortened, UK for UNITED KINGDOM.
        Assert.Equal("UK", await Ui(() => All<LorraRoButton>(page.GetTabsControl).First().Text));
        await Until(() => Picker(page).Items.SequenceEqual(new[] { "Business" }));
        // Choosing INDIA on tab 0 leaves English, where India has only code 1. Choosing HINDI on
        // tab 1 then leaves only code 2, named विश्व in NewsCategory_Hindi.
        foreach ((int tab, string choice, string text, string category) in new[] { (0, "INDIA", "India", "National"), (1, "HINDI", "Hindi", "विश्व") })
        {
            await Ui(() => Tab(News, tab));
            await Until(() => Shell.Current.CurrentPage is not AppMainPage && Find<CollectionView>(Shell.Current.CurrentPage, c => true).ItemsSource != null);
            await Ui(() => Find<CollectionView>(Shell.Current.CurrentPage, c => true).SelectedItem = choice);
            // Each choice puts a new AppMainPage in place of the old one, so the loop waits for a
            // different page and then reads it again from News.
            await Until(() => Shell.Current.CurrentPage is AppMainPage now && now != page && Picker(now) != null && Picker(now).Items.SequenceEqual(new[] { category }));
            page = await Ui(() => News);
            Assert.Equal(text, await Ui(() => All<LorraRoButton>(page.GetTabsControl).ElementAt(tab).Text));
        }
    }

    [Fact]
    public async Task CommuniqueShareAndAboutTabs()
    {
        using TestApp app = new TestApp(India + "<COMMUNIQUE TITLE='Welcome' DATE='2026-12-01' MESSAGE='Hello readers' />");
        AppMainPage page = await app.OpenNews();
        await Ui(() => Tab(page, 2));
        await Until(() => Shell.Current.CurrentPage is Communique c && Find<Label>(c, l => l.Text == "Hello readers") != null);
        // Popping returns to the news page, so the next tabs are clicked from there.
        await Ui(() => Shell.Current.Navigation.PopAsync());
        await Ui(() => Tab(page, 4));
        // The share request is checked in the output, where the host's Share prints its title,
        // text and address.
        await Until(() => app.Output.Contains("Share: Hot News App"));
        Assert.Contains("Easy to share any news link to anyone.", app.Output);
        await Ui(() => Tab(page, 5));
        await Until(() => Shell.Current.CurrentPage is AboutAppPage a && Find<Label>(a, l => l.Text.StartsWith("Hot News application is a tool")) != null);
    }

    [Fact]
    public async Task WithNoInternetNothingIsLoaded()
    {
        using TestApp app = new TestApp(India);
        // This is set before the news page opens, so not even the first load should run.
        AppGlobal.IsInternetAvailable = false;
        AppMainPage page = await app.OpenNews();
        await Until(() => app.Output.Contains("No Internet: Please connect to the internet and try again."));
        // Neither the categories nor the items are fetched, so both stay empty.
        Assert.Empty(await Ui(() => Picker(page).Items));
        Assert.Empty(page.newsItems);
    }

    [Fact]
    public async Task ANewsItemShowsItselfOpensItsLinkAndShares()
    {
        using TestApp app = new TestApp(India);
        AppMainPage page = await app.OpenNews();
        await Until(() => page.newsItems.Count == 2);
        View view = await Ui(() =>
        {
            // This builds an item's view the way the list does, through its template selector, and
            // binds it to the first item, item 2.
            var selector = new DataTemplateSelector_NewsItems();
            var v = (View)selector.SelectTemplate(page.newsItems[0], null).CreateContent();
            v.BindingContext = page.newsItems[0];
            // Ads and news items must get different templates.
            Assert.NotSame(selector.SelectTemplate(new AppMainPage.NewsItemC { IsAd = true }, null), selector.SelectTemplate(page.newsItems[0], null));
            return v;
        });
        Assert.Contains("Metro line opens", await Ui(() => All<Label>(view).Select(l => l.Text).ToArray()));
        Assert.Contains("Provider 2", await Ui(() => All<Label>(view).Select(l => l.Text).ToArray()));
        await Ui(() => Tap(view));
        // Tapping the item opens its link, which the host's Browser prints to the console.
        await Until(() => app.Output.Contains("Browser: https://news.example/2"));
        // The Share button shares the item, starting from its title.
        await Ui(() => Find<Button>(view, b => b.Text == "Share").SendClicked());
        await Until(() => app.Output.Contains("Share: Metro line opens"));
    }
}
