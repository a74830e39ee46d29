/*
 * A row of up to seven DayModel entries, built by MonthModel.GenerateWeeksList, which leaves Week
 * at 0.
 */
using System.Collections.Generic;

namespace ZalteDor.Models.TimeModels
{
    public class WeekModel
    {
        public int Week { get; set; }

        public List<DayModel> Days { get; set; } = new List<DayModel>();

        public WeekModel()
        {
        }
    }
}
