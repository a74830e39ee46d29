/*
 * Shows a month calendar page backed by CalendarViewModel, in one of three modes chosen by
 * constructor: default, opened for a given date, or opened as a manager for an employee id. The
 * first OnAppearing sets up the filter view and subscribes once to view model changes, fading the
 * calendar when a month loads and showing an error view on error. Each appearance hides the tab
 * bar and shows Main, and leaving hides Main again.
 */
using ZalteDor.Helpers.Extensions;
using ZalteDor.Interfaces;
using ZalteDor.Models.Http.Response;
using ZalteDor.Pages.ContentViews.Expanders;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Pages.ViewModels.Workers;
using ZalteDor.Resources.Texts.Pages;

namespace ZalteDor.Pages.Views.WorkerPages;

public partial class CalendarPage : BasePage<CalendarViewModel>
{
    /// <summary>
    /// Set on first appearance so the filter setup and the PropertyChanged subscription run only
    /// once, however often the page reappears.
    /// </summary>
    private bool loaded;
    private bool isSpeechService;
    private DateTime speechDate;

    MapExpander MapExpander = null;

    public CalendarPage()
    {
        InitializeComponent();
    }

    public CalendarPage(DateTime dateToShow)
    {
        InitializeComponent();

        isSpeechService = true;
        speechDate = dateToShow;

        HasFirstButton = false;

        ViewModelParameters = dateToShow;
    }

    public CalendarPage(int empId)
    {
        InitializeComponent();
        IsManager = true;

        ViewModelParameters = empId;
    }

    public void OpenMap(Clocking clock)
    {
        // Built on first use only, starting hidden, shifted down by 1200 and spanning three rows;
        // later calls just swap the clock.
        if(MapExpander == null)
        {
            MapExpander = new MapExpander()
            {
                TranslationY = 1200,
                IsVisible = false
            };
            MainView.Children.Add(MapExpander);
            Grid.SetRowSpan(MapExpander, 3);
        }

        MapExpander.Clock = clock;
    }

    public async Task CloseViews()
    {
        // Null until OpenMap has run once.
        if (MapExpander != null)
        {
            await MapExpander.Close();
        }

        await CalendarExpander.Close();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        (Shell.Current as ITabBarView).SetTabBarVisibility(false);

        if (loaded == false)
        {
            loaded = true;

            if (isSpeechService)
            {
                // The second argument is 10 for the current year, 11 for a later year and 9 for an
                // earlier one, so a date a year back gives 9.
                FilterView.Init(speechDate.Month, speechDate.Year == DateTime.Now.Year ? 10 : (speechDate.Year > DateTime.Now.Year ? 11 : 9));
            }
            else
            {
                FilterView.Init();
            }

            ViewModel.PropertyChanged += async (sender, e) =>
            {
                switch (e.PropertyName)
                {
                    case nameof(CalendarViewModel.MonthLoaded):
                        await MonthCalendar.FadeView(ViewModel.MonthLoaded);
                        // A quick load's fade-in can be overtaken by the earlier fade-out; the
                        // loaded month is shown again then.
                        if (ViewModel.MonthLoaded && MonthCalendar.Opacity < 1) await MonthCalendar.FadeView();
                        break;
                    case nameof(ViewModel.IsError):
                        await SetErrorView(ViewModel.IsError, ClocksCalendarText.Calendar_ErrorMonthData, Main);
                        break;
                }
            };
        }

        await Main.ShowMainView();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        // Leaves Main hidden and transparent so the next appearance's ShowMainView starts from
        // that state.
        Main.IsVisible = false;
        Main.Opacity = 0;
    }
}
