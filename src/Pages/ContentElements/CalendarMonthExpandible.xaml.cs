/*
 * Shows one month as a collapsible header. When Month is set, it writes the month name and adds
 * one translucent dot for each distinct shift text among the days. The week view is built the
 * first time the header is expanded and then reused. Expanding shows that view and highlights the
 * title; collapsing hides it and restores the title.
 */
using CommunityToolkit.Maui.Core;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Models.TimeModels;
using System.Collections.Generic;


namespace ZalteDor.Pages.ContentElements;

/// <summary>
/// Lógica de interacción para CalendarMonthExpandible.xaml
/// </summary>
public partial class CalendarMonthExpandible : ContentView
{
    public MonthModel Month
    {
        get { return (MonthModel)GetValue(MonthProperty); }
        set { SetValue(MonthProperty, value); }
    }

	CalendarMonthExpander monthContent;
	public static readonly BindableProperty MonthProperty = BindableProperty.Create(
		propertyName: "Month",
		returnType: typeof(MonthModel),
		declaringType: typeof(CalendarMonthExpandible),
		defaultValue: null,
		defaultBindingMode: BindingMode.OneTime,
		validateValue: null,
		propertyChanged: OnMonthChanged,
		propertyChanging: null
	);


	private static void OnMonthChanged(BindableObject bindable, object oldValue, object newValue)
	{
		if (newValue is MonthModel newMonth)
		{
			if (bindable is CalendarMonthExpandible monthExpandible)
			{
				monthExpandible.MonthNameLabel.Text = newMonth.Name;

				List<string> typeStrList = new List<string>();
				foreach (DayModel day in newMonth.Days)
				{
					if (day.Shift != null)
					{
						// Shifts are told apart by text alone, so each dot takes the color of the
						// first day with that text; days without a shift add nothing.
						if (!typeStrList.Exists(x => x == day.Shift.texto))
						{
							typeStrList.Add(day.Shift.texto);

							BoxView box = new BoxView()
							{
								HeightRequest = 12,
								WidthRequest = 12,
								Background = Colors.Transparent,
								CornerRadius = 50
							};
							Color color = day.Shift.color.ToIntColor();
							// The 60 is placed before the color digits, so FromArgb reads it as
							// the alpha byte and the dot is drawn partly transparent.
							string hex = "#60" + color.ToHex().Replace("#", "");
							box.Color = Color.FromArgb(hex);
							monthExpandible.TypeDaysStack.Children.Add(box);
						}
					}
				}
			}
		}
	}

	public CalendarMonthExpandible()
	{
		InitializeComponent();
	}

	private void Expander_ExpandedChanged(object sender, ExpandedChangedEventArgs e)
	{
		if(Expander.IsExpanded)
		{
			FocusTitle();
			// Content is null only before the first expand, so the weeks are generated and the
			// view is built once.
			if(Expander.Content == null)
			{
				Month.GenerateWeeksList();
				monthContent = new CalendarMonthExpander(Month.Weeks);
				Expander.Content = monthContent;
			}
			monthContent.ShowContent();
		}
		else
		{
			// Collapsing relies on an earlier expand having set monthContent.
			monthContent.HideContent();
			UnfocusTitle();
		}
	}

	private void FocusTitle()
	{
		// UnfocusTitle resets these values to scale 1 and rotation 0.
		MonthNameLabel.Scale = 1.15;
		ArrowLabel.Rotation = 180;
	}

    private void UnfocusTitle()
    {
        MonthNameLabel.Scale = 1;
        ArrowLabel.Rotation = 0;
    }


}
