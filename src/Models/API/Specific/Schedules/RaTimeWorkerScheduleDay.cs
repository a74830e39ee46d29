using ZalteDor.Models;
using ZalteDor.Models.Http.Response;

namespace ZalteDor.Models.API.Specific.Schedules;

/// <summary>
/// A worker's planned day: its date, the job positions shown as name/value rows and the day's colour.
/// </summary>
public class RaTimeWorkerScheduleDay
{
    public DateOnly? Date { get; set; }
    public RaTimeJob? Job { get; set; }
    public WorkerScheduleColour? WorkerScheduleColour { get; set; }
}

public class RaTimeJob
{
    public List<KeyValueModel> JobPositions { get; set; } = [];
}

/// <summary>
/// Code is the packed colour value of the day type; ScheduleColors.Unspecified means no schedule.
/// </summary>
public class WorkerScheduleColour
{
    public long Code { get; set; }
}

/// <summary>
/// A worker's state on one day: the anomalies found, the clockings made and how the row is shown.
/// </summary>
public class RaTimeAnomaliesByDayWorker
{
    public RaTimeWorkerScheduleDay? WorkerScheduleDay { get; set; }
    public List<ScheduleAnomalies>? AnomaliesFound { get; set; }
    public List<Clocking>? ClockingsToday { get; set; }

    /// <summary>
    /// The name of the first anomaly found, or null when there is none.
    /// </summary>
    public string? AnomalyDescription => AnomaliesFound is [var first, ..] ? first.ToString() : null;

    public bool CanBreakClock { get; set; } = true;
    public bool IsLunchToday { get; set; }
    public Color Color { get; set; } = Colors.Transparent;
    public TimeSpan? EndTime { get; set; }
}

public enum ScheduleAnomalies
{
    LunchInProgress,
    LunchNotClockIn,
    LaunchNotFinished
}

public enum ScheduleColors : long
{
    Unspecified
}

/// <summary>
/// The lunch rules of the company: a fixed lunch window, and whether the workday may end during it.
/// </summary>
public class LunchSettings
{
    public bool LunchIsFixed { get; set; }
    public bool? AllowEndClockInBetweenLunch { get; set; }
    public bool UseEndLunchNotStart { get; set; }
    public TimeSpan? LunchStart { get; set; }
    public TimeSpan? LunchEnd { get; set; }
}

public static class Constants
{
    /// <summary>
    /// User types at or above this one see whole teams (managers).
    /// </summary>
    public const int TeamsAndEmployeesUserType = 1;
    public static readonly Color FleetGrayAutoColor = Color.FromArgb("#B8B8B8");
}

public static class ApplicationExpander
{
    public static int UserType => Helpers.Settings.IsManager ? Constants.TeamsAndEmployeesUserType : 0;
    public static LunchSettings GlobalSettings { get; } = new();

    /// <summary>
    /// Texts come already localised from the resx designers, so they are shown as given.
    /// </summary>
    public static string Localization(string text) => text;
}
