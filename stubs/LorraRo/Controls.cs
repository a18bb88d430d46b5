// Stand-in for the maker's LorraRo framework: its button, entry, popup, busy animation and colour names.
using CommunityToolkit.Maui.Views;

namespace LorraRo;

public class LorraRoButton : ContentView
{
    readonly Button button = new();
    public event EventHandler<TappedEventArgs> Clicked;

    public LorraRoButton()
    {
        button.Clicked += (s, e) => PerformClick();
        Content = button;
    }

    public LorraRoButton(bool unused, int height) : this() => HeightRequest = height;

    public string Text { get => button.Text; set => button.Text = value; }
    public ImageSource ImageSource { get => button.ImageSource; set => button.ImageSource = value; }
    public Color BackGroundColour { get => button.BackgroundColor; set => button.BackgroundColor = value; }
    public double ButtonWidth { get => WidthRequest; set => WidthRequest = value; }
    public LorraRoTheme ButtonTheme { get; set; }

    public void PerformClick() => Clicked?.Invoke(this, new TappedEventArgs(null));
}

public class LorraRoEntry : ContentView
{
    public readonly Entry entry = new();

    public LorraRoEntry(bool unused, int height)
    {
        HeightRequest = height;
        Content = entry;
    }

    public string Text { get => entry.Text; set => entry.Text = value; }
    public int MaxLength { get => entry.MaxLength; set => entry.MaxLength = value; }
    public double EntryWidth { get => entry.WidthRequest; set => entry.WidthRequest = value; }
    public new void Focus() => entry.Focus();
}

public class LorraRoPopUp : Popup
{
    public LorraRoPopUp(Page owner, string title, View content, LorraRoTheme theme)
    {
        var heading = new Label { Text = title, FontSize = 20, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Center, Margin = 5 };
        Content = new VerticalStackLayout { Children = { heading, content } };
    }

    public void ClosePopUp() => Close();
}

public class ProcessingCircleAnimation : ContentView
{
    readonly ActivityIndicator indicator;

    public ProcessingCircleAnimation(int size, string image, ProcessingAnimationType type) =>
        Content = indicator = new ActivityIndicator { WidthRequest = size, HeightRequest = size };

    public void ShowProcessingAnimation() => Dispatcher.Dispatch(() => indicator.IsRunning = true);
    public void StopProcessingAnimation() => Dispatcher.Dispatch(() => indicator.IsRunning = false);
}

public static class Comparisons
{
    public static Color ColorConvert(string name) => Color.TryParse(name, out var colour) ? colour : null;
}
