/*
 * Builds calendar models for weeks, months, years and single days, which can be filled with
 * planifications, values, inputs or clock records. Most calls take a user id that defaults to 0.
 * Selector entries are built from months that are already made.
 */
using ZalteDor.Models.Http.Response;
using ZalteDor.Models.TimeModels;
using ZalteDor.Models.UIModels;

namespace ZalteDor.Services.Interfaces;

public interface ICalendarService
{
    Task<List<DayModel>> GetWeek(DateTime date, bool dayWhitPlanifications, bool dayWhitValues = false, int userId = 0);

    Task<MonthModel> GetMonth(int year, int month, bool filterPlanifications = false, bool fillMonthDays = false, bool dayHaveValues = false, int userId = 0);

    /// <summary>
    /// Unlike the other month builders, this one is synchronous, takes no user id and has a
    /// calendarMode flag.
    /// </summary>
    MonthModel GetMonthSimple(int year, int month, bool calendarMode);

    Task<List<MonthModel>> GetYearMonths(int year, bool filterPlanifications, int userId = 0);

    Task<DayModel> GetDayModel(string data, bool whitInputs = false, int id_user = 0);

    public Task<List<Clocking>> GetDayModelClocks(DayModel dayModel);

    /// <summary>
    /// Fills an existing day model in place and returns no value.
    /// </summary>
    Task SetDayModelValuesWhitCounters(DayModel dayModel, int userId = 0);

    /// <summary>
    /// There are two overloads: one takes a single month and the other a list of months, such as
    /// the GetYearMonths result.
    /// </summary>
    List<SelectorModel> GetSelectors(MonthModel month);

    List<SelectorModel> GetSelectors(List<MonthModel> months);
}
