/*
 * Carries the detail parsed after a command's main action and subject, such as a single word, a
 * date or matched workers; GetDate turns the date fields into a DateTime.
 */
using ZalteDor.Models.Http.Response;
using ZalteDor.Services.Speech.Enums;
using System;
using System.Collections.Generic;

namespace ZalteDor.Services.Speech.Models
{
    public class SubSentence
    {
        /// <summary>
        /// GetDate returns new DateTime(), 1 January of year 1, while this is false.
        /// </summary>
        public bool IsValid;
        public SubSentenceType Type;
        public string? SimpleWord { get; set; }
        public int DayResult { get; set; }
        public int MonthResult { get; set; }
        public int YearResult { get; set; }
        public SeeDaySubSentenceType DaySubSentenceType { get; set; }
        public WorkerModel? WorkerModel { get; set; }
        public List<WorkerModel> WorkerModels { get; set; }

        public SubSentence() {
            DaySubSentenceType = SeeDaySubSentenceType.Specific;
        }

        public DateTime GetDate()
        {
            if (this is null) return new DateTime();
            if (!IsValid) return new DateTime();
            DateTime date = DateTime.Now;
            switch (DaySubSentenceType)
            {
                case SeeDaySubSentenceType.Yesterday:
                    date = DateTime.Today.AddDays(-1);
                    break;
                case SeeDaySubSentenceType.Tomorrow:
                    date = DateTime.Today.AddDays(1);
                    break;
                case SeeDaySubSentenceType.Specific:
                    // A year of 0 means none was given; the current year is written back into
                    // YearResult, so later calls see it already set.
                    if (YearResult == 0) YearResult = DateTime.Now.Year;
                    date = new DateTime(YearResult, MonthResult, DayResult);
                    break;
            }
            return date;
        }
    }
}
