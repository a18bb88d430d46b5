// Stand-in for the maker's LorraRo framework: the start-up pages App sets as the MainPage.
namespace LorraRo;

public class InitialSetUp : LorraRoPage
{
    public InitialSetUp(bool unavailable, string icon, string text, object unused, InitialSetUpInstructions instructions)
    {
        var layout = new VerticalStackLayout { Spacing = 20, Padding = 20 };
        if (!string.IsNullOrEmpty(icon))
            layout.Add(new Image { Source = ImageSource.FromFile(icon), HeightRequest = 150 });
        if (!string.IsNullOrEmpty(text))
            layout.Add(new Label { Text = text, HorizontalTextAlignment = TextAlignment.Center });
        if (unavailable)
            layout.Add(new Label { Text = "This app is not available at present.", HorizontalTextAlignment = TextAlignment.Center });
        else
        {
            var next = new LorraRoButton { Text = "Continue", HorizontalOptions = LayoutOptions.Center };
            next.Clicked += (s, e) => Application.Current.MainPage = instructions;
            layout.Add(next);
        }
        SetPageContent(new ScrollView { Content = layout });
    }
}

public class InitialSetUpInstructions : LorraRoPage
{
    public Page TargetPage { get; set; }

    public InitialSetUpInstructions(string[] lines, bool a, bool b, bool c)
    {
        var layout = new VerticalStackLayout { Spacing = 15, Padding = 20 };
        foreach (var line in lines)
            layout.Add(new Label { Text = line, FontSize = 18 });
        var next = new LorraRoButton { Text = "Next", HorizontalOptions = LayoutOptions.Center };
        next.Clicked += (s, e) => Application.Current.MainPage = TargetPage;
        layout.Add(next);
        SetPageContent(new ScrollView { Content = layout });
    }
}

public class AppVersionExpired : LorraRoPage
{
    readonly Page page;

    public AppVersionExpired(Page page)
    {
        this.page = page;
        SetPageContent(new Label { Text = "This version of the app has expired. Please update it to continue.", Margin = 20 });
    }
}

public class AppDisabled : LorraRoPage
{
    readonly Page page;

    public AppDisabled(Page page)
    {
        this.page = page;
        SetPageContent(new Label { Text = "This app is disabled.", Margin = 20 });
    }
}
