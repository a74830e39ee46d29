/*
 * Builds a worker's detail panel in code and keeps its sections in step with eight bindable
 * properties. The panel is a rounded white border holding a name header with a close symbol, and a
 * scrolling column of day-type, clockings, anomalies and current-state sections followed by two
 * action tiles. Each property change goes to one of four static callbacks, which cast the bindable
 * back to WorkerExpander and write to the private element fields. InitializeComponent must
 * therefore run before any property is set, because those fields stay null until then.
 * OnParameterApplied recomputes the header, day type, anomalies and clockings from all of its
 * inputs on every run, while CalendarDaysList only feeds CalendarWorkerScheduleDay, which fills
 * the values list.
 */
namespace ZalteDor.Pages.ContentViews.Expanders;

using Microsoft.Maui.Controls.Shapes;
using ZalteDor.Models.API.Specific.Locations;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Models.API.Specific.Schedules;
using ZalteDor.Services.Extensions;

public partial class WorkerExpander : ContentView
{
    /// <summary>
    /// When a non-empty list is set, its first entry's WorkerScheduleDay is copied into
    /// CalendarWorkerScheduleDay, so a single assignment updates both properties and the values
    /// list.
    /// </summary>
    public static readonly BindableProperty CalendarDaysListProperty =
        BindableProperty.Create(
            nameof(CalendarDaysList),
            typeof(List<RaTimeAnomaliesByDayWorker>),
            typeof(WorkerExpander),
            default(List<RaTimeAnomaliesByDayWorker>?),
            BindingMode.Default,
            null,
            OnCalendarDaysListChanged);

    /// <summary>
    /// Only its own change callback reads this value. Setting it back to null leaves whatever
    /// ValuesList already shows.
    /// </summary>
    public static readonly BindableProperty CalendarWorkerScheduleDayProperty =
        BindableProperty.Create(
            nameof(CalendarWorkerScheduleDay),
            typeof(RaTimeWorkerScheduleDay),
            typeof(WorkerExpander),
            default(RaTimeWorkerScheduleDay?),
            BindingMode.Default,
            null,
            OnCalendarWorkerScheduleDayChanged);

    /// <summary>
    /// Per-day anomaly records that drive the clockings and anomalies lists. OnParameterApplied
    /// also reuses them as the clockings source in several branches.
    /// </summary>
    public static readonly BindableProperty CurrentStateProperty =
        BindableProperty.Create(
            nameof(CurrentState),
            typeof(List<RaTimeAnomaliesByDayWorker>),
            typeof(WorkerExpander),
            default(List<RaTimeAnomaliesByDayWorker>?),
            BindingMode.Default,
            null,
            OnCurrentStateChanged);

    /// <summary>
    /// OnParameterApplied returns at once while this list is null or empty, so the five properties
    /// sharing that callback change nothing visible until it holds data.
    /// </summary>
    public static readonly BindableProperty ListDaysWorkerProperty =
        BindableProperty.Create(
            nameof(ListDaysWorker),
            typeof(List<RaTimeLocationDay>),
            typeof(WorkerExpander),
            default(List<RaTimeLocationDay>?),
            BindingMode.Default,
            null,
            OnParameterApplied);

    /// <summary>
    /// Searched by SelectedDay for the worker's record, which the non-team branch of
    /// OnParameterApplied uses for anomalies and lunch handling.
    /// </summary>
    public static readonly BindableProperty ListAnomaliesProperty =
        BindableProperty.Create(
            nameof(ListAnomalies),
            typeof(List<RaTimeAnomaliesByDayWorker>),
            typeof(WorkerExpander),
            default(List<RaTimeAnomaliesByDayWorker>?),
            BindingMode.Default,
            null,
            OnParameterApplied);

    public static readonly BindableProperty WorkerNameProperty =
        BindableProperty.Create(
            nameof(WorkerName),
            typeof(string),
            typeof(WorkerExpander),
            null,
            default(BindingMode),
            propertyChanged: OnParameterApplied);

    /// <summary>
    /// Compared with each day's location date using lifted equality, so a null SelectedDay matches
    /// only an entry whose compared date is also null.
    /// </summary>
    public static readonly BindableProperty SelectedDayProperty =
        BindableProperty.Create(
            nameof(SelectedDay),
            typeof(DateOnly?),
            typeof(WorkerExpander),
            default(DateOnly?),
            default(BindingMode),
            propertyChanged: OnParameterApplied);

    /// <summary>
    /// A change here reruns OnParameterApplied against the current values of all its inputs, so the
    /// order in which these properties are set does not change the final state.
    /// </summary>
    public static readonly BindableProperty WorkerIdProperty =
        BindableProperty.Create(
            nameof(WorkerId),
            typeof(long?),
            typeof(WorkerExpander),
            default(long?),
            default(BindingMode),
            propertyChanged: OnParameterApplied);

    /// <summary>
    /// Element references assigned once in InitializeComponent and later changed by the static
    /// callbacks.
    /// </summary>
    private Border BorderMain = null!;
    private Grid CalendarBody = null!;
    private Label WorkerNameLabel = null!;
    private VerticalStackLayout StackDayType = null!;
    private Label WorkerDayColor = null!;
    private Label WorkerDayName = null!;
    private VerticalStackLayout ClocksStack = null!;
    /// <summary>
    /// Several callbacks replace this layout's items source, and the last assignment decides which
    /// clockings are shown.
    /// </summary>
    private StackLayout CLockingsList = null!;
    private VerticalStackLayout AnomaliesStack = null!;
    private VerticalStackLayout AnomaliesList = null!;
    private VerticalStackLayout ValuesStack = null!;
    private CollectionView ValuesList = null!;

    /// <summary>
    /// The wrappers go through GetValue and SetValue, so assignments from code and from bindings
    /// both reach the registered callbacks. Assigning a value equal to the current one raises no
    /// callback.
    /// </summary>
    public List<RaTimeAnomaliesByDayWorker>? CalendarDaysList
    {
        get => (List<RaTimeAnomaliesByDayWorker>?)GetValue(CalendarDaysListProperty);
        set => SetValue(CalendarDaysListProperty, value);
    }

    public RaTimeWorkerScheduleDay? CalendarWorkerScheduleDay
    {
        get => (RaTimeWorkerScheduleDay?)GetValue(CalendarWorkerScheduleDayProperty);
        set => SetValue(CalendarWorkerScheduleDayProperty, value);
    }

    public List<RaTimeAnomaliesByDayWorker>? CurrentState
    {
        get => (List<RaTimeAnomaliesByDayWorker>?)GetValue(CurrentStateProperty);
        set => SetValue(CurrentStateProperty, value);
    }

    public List<RaTimeLocationDay>? ListDaysWorker
    {
        get => (List<RaTimeLocationDay>?)GetValue(ListDaysWorkerProperty);
        set => SetValue(ListDaysWorkerProperty, value);
    }

    public List<RaTimeAnomaliesByDayWorker>? ListAnomalies
    {
        get => (List<RaTimeAnomaliesByDayWorker>?)GetValue(ListAnomaliesProperty);
        set => SetValue(ListAnomaliesProperty, value);
    }

    public string? WorkerName
    {
        get => (string?)GetValue(WorkerNameProperty);
        set => SetValue(WorkerNameProperty, value);
    }

    public DateOnly? SelectedDay
    {
        get => (DateOnly?)GetValue(SelectedDayProperty);
        set => SetValue(SelectedDayProperty, value);
    }

    public long? WorkerId
    {
        get => (long?)GetValue(WorkerIdProperty);
        set => SetValue(WorkerIdProperty, value);
    }

    /// <summary>
    /// Creates every element once and stores the ones the callbacks need in fields. The body grid
    /// carries a close tap that responds anywhere in the panel, the header splits its width 1 to
    /// 0.3 between the name and the close symbol (about 231 and 69 of 300 units), and the border is
    /// capped at 600 high. The clockings and anomalies lists use bindable-layout templates, while
    /// the values list is a CollectionView fixed at 250 high.
    /// </summary>
    private void InitializeComponent()
    {
        var closeTapGesture = new TapGestureRecognizer();
        closeTapGesture.Tapped += CloseButton_Tapped;

        WorkerNameLabel = new Label
        {
            Style = (Style)FindResource("Label_Small_Bold"),
            TextColor = (Color)FindResource("Color_Dark"),
            FontSize = 20
        };

        var closeLabel = new Label
        {
            Text = "×",
            Style = (Style)FindResource("Label_Icon"),
            FontSize = 24,
            HorizontalOptions = LayoutOptions.EndAndExpand
        };
        Grid.SetColumn(closeLabel, 1);
        // The close symbol has a close tap of its own, which the body's recognizer updates below
        // do not clear, so the panel can always be closed.
        var closeSymbolTapGesture = new TapGestureRecognizer();
        closeSymbolTapGesture.Tapped += CloseButton_Tapped;
        closeLabel.GestureRecognizers.Add(closeSymbolTapGesture);

        WorkerDayColor = new Label
        {
            Text = "●",
            FontSize = 9,
            Style = (Style)FindResource("Label_Icon")
        };

        WorkerDayName = new Label
        {
            Style = (Style)FindResource("Label_VerySmall")
        };

        StackDayType = new VerticalStackLayout
        {
            Margin = new Thickness(10, 0),
            Children =
            {
                CreateSectionTitle(MyTeamTexts.Expander_Workers_WorkerTypeDay),
                CreateSeparator(new Thickness(0, 8)),
                new HorizontalStackLayout
                {
                    Spacing = 15,
                    Margin = new Thickness(5),
                    Children = { WorkerDayColor, WorkerDayName }
                }
            }
        };

        CLockingsList = new StackLayout
        {
            Spacing = 15,
            Margin = new Thickness(5, 0)
        };
        BindableLayout.SetItemTemplate(CLockingsList, new DataTemplate(LoadClockingTemplate));

        ClocksStack = new VerticalStackLayout
        {
            Margin = new Thickness(10, 10, 10, 0),
            Children =
            {
                CreateSectionTitle(MyTeamTexts.Expander_Workers_ClockIns),
                CreateSeparator(new Thickness(0, 8)),
                CLockingsList
            }
        };

        AnomaliesList = new VerticalStackLayout
        {
            Spacing = 15,
            Margin = new Thickness(5)
        };
        BindableLayout.SetItemTemplate(AnomaliesList, new DataTemplate(LoadAnomalyTemplate));

        AnomaliesStack = new VerticalStackLayout
        {
            Margin = new Thickness(10, 10, 10, 0),
            Children =
            {
                CreateSectionTitle(MyTeamTexts.Expander_Workers_Anomalies),
                CreateSeparator(new Thickness(0, 8)),
                AnomaliesList
            }
        };

        ValuesList = new CollectionView
        {
            HeightRequest = 250,
            VerticalScrollBarVisibility = ScrollBarVisibility.Never,
            Margin = new Thickness(5),
            ItemTemplate = new DataTemplate(LoadValueTemplate)
        };

        ValuesStack = new VerticalStackLayout
        {
            Margin = new Thickness(10, 10, 10, 0),
            Children =
            {
                CreateSectionTitle(MyTeamTexts.Expander_Workers_CurrentState),
                CreateSeparator(new Thickness(0, 8)),
                ValuesList
            }
        };

        var actionsLabel = new Label
        {
            Text = MyTeamTexts.Expander_Workers_Actions,
            Margin = new Thickness(10, 10, 10, 0),
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            Style = (Style)FindResource("Label_Small_Bold"),
            FontSize = 15
        };

        var calendarTapGesture = new TapGestureRecognizer();
        calendarTapGesture.Tapped += CalendarButtonTapped;

        var calendarIcon = new Label
        {
            Text = "\uF073",
            Style = (Style)FindResource("Label_Icon"),
            FontSize = 55,
            TextColor = Color.FromArgb("#FFDFAE"),
            Margin = new Thickness(5)
        };
        Grid.SetColumn(calendarIcon, 0);

        var calendarButton = new VerticalStackLayout
        {
            Spacing = 5,
            Children =
            {
                calendarIcon,
                new Label
                {
                    Text = MyTeamTexts.Expander_Workers_Calendar,
                    HorizontalOptions = LayoutOptions.Center,
                    FontSize = 12,
                    Style = (Style)FindResource("Label_Small_Bold")
                }
            }
        };
        calendarButton.GestureRecognizers.Add(calendarTapGesture);
        Grid.SetColumn(calendarButton, 0);

        var clocksTapGesture = new TapGestureRecognizer();
        clocksTapGesture.Tapped += ListClockButtonTapped;

        var clocksIcon = new Label
        {
            Text = "\uF0CA",
            Style = (Style)FindResource("Label_Icon"),
            FontSize = 55,
            TextColor = Color.FromArgb("#C4DDFF"),
            Margin = new Thickness(5)
        };
        Grid.SetColumn(clocksIcon, 0);

        var clocksButton = new VerticalStackLayout
        {
            Spacing = 5,
            Children =
            {
                clocksIcon,
                new Label
                {
                    Text = MyTeamTexts.Expander_Workers_Clocks,
                    HorizontalOptions = LayoutOptions.Center,
                    FontSize = 12,
                    Style = (Style)FindResource("Label_Small_Bold")
                }
            }
        };
        clocksButton.GestureRecognizers.Add(clocksTapGesture);
        Grid.SetColumn(clocksButton, 1);

        var actionsGrid = new Grid
        {
            Margin = new Thickness(5, 10, 5, 20),
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            },
            Children = { calendarButton, clocksButton }
        };

        var scroll = new ScrollView
        {
            Margin = new Thickness(0, 20, 0, 0),
            VerticalScrollBarVisibility = ScrollBarVisibility.Never,
            Content = new VerticalStackLayout
            {
                Children =
                {
                    StackDayType,
                    ClocksStack,
                    AnomaliesStack,
                    ValuesStack,
                    actionsLabel,
                    CreateSeparator(new Thickness(10, 8)),
                    actionsGrid
                }
            }
        };
        Grid.SetRow(scroll, 1);
        Grid.SetColumnSpan(scroll, 2);

        CalendarBody = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(0.3, GridUnitType.Star))
            },
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            },
            Padding = new Thickness(20),
            Children = { WorkerNameLabel, closeLabel, scroll }
        };
        CalendarBody.GestureRecognizers.Add(closeTapGesture);

        BorderMain = new Border
        {
            StrokeThickness = 0,
            VerticalOptions = LayoutOptions.EndAndExpand,
            Margin = new Thickness(10, 30),
            MaximumHeightRequest = 600,
            BackgroundColor = Colors.White,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(15) },
            Content = CalendarBody
        };

        Content = BorderMain;
    }

    /// <summary>
    /// Shared header used by each section, so all of the titles keep the same style and size.
    /// </summary>
    static Label CreateSectionTitle(string text)
    {
        return new Label
        {
            Text = text,
            Style = (Style)FindResource("Label_Small_Bold"),
            FontSize = 13
        };
    }

    /// <summary>
    /// One-unit grey line. The margin passed in sets the spacing around it.
    /// </summary>
    static BoxView CreateSeparator(Thickness margin)
    {
        return new BoxView
        {
            BackgroundColor = Colors.LightGray,
            HeightRequest = 1,
            Margin = margin
        };
    }

    /// <summary>
    /// Looks the key up only in the application-level dictionary. The ResourceDictionary indexer
    /// throws KeyNotFoundException for a missing key, and the code assumes Application.Current is
    /// set.
    /// </summary>
    static object FindResource(string key)
    {
        return Application.Current!.Resources[key];
    }

    /// <summary>
    /// Factory delegates for DataTemplate, which calls them to build a fresh view for each item.
    /// </summary>
    static object LoadClockingTemplate() => CreateClockTemplate().CreateContent();
    static object LoadAnomalyTemplate() => new AnomalyRowBuilder().LoadDataTemplate();
    static object LoadValueTemplate() => CreateKeyValueTemplate().CreateContent();

    static void OnCalendarDaysListChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var expander = (WorkerExpander)bindable;

        // An empty or null list keeps the previous schedule day and values.
        if (expander.CalendarDaysList is null || expander.CalendarDaysList.Count is 0)
        {
            return;
        }

        // After the count check, this is null only when the first element itself is null.
        var firstDay = expander.CalendarDaysList.FirstOrDefault();

        if (firstDay is null)
        {
            return;
        }

        expander.CalendarWorkerScheduleDay = firstDay.WorkerScheduleDay;
    }

    /// <summary>
    /// Points the values list at the schedule day's job positions. A missing Job gives a null
    /// source, which empties the list.
    /// </summary>
    static void OnCalendarWorkerScheduleDayChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var expander = (WorkerExpander)bindable;

        if (expander.CalendarWorkerScheduleDay is null)
        {
            return;
        }

        expander.ValuesList.ItemsSource = expander.CalendarWorkerScheduleDay.Job?.JobPositions;
    }

    static void OnCurrentStateChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var expander = (WorkerExpander)bindable;

        // A null or empty state leaves the section visibility and list contents from the previous
        // run unchanged.
        if (expander.CurrentState is null || expander.CurrentState.Count is 0)
        {
            return;
        }

        expander.ClocksStack.IsVisible = true;
        expander.ValuesStack.IsVisible = true;

        // If any day has anomalies, the anomalies of all days are flattened into one list, and
        // days with null lists add nothing; for example, days holding [A] and [B, C] give [A, B,
        // C].
        if (expander.CurrentState.FirstOrDefault(state => state.AnomaliesFound?.Count > 0) is not null)
        {
            expander.AnomaliesStack.IsVisible = true;
            BindableLayout.SetItemsSource(expander.AnomaliesList, expander.CurrentState.SelectMany(day => day.AnomaliesFound ?? []).ToList());
        }
        else
        {
            expander.AnomaliesStack.IsVisible = false;
        }

        BindableLayout.SetItemsSource(expander.CLockingsList, expander.CurrentState);
    }

    static void OnParameterApplied(BindableObject bindableObject, object oldValue, object newValue)
    {
        var expander = (WorkerExpander)bindableObject;

        // With no day data, nothing is updated, including the name label.
        if (expander.ListDaysWorker is null || expander.ListDaysWorker.Count is 0)
        {
            return;
        }

        // Only the first day whose date matches is used, even if several match.
        var day = expander.ListDaysWorker.FirstOrDefault(day => day.WorkerScheduleDayLocation?.Date == expander.SelectedDay);

        // No schedule entry for the selected day. The name is greyed out, the day-type section is
        // hidden, and every tap recognizer is removed from the body, including its close tap (the
        // close symbol keeps its own).
        if (day is null)
        {
            expander.WorkerNameLabel.TextColor = Color.FromArgb("#B8B8B8");
            expander.WorkerNameLabel.Text = expander.WorkerName;
            expander.StackDayType.IsVisible = false;
            expander.CalendarBody.GestureRecognizers.Clear();
        }
        else
        {
            expander.WorkerNameLabel.TextColor = Color.FromArgb("#111111");
            expander.WorkerNameLabel.Text = expander.WorkerName;
            expander.StackDayType.IsVisible = true;

            // This can be null when ListAnomalies is missing or has no record for the day. The
            // null-conditional reads below then treat it as having no anomalies.
            var workerStates = expander.ListAnomalies?.FirstOrDefault(worker => worker.WorkerScheduleDay?.Date == expander.SelectedDay);

            // Start is formatted with a localized format string, and the branch below may replace
            // this text.
            expander.WorkerDayName.Text = $"{day.WorkerScheduleDayLocation!.Start.ToString(ApplicationExpander.Localization(MyTeamTexts.Views_WorkerStartToEndTime))}";
            expander.WorkerDayColor.Text = "●";
            expander.WorkerDayColor.TextColor = day.WorkerScheduleDayLocation.WorkerScheduleDay!.WorkerScheduleColour!.GetColor();

            // An unspecified schedule colour replaces the time text with the localized no-schedule
            // text and hides the coloured dot.
            if (day.WorkerScheduleDayLocation.WorkerScheduleDay.WorkerScheduleColour!.Code == (long)ScheduleColors.Unspecified)
            {
                expander.WorkerDayName.Text = ApplicationExpander.Localization(MyTeamTexts.Views_WorkerNoScheduleTime);
                expander.WorkerDayColor.IsVisible = false;
            }
            else
            {
                expander.WorkerDayColor.IsVisible = true;
            }

            // Clearing first leaves exactly one recognizer on the body. The new one carries the
            // day as CommandParameter and replaces the body's close tap.
            expander.CalendarBody.GestureRecognizers.Clear();
            expander.CalendarBody.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                CommandParameter = day
            });

            // For this user type, only past days change the lists here: anomalies are hidden and
            // the full CurrentState is shown as clockings. For today or a future day, earlier list
            // contents stay.
            if (ApplicationExpander.UserType >= Constants.TeamsAndEmployeesUserType)
            {
                if (expander.SelectedDay.IsTodayOrFuture() is false)
                {
                    expander.AnomaliesStack.IsVisible = false;
                    BindableLayout.SetItemsSource(expander.CLockingsList, expander.CurrentState);
                }
            }
            else
            {
                // When there is no record, or its anomaly list is null, the comparison with 0 is
                // false and the section is hidden.
                if (0 < workerStates?.AnomaliesFound?.Count)
                {
                    expander.AnomaliesStack.IsVisible = true;
                    BindableLayout.SetItemsSource(expander.AnomaliesList, workerStates?.AnomaliesFound);
                }
                else
                {
                    expander.AnomaliesStack.IsVisible = false;
                }

                if (expander.SelectedDay.IsTodayOrFuture())
                {
                    // Clocking out during lunch is allowed only when lunch is not fixed and the
                    // setting is explicitly true. A null setting counts as not allowed.
                    bool allowClockOutBetweenLunch = ApplicationExpander.GlobalSettings.LunchIsFixed is false &&
                                                     ApplicationExpander.GlobalSettings.AllowEndClockInBetweenLunch is true;

                    // The description is matched as text against the names of ScheduleAnomalies
                    // members.
                    switch (workerStates?.AnomalyDescription)
                    {
                        case nameof(ScheduleAnomalies.LunchInProgress):
                            // The reference time is the lunch end or the lunch start, depending on
                            // the UseEndLunchNotStart setting.
                            DateTime? lunch = ApplicationExpander.GlobalSettings.UseEndLunchNotStart
                                ? ApplicationExpander.GlobalSettings.LunchEnd.GetClockInput()
                                : ApplicationExpander.GlobalSettings.LunchStart.GetClockInput();

                            // A record that is at lunch cannot break-clock and is shown greyed.
                            // The body loses all tap recognizers, the clockings list shows only
                            // this record, and the values section is hidden.
                            workerStates.CanBreakClock = false;
                            workerStates.IsLunchToday = true;
                            workerStates.Color = Constants.FleetGrayAutoColor;
                            expander.WorkerNameLabel.Text = expander.WorkerName;
                            expander.CalendarBody.GestureRecognizers.Clear();

                            // For a fixed lunch, EndTime is the lunch time of day, or the current
                            // time when none is configured, and the anomalies are reduced to
                            // LunchInProgress. For a flexible lunch with a 13:00 reference, at
                            // 13:20 with one clocking EndTime becomes the current time; with no
                            // clockings it stays at 13:00.
                            if (ApplicationExpander.GlobalSettings.LunchIsFixed)
                            {
                                workerStates.EndTime = (lunch ?? DateTime.Now).TimeOfDay;
                                workerStates.AnomaliesFound = [ScheduleAnomalies.LunchInProgress];
                            }
                            else
                            {
                                // Flows like when took a very short lunch break: Still show the end
                                // button after arriving from lunch until clocks out of work.
                                workerStates.EndTime = (lunch < DateTime.Now && 0 < workerStates.ClockingsToday?.Count
                                    ? DateTime.Now
                                    : lunch).GetTime();
                            }

                            BindableLayout.SetItemsSource(expander.CLockingsList, new List<RaTimeAnomaliesByDayWorker>() { workerStates });
                            expander.ValuesStack.IsVisible = false;
                            break;

                        // These two labels match only when clock-out during lunch is not allowed.
                        // Otherwise the same descriptions fall through to the default case.
                        case nameof(ScheduleAnomalies.LunchNotClockIn) when allowClockOutBetweenLunch is false:
                        case nameof(ScheduleAnomalies.LaunchNotFinished) when allowClockOutBetweenLunch is false:
                            workerStates.CanBreakClock = false;
                            expander.CalendarBody.GestureRecognizers.Clear();
                            BindableLayout.SetItemsSource(expander.CLockingsList, new List<RaTimeAnomaliesByDayWorker>() { workerStates });
                            expander.ValuesStack.IsVisible = false;
                            break;

                        default:
                            // Replaces the values list with the matched day's job positions,
                            // overriding anything set from CalendarWorkerScheduleDay.
                            expander.ValuesList.ItemsSource = day.WorkerScheduleDayLocation?.WorkerScheduleDay?.Job?.JobPositions;
                            BindableLayout.SetItemsSource(expander.CLockingsList, expander.CurrentState);
                            break;
                    }
                }
                else
                {
                    // For past days, only the records that have clockings are listed; for example,
                    // of three records where only one has clockings, one row is shown.
                    expander.AnomaliesStack.IsVisible = false;

                    BindableLayout.SetItemsSource(expander.CLockingsList, expander.CurrentState is null ? [] : expander.CurrentState.Where(day => day.ClockingsToday?.Count > 0).ToList());
                }
            }
        }
    }
}
