// Stand-in for the maker's LorraRo framework: its page (title bar, content, bottom tabs) and the tab bar.
namespace LorraRo;

/// <summary>
/// The stub page stacks a title bar (a label bound to Title, then a busy indicator), the content
/// and a horizontally scrolling row of tab buttons. Each tab raises TabClicked with the index it
/// had when added, and AddBottomTab ignores its path type.
/// </summary>
public enum AppPathType { AppFile, SharedFile }
public enum LorraRoTheme { Main }
public enum ProcessingAnimationType { LorraRo }

public class LorraRoPage : ContentPage
{
    readonly StackLayout titleBar = new() { Orientation = StackOrientation.Horizontal, Spacing = 5, Padding = 5 };
    readonly ActivityIndicator busy = new() { IsVisible = false };
    readonly ContentView body = new();
    readonly BottomTabs tabs = new();

    public LorraRoPage()
    {
        var title = new Label { FontSize = 18, FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center };
        title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
        titleBar.Add(title);
        titleBar.Add(busy);
        var grid = new Grid { RowDefinitions = { new(GridLength.Auto), new(GridLength.Star), new(GridLength.Auto) } };
        grid.Add(titleBar, 0, 0);
        grid.Add(body, 0, 1);
        grid.Add(tabs, 0, 2);
        Content = grid;
    }

    public BottomTabs GetTabsControl => tabs;
    public void SetPageContent(View view) => body.Content = view;
    public void ShowProcessing() => Dispatcher.Dispatch(() => busy.IsVisible = busy.IsRunning = true);
    public void StopProcessing() => Dispatcher.Dispatch(() => busy.IsVisible = busy.IsRunning = false);
    public void AddTitlebarIconButton(LorraRoButton button) => titleBar.Add(button);
    public void AddTitleBarView(View view) => titleBar.Add(view);

    public void AddBottomTab(string text, string icon, AppPathType pathType) =>
        tabs.Add(new LorraRoButton { Text = text, ImageSource = ImageSource.FromFile(icon) });

    public void SetMinimumWidth_BottomTab(int width)
    {
        tabs.MinimumTabWidth = width;
        foreach (var tab in tabs.Row) ((View)tab).MinimumWidthRequest = width;
    }
}

public class LorraRoBottomTabsEventArgs : EventArgs
{
    public int TabIndex { get; set; }
}

public delegate void TabClickedEventHandler(LorraRoButton sender, LorraRoBottomTabsEventArgs e);

public class BottomTabs : ContentView
{
    internal readonly HorizontalStackLayout Row = new() { Spacing = 2 };
    internal double MinimumTabWidth = -1;
    public event TabClickedEventHandler TabClicked;

    public BottomTabs() => Content = new ScrollView { Orientation = ScrollOrientation.Horizontal, Content = Row };

    internal void Add(LorraRoButton button)
    {
        int index = Row.Count;
        button.MinimumWidthRequest = MinimumTabWidth;
        button.Clicked += (s, e) => TabClicked?.Invoke(button, new LorraRoBottomTabsEventArgs { TabIndex = index });
        Row.Add(button);
    }
}
