using ZalteDor.Helpers;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Models.Http.Response;
using ZalteDor.Models.TimeModels;
using ZalteDor.Resources.Texts.Errors;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Resources.Texts.Services;
using ZalteDor.Services.Api.Http;
using ZalteDor.Services.Interfaces;
using ZalteDor.Services.Speech;
using ZalteDor.Services.Speech.Enums;
using ZalteDor.Services.Speech.Models;
using System.Globalization;

namespace ZalteDor.Pages.ContentViews.BorderViews;
public partial class SpeechBorderView : ContentView
{
    /// <summary>The day Show_SpecificDay shows; null when the server has no such day.</summary>
    public static DayModel CurrentDay;

    /// <summary>What Show_SpecificClockIn (the incidence word) and Show_WorkersList (the workers) show.</summary>
    public static Sentence CurrentSentence;

    /// <summary>The days the next Show_Anomalies or Show_Clocks* shows; without them, the last 7 days.</summary>
    public static ClockRangeResponse CurrentRange;

    private IncidenceOption incidence;

    /// <summary>
    /// Fills the section of one panel kind and hides the others.
    /// </summary>
    public async Task Set(SpeechAction action)
    {
        // Every section is hidden first so only the one this action turns on stays visible; an
        // action not listed here leaves all of them hidden.
        foreach (var section in new View[] { ActionsCollectionView, AnomaliesGrid, ClockInGrid, CalendarGrid, ClockInRequestGrid, WorkersGrid, RequestGridUser })
            section.IsVisible = false;

        switch (action)
        {
            case SpeechAction.Show_Anomalies:
                var range = await TakeRange(true);
                // Newest day first, and each anomaly is tagged with its own day as dd/MM, so a day
                // with three anomalies gives three rows with the same date.
                var anomalies = range.Days.OrderByDescending(d => d.DateTime)
                    .SelectMany(d => d.Anomalies.Select(a => new AnomalieModel(a, d.DateTime.ToString("dd/MM")))).ToList();
                AnomaliesCount.Text = anomalies.Count.ToString();
                AnomaliesCollection.ItemsSource = anomalies;
                TitleLabel.Text = $"{ServicesText.LatestDetectedAnomalies} ({RangeText(range)})";
                AnomaliesGrid.IsVisible = true;
                break;
            case SpeechAction.Show_Clocks:
            case SpeechAction.Show_Clocks_Morning:
            case SpeechAction.Show_Clocks_Afternoon:
            case SpeechAction.Show_Clocks_Night:
                SetClocks(action, await TakeRange(false));
                break;
            case SpeechAction.Show_SpecificDay:
                SetDay(CurrentDay);
                break;
            case SpeechAction.Show_Planification_Actions:
                TitleLabel.Text = RequestsText.ActionExpanderTitle;
                ActionsCollectionView.IsVisible = true;
                break;
            case SpeechAction.Show_SpecificClockIn:
                // The options are rebuilt from Settings on each call, and the spoken word
                // preselects the option with the same texto; with no match SetIncidence gets null
                // and the picker is shown instead.
                IncidencesCollection = new(Settings.GetAndOrderInputs().Select(input => new IncidenceOption(input)));
                IncidencesPicker.ItemsSource = IncidencesCollection;
                SetIncidence(IncidencesCollection.FirstOrDefault(option => option.texto == CurrentSentence?.SubSentence?.SimpleWord));
                TitleLabel.Text = ServicesText.IsEverithingCorrect;
                ClockInRequestGrid.IsVisible = true;
                break;
            case SpeechAction.Show_WorkersList:
                WorkersCollection.ItemsSource = CurrentSentence?.SubSentence?.WorkerModels;
                TitleLabel.Text = ServicesText.Results;
                WorkersGrid.IsVisible = true;
                break;
            case SpeechAction.Show_QuestionaryUser:
                EditorCommand.Text = string.Empty;
                TitleLabel.Text = ServicesText.CommandNotRecognized;
                RequestGridUser.IsVisible = true;
                break;
        }
    }

    public Task Show()
    {
        OpenView();
        return Task.CompletedTask;
    }

    /// <summary>
    /// CurrentRange is used once and then cleared, so a later panel opened without a new range
    /// loads the last 7 days from the server instead of reusing a stale one.
    /// </summary>
    private static async Task<ClockRangeResponse> TakeRange(bool anomalies)
    {
        var range = CurrentRange ?? await ServicesUtils.LoadLastDays(anomalies, 7);
        CurrentRange = null;
        return range;
    }

    /// <summary>
    /// The span is counted in whole days: Initial 01/03 and Final 08/03 give 7 and the "last 7
    /// days" text, while a 6- or 20-day span shows the dates, e.g. "01/03 - 21/03".
    /// </summary>
    private static string RangeText(ClockRangeResponse range) => (range.Final - range.Initial).Days switch
    {
        7 => ServicesText.Last7Days,
        14 => ServicesText.Last14Days,
        30 => ServicesText.Last30Days,
        _ => $"{range.Initial:dd/MM} - {range.Final:dd/MM}"
    };

    /// <summary>Morning 6-14 h, afternoon 14-22 h, night 22-6 h.</summary>
    private void SetClocks(SpeechAction action, ClockRangeResponse range)
    {
        ClocksStackLast7Days.Children.Clear();
        int count = 0;
        // Newest day first; a day with no clock in the chosen window gets no title at all.
        foreach (var day in range.Days.OrderByDescending(d => d.DateTime))
        {
            var clocks = day.Clockings.Where(clock => action switch
            {
                SpeechAction.Show_Clocks_Morning => clock.hora.ToDateTime().Hour is >= 6 and < 14,
                SpeechAction.Show_Clocks_Afternoon => clock.hora.ToDateTime().Hour is >= 14 and < 22,
                SpeechAction.Show_Clocks_Night => clock.hora.ToDateTime().Hour is >= 22 or < 6,
                _ => true
            }).ToList();
            if (clocks.Count == 0) continue;

            count += clocks.Count;
            ClocksStackLast7Days.Children.Add(CreateSectionTitle(day.DateTime.ToString("dddd dd/MM", CultureInfo.InstalledUICulture)));
            foreach (var clock in clocks)
                ClocksStackLast7Days.Children.Add(Row(LoadClockTemplate(), clock));
        }

        // The count covers only the clocks that passed the filter, so it drives whether the
        // description or the empty label shows.
        ClockInCount.Text = count.ToString();
        DescriptionLabelClocks.IsVisible = count > 0;
        EmptyLabelClocks.IsVisible = count == 0;
        string days = RangeText(range);
        TitleLabel.Text = action switch
        {
            SpeechAction.Show_Clocks_Morning => $"{ServicesText.MorningClocks} ({days})",
            SpeechAction.Show_Clocks_Afternoon => $"{ServicesText.AfternoonClocks} ({days})",
            SpeechAction.Show_Clocks_Night => $"{ServicesText.NightClocks} ({days})",
            _ => days
        };
        ClockInGrid.IsVisible = true;
    }

    private void SetDay(DayModel day)
    {
        TitleLabel.Text = ServicesText.Results;
        // With no day the date line shows the error text, and the fields below fall back to null
        // or transparent through the null-conditional chains.
        DateLabel.Text = day == null ? ErrorText.CalendarExpander_ValuesError : day.DateTime.ToString("dddd d MMMM yyyy", CultureInfo.InstalledUICulture);
        DayColorLabel.TextColor = day?.Shift?.color.ToIntColor() ?? Colors.Transparent;
        DayTypeLabel.Text = day?.Shift?.texto;
        BindableLayout.SetItemsSource(ClocksList, day?.Clockings);
        ClocksStack.IsVisible = day?.HasClockings == true;
        AnomaliesList.Children.Clear();
        // A null day gives an empty list, so day.DateTime in the loop body is never reached with a
        // null day.
        foreach (var anomaly in day?.Anomalies ?? new())
            AnomaliesList.Children.Add(Row(LoadAnomalyTemplate(), new AnomalieModel(anomaly, day.DateTime.ToString("dd/MM"))));
        AnomaliesStack.IsVisible = day?.HasAnomalies == true;
        ValuesList.Children.Clear();
        CalendarGrid.IsVisible = true;

        // The counters load without being awaited, so the panel shows at once and the spinner
        // covers the values until they arrive.
        if (day != null)
            _ = LoadDayValues(day);
    }

    /// <summary>The day's counters, loaded after the panel shows, with a spinner meanwhile.</summary>
    private async Task LoadDayValues(DayModel day)
    {
        ValuesList.Opacity = 0;
        ValuesLoadingView.Opacity = 1;
        ValuesLoadingView.IsVisible = true;
        try
        {
            // Any failure is swallowed; the day keeps whatever values it has, and an empty list
            // then shows the error label.
            await ServicesHelpers.GetService<ICalendarService>().SetDayModelValuesWhitCounters(day);
        }
        catch { }

        // Another day may have been shown while this one loaded; its result is dropped so it
        // cannot fill the newer day's list.
        if (day != CurrentDay) return;

        foreach (var value in day.Values)
            ValuesList.Children.Add(new Grid
            {
                Margin = 8,
                Children =
                {
                    new Label { Text = value.Name, Margin = new Thickness(10, 0), Style = GetStaticResource<Style>("Label_VerySmall"), HorizontalOptions = LayoutOptions.Start },
                    new Label { Text = value.Value, Style = GetStaticResource<Style>("Label_Small_Bold"), HorizontalOptions = LayoutOptions.End }
                }
            });
        if (day.Values.Count == 0)
            ValuesList.Children.Add(new Label { Text = ErrorText.CalendarExpander_ValuesError, Style = GetStaticResource<Style>("Label_VerySmall") });

        ValuesLoadingView.IsVisible = false;
        ValuesList.Opacity = 1;
    }

    private static View Row(object template, object item)
    {
        // The template must be a View; each call gets fresh content from its Load method, so rows
        // never share an instance.
        var row = (View)template;
        row.BindingContext = item;
        return row;
    }

    private void SetIncidence(IncidenceOption option)
    {
        incidence = option;
        // With no option the colour turns light gray, the prompt text shows, clocking is disabled
        // and the picker is shown so one can be chosen.
        CLockIncidenceColor.TextColor = option?.color.ToIntColor() ?? Colors.LightGray;
        ClockIncidenceLabel.Text = option?.texto ?? ServicesText.SelectIncident;
        ClockButton.IsEnabled = option != null;
        IncidencesPicker.IsVisible = option == null;
    }

    private static object LoadActionTemplate() => CreateActionTemplate().CreateContent();

    private static object LoadClockTemplate() => CreateClockTemplate().CreateContent();

    private object LoadWorkerTemplate() => new WorkerRowBuilder(this).LoadDataTemplate();

    private static object LoadAnomalyTemplate() => new AnomalieRowView();

    private void IncidencesPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        // A selection that is not an IncidenceOption, such as no selection at all, leaves the
        // current incidence as it is.
        if (IncidencesPicker.SelectedItem is IncidenceOption option)
            SetIncidence(option);
    }

    /// <summary>The typed command runs as if it had been said.</summary>
    private async void CommandButton_Clicked(object sender, EventArgs e)
    {
        var words = TextAnalyzer.TokenizeString(EditorCommand.Text ?? string.Empty);
        // The panel is closed before the typed sentence runs, as it is for a spoken one.
        await CloseSpeechView();
        await SpeechService.ExecuteAction(TextAnalyzer.CreateSentence(words));
    }

    private async void WorkerSelected(object sender, TappedEventArgs e)
    {
        // The tap must carry a WorkerModel; any other parameter is ignored.
        if (e.Parameter is not WorkerModel worker) return;

        await CloseSpeechView();
        await SpeechService.ExecuteAction(new Sentence { SentenceType = SentenceType.Show_Specific_Worker, SubSentence = new SubSentence { WorkerModel = worker } });
    }

    private sealed partial class WorkerRowBuilder
    {
        private readonly SpeechBorderView root;

        internal WorkerRowBuilder(SpeechBorderView root) => this.root = root;
    }
}

/// <summary>The anomaly row of the voice panel (SpeechBorderView.xaml).</summary>
public partial class AnomalieRowView : Grid
{
    public AnomalieRowView() => InitializeComponent();
}
