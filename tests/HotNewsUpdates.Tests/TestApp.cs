using System.Net;
using System.Reflection;
using LorraRo;
using MauiHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HotNewsUpdates.Tests;

/// <summary>
/// One run of the app as MauiProgram joins it, on the host's UI thread, with its own app database
/// and its own news server data in a temporary folder. Standard output (alerts, share sheet,
/// browser) is kept in Output.
/// </summary>
sealed class TestApp : IDisposable
{
    public readonly string Folder = Directory.CreateTempSubdirectory("hotnews").FullName;
    readonly StringWriter output = new();
    readonly TextWriter console = Console.Out;
    HttpListener listener;

    public TestApp(string rows, string country = "INDIA")
    {
        UiDispatcher.Start();
        AppDatabase.DatabasePath = Path.Combine(Folder, "app.json");
        Data(rows);
        Environment.SetEnvironmentVariable("LORRARO_SERVER_DATA", Path.Combine(Folder, "news.xml"));
        AppGlobal.IsInternetAvailable = true;
        AppGlobal.UserSelectedCountryName = country;
        Console.SetOut(TextWriter.Synchronized(output));
    }

    public string Output => output.ToString();

    /// <summary>Writes the news server's data: its tables' rows.</summary>
    public void Data(string rows) => File.WriteAllText(Path.Combine(Folder, "news.xml"), "<NEWSSERVER>" + rows + "</NEWSSERVER>");

    public static string Item(int id, string category, string title, string date, string country = "INDIA", string language = "ENGLISH", string content = "") =>
        $"<NEWSITEMS ID='{id}' CATEGORY='{category}' COUNTRY='{country}' LANGUAGE='{language}' PUBDATE='{date}' TITLE='{title}' CONTENT='{content}' LINK='https://news.example/{id}' PROVIDERNAME='Provider {id}' />";

    public static Task Ui(Action action) => UiDispatcher.Current.DispatchAsync(action);

    public static Task<T> Ui<T>(Func<T> func) => UiDispatcher.Current.DispatchAsync(func);

    public static Page Screen => Application.Current.Windows[0].Page;

    /// <summary>Polls the condition on the UI thread until it holds, for at most 20 seconds.</summary>
    public static async Task Until(Func<bool> condition, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
    {
        for (int i = 0; i < 400; i++)
        {
            if (await Ui(condition))
                return;
            await Task.Delay(50);
        }
        Assert.Fail("timed out at line " + line);
    }

    public Task Start() => Ui(() =>
        MauiProgram.CreateMauiApp().Services.GetRequiredService<IApplication>().CreateWindow(null).Activated());

    /// <summary>First start through the set-up pages to the shell, and the news page once its picker is up.</summary>
    public async Task<AppMainPage> OpenNews()
    {
        await Start();
        foreach (string button in new[] { "Continue", "Next", "Start" })
            await Ui(() => Find<LorraRoButton>(Screen, b => b.Text == button).PerformClick());
        await Until(() => Screen is AppShell && Picker(News) != null);
        return await Ui(() => News);
    }

    public static AppMainPage News => (AppMainPage)((Shell)Screen).CurrentPage;

    public static Picker Picker(Page page) => Find<Picker>(page, p => true);

    public static string[] Titles(AppMainPage page) => page.newsItems.Select(n => n.Title).ToArray();

    public static T Find<T>(IVisualTreeElement root, Func<T, bool> match) where T : class =>
        All<T>(root).FirstOrDefault(match);

    public static IEnumerable<T> All<T>(IVisualTreeElement root) where T : class
    {
        if (root is T found)
            yield return found;
        foreach (IVisualTreeElement child in root.GetVisualChildren())
            foreach (T t in All<T>(child))
                yield return t;
    }

    public static void Tab(LorraRoPage page, int index) =>
        All<LorraRoButton>(page.GetTabsControl).ElementAt(index).PerformClick();

    /// <summary>A tap on the view, as the platform sends it to its tap recognizer.</summary>
    public static void Tap(View view)
    {
        TapGestureRecognizer tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().First();
        typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
            .Invoke(tap, new object[] { view, null });
    }

    /// <summary>Serves the text at http://127.0.0.1:port/feed.xml on a free port.</summary>
    public string Serve(string text)
    {
        var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = await listener.GetContextAsync();
                byte[] body = System.Text.Encoding.UTF8.GetBytes(text);
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        });
        return $"http://127.0.0.1:{port}/feed.xml";
    }

    public void Dispose()
    {
        listener?.Close();
        Console.SetOut(console);
    }
}
