// Stand-in for MAUI's platform head (stubs/MauiHost): the device's browser, which the portable
// Essentials build leaves throwing. The host has no screen, so it writes the address it was asked.
namespace Microsoft.Maui.ApplicationModel;

public static class Browser
{
    public static Task<bool> OpenAsync(string uri)
    {
        Console.WriteLine($"Browser: {uri}");
        return Task.FromResult(true);
    }
}
