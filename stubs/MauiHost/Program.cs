// Stand-in for MAUI's platform head (Android, iOS, Windows), which can't run here: starts the UI
// thread, builds the app as MauiProgram joins it, creates and activates its window, and after the
// app's start-up delays prints its screen as text.
using System.Text;
using HotNewsUpdates;
using MauiHost;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Microsoft.Extensions.DependencyInjection;

UiDispatcher ui = UiDispatcher.Start();
await ui.DispatchAsync(() =>
{
    IApplication app = MauiProgram.CreateMauiApp().Services.GetRequiredService<IApplication>();
    app.CreateWindow(null).Activated();
});
await Task.Delay(TimeSpan.FromSeconds(5));
Console.Write(await ui.DispatchAsync(() => Screen(Application.Current.Windows[0].Page)));
return 0;

// The page's type and title, then the texts of its labels, buttons, entries and pickers in tree order.
static string Screen(Page page)
{
    if (page is Shell shell)
        page = shell.CurrentPage;
    StringBuilder text = new StringBuilder($"[{page.GetType().Name}] {page.Title}{Environment.NewLine}");
    Walk(page, text);
    return text.ToString();
}

static void Walk(IVisualTreeElement element, StringBuilder text)
{
    string line = element switch
    {
        Label label => label.Text,
        Button button => button.Text,
        Entry entry => entry.Text,
        Picker picker => picker.SelectedItem?.ToString(),
        _ => null
    };
    if (!string.IsNullOrWhiteSpace(line))
        text.AppendLine(line.Trim());
    foreach (IVisualTreeElement child in element.GetVisualChildren())
        Walk(child, text);
}
