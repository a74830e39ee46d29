/*
 * Holds a month's weeks and binds its XAML to itself; the main view fades in over 400 ms and hides
 * instantly.
 */
using ZalteDor.Models.TimeModels;

namespace ZalteDor.Pages.ContentElements;

public partial class CalendarMonthExpander : ContentView
{
    public List<WeekModel> Weeks { get; set; }

	public CalendarMonthExpander(List<WeekModel> weeks)
	{
		InitializeComponent();

        Weeks = weeks;

        // Binding to itself lets the XAML bind to Weeks directly.
        BindingContext = this;
	}

    public void ShowContent()
    {
        MainView.FadeTo(1, 400);
    }

    public void HideContent()
    {
        MainView.Opacity = 0;
    }
}
