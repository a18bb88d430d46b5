/*
 * Builds the MAUI app from App and registers one shared graphics service and one shared device
 * service.
 */
using LorraRo;

namespace HotNewsUpdates;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();
        builder.Services.AddSingleton<IGraphicsServices, GraphicsServices>();
        builder.Services.AddSingleton<IDeviceServices, DeviceServices>();
        return builder.Build();
    }
}
