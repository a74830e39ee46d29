// Stands in for Plugin.Maui.AppRating: asking the store for its in-app rating sheet.
namespace Plugin.Maui.AppRating;

public interface IAppRating
{
    Task PerformInAppRateAsync(bool isTestOrDebugMode = false);
}

public class AppRating : IAppRating
{
    public static IAppRating Default { get; } = new AppRating();

    /// <summary>Device side: raised when the app asks for the store's rating sheet.</summary>
    public static event Action Requested;

    public Task PerformInAppRateAsync(bool isTestOrDebugMode = false)
    {
        Requested?.Invoke();
        return Task.CompletedTask;
    }
}
