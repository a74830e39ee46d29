/*
 * Prepares a month for a Monday-to-Sunday grid. The constructor stores the month name and the
 * first day of the month. SetForCalendar pads Days with disabled out-of-month days, and
 * GenerateWeeksList cuts the padded list into WeekModel rows of seven. Call them in that order,
 * because GenerateWeeksList uses Days exactly as it stands.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ZalteDor.Models.TimeModels
{
    public class MonthModel
    {
        public MonthModel(int monthNumber, int year, List<DayModel> days)
        {
            // The month name comes from CurrentCulture, but the title casing uses
            // InstalledUICulture.
            Name = CultureInfo.InstalledUICulture.TextInfo.ToTitleCase(CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(monthNumber));
            DateTime = new DateTime(year, monthNumber, 1);
            Days = days;
        }

        public string Name { get; set; }

        public DateTime DateTime { get; set; }

        public List<DayModel> Days { get; set; }

        public List<WeekModel> Weeks { get; set; }

        public void SetForCalendar()
        {
            // Days must be non-empty and already in date order, because First and Last are taken
            // as the ends of the range; an empty list throws here.
            DateTime firstDay = Days.First().DateTime;
            DateTime lastDay = Days.Last().DateTime;

            while (lastDay.DayOfWeek != DayOfWeek.Sunday)
            {
                DayModel day = new DayModel { IsEnabled = false, DateTime = lastDay.AddDays(1), IsDayOfThisMonth = false };

                Days.Add(day);
                lastDay = day.DateTime;
            }

            // Leading padding days are appended at the end, and the OrderBy below moves them to
            // the front. For example, a month that starts on a Wednesday gets Tuesday and Monday
            // added, and one that ends on a Friday gets Saturday and Sunday.
            while (firstDay.DayOfWeek != DayOfWeek.Monday)
            {
                DayModel day = new DayModel { IsEnabled = false, DateTime = firstDay.AddDays(-1), IsDayOfThisMonth = false };

                Days.Add(day);
                firstDay = day.DateTime;
            }

            Days = Days.OrderBy(x => x.DateTime).ToList();
        }

        public void GenerateWeeksList()
        {
            Weeks = new List<WeekModel>();

            List<WeekModel> weeks = new List<WeekModel>();
            WeekModel week = null;

            foreach (var day in Days)
            {
                if (week == null)
                {
                    week = new WeekModel();
                }

                week.Days.Add(day);

                // Every seventh day closes a row. A shorter remainder left after the loop is still
                // added as the last row.
                if (week.Days.Count == 7)
                {
                    weeks.Add(week);
                    week = null;
                }
            }

            if (week != null)
            {
                weeks.Add(week);
            }

            Weeks = weeks;
        }
    }
}
