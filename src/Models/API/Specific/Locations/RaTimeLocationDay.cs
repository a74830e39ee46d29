using ZalteDor.Models.API.Specific.Schedules;

namespace ZalteDor.Models.API.Specific.Locations;

/// <summary>
/// Where and when a worker starts a planned day.
/// </summary>
public class RaTimeLocationDay
{
    public WorkerScheduleDayLocation? WorkerScheduleDayLocation { get; set; }
}

public class WorkerScheduleDayLocation
{
    public DateOnly? Date { get; set; }
    public DateTime Start { get; set; }
    public RaTimeWorkerScheduleDay? WorkerScheduleDay { get; set; }
}
