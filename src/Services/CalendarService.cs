/*
 * Turns calendar, value and planification responses from the network service into DayModel and
 * MonthModel objects for one day, a Monday-to-Sunday week, a month or a whole year. Each range
 * method sends one calendar request with yyyyMMdd bounds, wraps each returned shift in a DayModel
 * and, when asked, adds values through one extra request per day and accepted planifications
 * through the planification service. Months can be laid out with SetForCalendar, and the selector
 * methods collect one entry per distinct shift text. A user id of zero or less leaves id_user
 * unset on every request.
 */
using CommunityToolkit.Maui.Core.Extensions;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Enums;
using ZalteDor.Models;
using ZalteDor.Models.Http.Request;
using ZalteDor.Models.Http.Response;
using ZalteDor.Models.TimeModels;
using ZalteDor.Models.UIModels;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Services.Interfaces;

namespace ZalteDor.Services;

public class CalendarService : ICalendarService
{
    private readonly INetworkService networkService;
    private readonly IPlanificationService planificationService;

    public CalendarService(INetworkService networkService, IPlanificationService planificationService)
    {
        this.networkService = networkService;
        this.planificationService = planificationService;
    }

    /// <summary>
    /// Uses the same string for start and end to request one day and keeps only its first shift;
    /// returns null when the response, its shift list or that shift is missing.
    /// </summary>
    public async Task<DayModel> GetDayModel(string data, bool whitInputs = false, int id_user = 0)
    {
        var request = new CalendarRequest() { inicio = data, fin = data, inputs = whitInputs };
        if (id_user > 0)
        {
            request.id_user = id_user;
        }
        var response = await networkService.Get<CalendarResponse, CalendarRequest>(request, Endpoints.calendar);
        var shift = response?.jornadas?.FirstOrDefault();
        if (shift is null) return null;

        return new DayModel(shift);
    }

    /// <summary>
    /// Ignores any user id and returns null when the values request gives no response.
    /// </summary>
    public async Task<List<Clocking>> GetDayModelClocks(DayModel dayModel)
    {
        var request = new ValueRequest(dayModel.DateTime, false);
        var response = await networkService.Get<ValueResponse, ValueRequest>(request, Endpoints.values);
        return response?.movimientos;
    }

    /// <summary>
    /// Replaces Values with every returned id/value pair; with no response the existing values
    /// stay.
    /// </summary>
    private async Task SetDayModelValues(DayModel dayModel, int userId)
    {
        var request = new ValueRequest(dayModel.DateTime, false);
        if (userId > 0)
        {
            request.id_user = userId;
        }
        var response = await networkService.Get<ValueResponse, ValueRequest>(request, Endpoints.values);
        if (response != null)
        {
            var values = response.valores.Select(value =>
            {
                return new KeyValueModel(value.id, value.valor);
            });

            dayModel.Values = values.ToObservableCollection();
        }
    }

    /// <summary>
    /// Keeps only values whose id matches a counter in Settings.CountersList, labelled with that
    /// counter's text, in response order; unmatched values are dropped. Example: values with ids 3
    /// and 9 and only counter 3 configured yield a single entry.
    /// </summary>
    public async Task SetDayModelValuesWhitCounters(DayModel dayModel, int userId = 0)
    {
        var request = new ValueRequest(dayModel.DateTime, false);
        if (userId > 0)
        {
            request.id_user = userId;
        }
        var response = await networkService.Get<ValueResponse, ValueRequest>(request, Endpoints.values);
        if (response != null)
        {
            var values = new List<KeyValueModel>();
            foreach (var value in response.valores)
            {
                foreach (var counter in Settings.CountersList)
                {
                    if (counter.id == value.id)
                    {
                        values.Add(new(counter.texto, value.valor));
                        break;
                    }
                }
            }

            dayModel.Values = values.ToObservableCollection();
        }
    }

    public async Task<List<DayModel>> GetWeek(DateTime date, bool dayWhitPlanifications, bool dayWhitValues = false, int userId = 0)
    {
        // Steps back to Monday: ((int)DayOfWeek + 6) % 7 is 0 for Monday, 2 for Wednesday and 6
        // for Sunday, so a Sunday falls in the week begun six days earlier; end is the following
        // Sunday.
        DateTime start = date.AddDays(-(((int)date.DayOfWeek + 6) % 7));
        DateTime end = start.AddDays(6);
        var calendarRequest = new CalendarRequest() { inicio = $"{start:yyyyMMdd}", fin = $"{end:yyyyMMdd}", inputs = true };
        if (userId > 0)
        {
            calendarRequest.id_user = userId;
        }
        var response = await networkService.Get<CalendarResponse, CalendarRequest>(calendarRequest, Endpoints.calendar);
        var days = response.jornadas.Select(x => new DayModel(x)).ToList();
        if (dayWhitValues)
        {
            // One values request per day, awaited in sequence.
            foreach (var day in days)
            {
                await SetDayModelValues(day, userId);
            }
        }

        if (dayWhitPlanifications)
        {
            // Accepted planifications of day, hour and clocking types for the employee user type
            // cover the same range and are handed with the days to SetApplicationIncidencesToDays.
            var filterType = PlanFilterRequest.Accepted;
            var currentPlanType = PlanType.Days | PlanType.Hours | PlanType.Clocks;
            var currentUserType = PlanUserType.Employee;
            var planifications = await planificationService.GetMonthPlanifications(start, end, filterType, currentPlanType, currentUserType, userId);
            planificationService.SetApplicationIncidencesToDays(planifications, days);
        }
        return days;
    }

    public async Task<MonthModel> GetMonth(int year, int month, bool dayWhitPlanifications = false, bool calendarMode = false, bool dayWhitValues = false, int userId = 0)
    {
        // Example: February 2024 has 29 days, so the request spans 20240201 to 20240229.
        var daysInMonth = DateTime.DaysInMonth(year, month);
        DateTime start = new DateTime(year, month, 1);
        DateTime end = new DateTime(year, month, daysInMonth);
        var calendarRequest = new CalendarRequest() { inicio = $"{start:yyyyMMdd}", fin = $"{end:yyyyMMdd}", inputs = true };
        if (userId > 0)
        {
            calendarRequest.id_user = userId;
        }
        var calendarResponse = await networkService.Get<CalendarResponse, CalendarRequest>(calendarRequest, Endpoints.calendar);
        // A missing response or shift list yields an empty day list, and the month is still built.
        var days = calendarResponse?.jornadas?.Select(x => new DayModel(x)).ToList() ?? [];
        if (dayWhitValues)
        {
            foreach (var day in days)
            {
                await SetDayModelValues(day, userId);
            }
        }

        if (dayWhitPlanifications)
        {
            var filterType = PlanFilterRequest.Accepted;
            var currentPlanType = PlanType.Days | PlanType.Hours | PlanType.Clocks;
            var currentUserType = PlanUserType.Employee;
            var planifications = await planificationService.GetMonthPlanifications(start, end, filterType, currentPlanType, currentUserType, userId);
            planificationService.SetApplicationIncidencesToDays(planifications, days);
        }

        var monthModel = new MonthModel(month, year, days);
        if (calendarMode)
        {
            monthModel.SetForCalendar();
        }

        return monthModel;
    }

    /// <summary>
    /// Builds each day of the month locally without any request, setting only its date and month
    /// flag.
    /// </summary>
    public MonthModel GetMonthSimple(int year, int month, bool calendarMode)
    {
        var days = DateTime.DaysInMonth(year, month);
        List<DayModel> daysModel = new List<DayModel>();
        for (int i = 1; i <= days; i++)
        {
            daysModel.Add(new DayModel()
            {
                DateTime = new(year, month, i),
                IsDayOfThisMonth = true,
            });
        }

        var monthmodel = new MonthModel(month, year, daysModel);
        if (calendarMode)
        {
            monthmodel.SetForCalendar();
        }

        return monthmodel;
    }

    public async Task<List<MonthModel>> GetYearMonths(int year, bool filterPlanifications, int userId = 0)
    {
        List<MonthModel> months = new List<MonthModel>();
        try
        {
            var calendarRequest = new CalendarRequest() { inicio = $"{year}0101", fin = $"{year}1231", inputs = false };
            if (userId > 0)
            {
                calendarRequest.id_user = userId;
            }
            var calendarResponse = await networkService.Get<CalendarResponse, CalendarRequest>(calendarRequest, Endpoints.calendar);
            // Sorting keeps each month's days contiguous, which the grouping below relies on.
            var days = calendarResponse.jornadas.Select(x => new DayModel(x)).OrderBy(x => x.DateTime.Date).ToList();
            // Grouping begins with the first day's month; each change of month finishes the
            // current model with SetForCalendar and starts a new one. Months with no returned day
            // get no entry: days in January, February and April give three models.
            MonthModel monthModel = new MonthModel(days.First().DateTime.Month, year, new List<DayModel>());
            foreach (var day in days)
            {
                if (day.DateTime.Month != monthModel.DateTime.Month)
                {
                    monthModel.SetForCalendar();
                    months.Add(monthModel);
                    monthModel = new MonthModel(day.DateTime.Month, year, new List<DayModel>());
                }

                monthModel.Days.Add(day);
            }

            // The last month is added only here, after the loop.
            monthModel.SetForCalendar();
            months.Add(monthModel);
            return months;
        }
        catch (Exception ex)
        {
            // Any failure, including an empty shift list making First throw, shows the message and
            // returns an empty list, discarding months already built.
            BaseContentPage.ShowMessage(ex.Message);
            return new List<MonthModel>();
        }
    }

    /// <summary>
    /// One selector per distinct shift text, in order of first appearance with that day's colour;
    /// null days and days without a shift are skipped.
    /// </summary>
    public List<SelectorModel> GetSelectors(MonthModel month)
    {
        var selectors = new List<SelectorModel>();
        foreach (var day in month.Days)
        {
            if (day != null && day.Shift != null)
            {
                string dayName = day.Shift.texto;
                if (!selectors.Exists(x => x.Name == dayName))
                {
                    selectors.Add(new SelectorModel(dayName, day.Shift.color));
                }
            }
        }
        return selectors;
    }

    /// <summary>
    /// Same de-duplication across all months, so a shift text seen in several months gives one
    /// selector.
    /// </summary>
    public List<SelectorModel> GetSelectors(List<MonthModel> months)
    {
        var selectors = new List<SelectorModel>();
        foreach (var month in months)
        {
            foreach (var day in month.Days)
            {
                if (day != null && day.Shift != null)
                {
                    string dayName = day.Shift.texto;
                    if (!selectors.Exists(x => x.Name.Equals(dayName)))
                    {
                        selectors.Add(new SelectorModel(dayName, day.Shift.color, true));
                    }
                }
            }
        }
        return selectors;
    }
}
