using ZalteDor.Helpers.Extensions;
using ZalteDor.Models.API.Specific.Schedules;

namespace ZalteDor.Services.Extensions;

public static class ScheduleExtensions
{
    public static bool IsTodayOrFuture(this DateOnly? day) => day >= DateOnly.FromDateTime(DateTime.Today);

    public static Color GetColor(this WorkerScheduleColour colour) => ((int)colour.Code).ToIntColor();

    /// <summary>
    /// A time of day taken as today's clock time, e.g. 14:00 gives today at 14:00.
    /// </summary>
    public static DateTime? GetClockInput(this TimeSpan? time) => time is { } t ? DateTime.Today + t : null;

    public static TimeSpan? GetTime(this DateTime? date) => date?.TimeOfDay;
}
