// Stand-in for MAUI's platform head (stubs/MauiHost): Essentials' MainThread, which the portable
// build leaves throwing, over the host's UI thread.
using MauiHost;

namespace Microsoft.Maui.ApplicationModel;

public static class MainThread
{
    public static bool IsMainThread => !UiDispatcher.Current.IsDispatchRequired;

    public static Task InvokeOnMainThreadAsync(Action action) => UiDispatcher.Current.DispatchAsync(action);

    public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => UiDispatcher.Current.DispatchAsync(funcTask);

    public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) => UiDispatcher.Current.DispatchAsync(funcTask);
}
