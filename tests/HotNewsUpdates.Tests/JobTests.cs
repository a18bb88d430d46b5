using LorraRo;
using Microsoft.Maui.Controls;
using static HotNewsUpdates.Tests.TestApp;

namespace HotNewsUpdates.Tests;

public class JobTests
{
    const string Available = "<PRODUCT STATUS='AVAILABLE' />";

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
        await app.Start();
        Assert.IsType<InitialSetUp>(Screen);
        await Ui(() => Find<LorraRoButton>(Screen, b => b.Text == "Continue").PerformClick());
        Assert.IsType<InitialSetUpInstructions>(Screen);
        Assert.Equal(6, All<Label>(Screen).Count());
        await Ui(() => Find<LorraRoButton>(Screen, b => b.Text == "Next").PerformClick());
        Assert.IsType<CashCalCPlus.CountrySettings>(Screen);
        Assert.Equal(InitialisationStatus.RequiresSetUp, AppGlobal.GetStartUpStatus());
        await Ui(() => Find<LorraRoButton>(Screen, b => b.Text == "Start").PerformClick());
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
        Assert.Equal(new[] { "National", "World", "99" }, await Ui(() => Picker(page).Items.ToArray()));
        Assert.Equal(new[] { "Metro line opens", "Rain in Mumbai" }, await Ui(() => Titles(page)));
    }
}
