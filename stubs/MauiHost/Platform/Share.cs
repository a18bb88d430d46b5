// Stand-in for MAUI's platform head (stubs/MauiHost): the device's share sheet, which the portable
// Essentials build leaves throwing. The host has no screen, so it writes what it was asked.
namespace Microsoft.Maui.ApplicationModel.DataTransfer;

public static class Share
{
    public static Task RequestAsync(ShareTextRequest request)
    {
        Console.WriteLine($"Share: {request.Title}{Environment.NewLine}{request.Text}{Environment.NewLine}{request.Uri}");
        return Task.CompletedTask;
    }
}
