/*
 * One calendar day cell. A DayModel is built either empty, as MonthModel does for padding cells,
 * or from a CalendarShift, which fills in the date, anomalies, clockings and shift and sets the
 * Has flags. Only IsEnabled and IsSelected raise PropertyChanged, so bound views see live changes
 * to those two and to nothing else.
 */
using ZalteDor.Helpers;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Models.Http.Response;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace ZalteDor.Models.TimeModels
{
    public class DayModel : INotifyPropertyChanged
    {
        private bool isSelected;

        /// <summary>
        /// TheoreticalHours, WorkedHours and DayBalance are public fields rather than properties,
        /// and they raise no change notification.
        /// </summary>
        public string TheoreticalHours;

        public string WorkedHours;

        public string DayBalance;

        /// <summary>
        /// Uses the device's installed UI culture: the day name in title case, a space, then the
        /// day of the month, for example "Monday 3" in English. It is computed on each read.
        /// </summary>
        public string Date { get => $"{CultureInfo.InstalledUICulture.TextInfo.ToTitleCase(CultureInfo.InstalledUICulture.DateTimeFormat.GetDayName(DateTime.DayOfWeek))} {DateTime.Day}"; }

        public DateTime DateTime { get; set; }

        public Shift Shift { get; set; }

        public List<string> Anomalies { get; set; }

        public List<Clocking> Clockings { get; set; }

        public ObservableCollection<KeyValueModel> Values { get; set; }

        public bool HasClockings { get; set; }

        public bool HasAnomalies { get; set; }

        public bool HasShift { get { return Shift != null; } }

        public bool IsDayOfThisMonth { get; set; }

        private bool isEnabled = true;

        public bool IsEnabled
        {
            get => isEnabled;

            set
            {
                isEnabled = value;
                OnPropertyChanged();
            }
        }

        public bool IsSelected
        {
            get => isSelected;

            set
            {
                isSelected = value;
                OnPropertyChanged();
            }
        }

        public DayModel()
        {
            Anomalies = new List<string>();
            Clockings = new List<Clocking>();
            Values = new ObservableCollection<KeyValueModel>();
        }

        public DayModel(CalendarShift model)
        {
            DateTime = model.fecha.ToDate();
            // Null lists in the reply become empty lists, so later code can enumerate Anomalies
            // and Clockings without null checks. The Has flags are tested against the originals,
            // so both null and empty give false.
            Anomalies = model.anomalias ?? new List<string>();
            Clockings = model.movimientos ?? new List<Clocking>();
            HasAnomalies = model.anomalias != null && model.anomalias.Count > 0;
            HasClockings = model.movimientos != null && model.movimientos.Count > 0;
            IsDayOfThisMonth = true;
            IsEnabled = true;
            Values = new ObservableCollection<KeyValueModel>();
            // Settings.ShiftsList must be loaded first, or Find throws. The shift whose id equals
            // ef is passed through New<Shift>(); when nothing matches, Find passes null to New.
            // HasShift reads the result.
            Shift = Settings.ShiftsList.Find(x => x.id == model.ef).New<Shift>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
