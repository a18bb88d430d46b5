// Stand-in for CommunityToolkit.Maui's Popup (the toolkit is not served): a popup is shown as a
// modal page that holds its view, and closing it pops that page.
namespace CommunityToolkit.Maui.Views;

public class Popup : ContentView
{
    internal Page Host;
    internal readonly TaskCompletionSource Closed = new();

    public void Close()
    {
        if (Host != null)
            _ = Host.Navigation.PopModalAsync();
        Closed.TrySetResult();
    }
}

public static class PopupExtensions
{
    public static async Task ShowPopupAsync(this Page page, Popup popup)
    {
        popup.Host = page;
        await page.Navigation.PushModalAsync(new ContentPage { Content = popup });
        await popup.Closed.Task;
    }
}
