/*
 * Shows a slide-up panel for one day's shift and builds a request for changing it, which the bound
 * send command receives. Setting Day closes the panel, stores the date in the request, fills the
 * labels from the calendar service's stored model for that date, and then slides the panel back
 * in. The shift picker writes its selection into the same request.
 */
using CommunityToolkit.Maui.Extensions;
using Microsoft.Extensions.DependencyInjection;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Models.Http.Request;
using ZalteDor.Models.Http.Response;
using ZalteDor.Models.TimeModels;
using ZalteDor.Services.Interfaces;

namespace ZalteDor.Pages.ContentViews.Expanders;

public partial class ChangeDayExpander : ContentView
{
    #region variables
    /// <summary>
    /// One request instance is reused for every send, and day and picker changes update it in
    /// place.
    /// </summary>
    private readonly PlanificationRequestContainer request = new();
    private readonly ICalendarService calendarService;
    #endregion

    #region properties
    public DayModel Day
    {
        get => (DayModel)GetValue(DayProperty);
        set => SetValue(DayProperty, value);
    }
    public static readonly BindableProperty DayProperty =
        BindableProperty.Create(
            nameof(Day),
            typeof(DayModel),
            typeof(ChangeDayExpander),
            propertyChanged: OnDayChanged);

    /// <summary>
    /// Close is awaited first, so the labels change only while the panel is hidden.
    /// </summary>
    private static async void OnDayChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (newValue is DayModel newDay && bindable is ChangeDayExpander expander)
        {
            await expander.Close();
            expander.request.CurrentDay = newDay.DateTime;
            await expander.SetDayValues(newDay);
            expander.Open();
        }
    }
    public Command SendCommand
    {
        get => (Command)GetValue(SendCommandProperty);
        set => SetValue(SendCommandProperty, value);
    }

    public static readonly BindableProperty SendCommandProperty =
        BindableProperty.Create(
            nameof(SendCommand), typeof(Command),
            typeof(ChangeDayExpander),
            defaultBindingMode: BindingMode.OneTime,
            propertyChanged: OnSendCommandChanged);

    private static void OnSendCommandChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is ChangeDayExpander me)
        {
            me.Button.Command = (Command)newValue;
            // The parameter is the shared request object, so later edits to it reach the command
            // without rebinding.
            me.Button.CommandParameter = me.request;
        }
    }
    #endregion

    public ChangeDayExpander()
    {
        InitializeComponent();

        this.calendarService = ServicesHelpers.Current.GetService<ICalendarService>();

        ShiftsPicker.ItemsSource = Settings.GetAndOrderShifts();
    }

    private async void CloseButton_Tapped(object sender, TappedEventArgs e)
    {
        await Close();
    }

    private void ShiftsPicker_SelectionChanged(object sender, EventArgs e)
    {
        if ((sender as Picker).SelectedItem is Shift shift)
            request.Shift = shift;
    }

    /// <summary>
    /// Slides to offset zero, then fades in the dimmed backdrop.
    /// </summary>
    public async void Open()
    {
        IsVisible = true;

        await this.TranslateTo(0, 0, 400);

        await Task.Delay(25);

        await this.BackgroundColorTo(Color.FromArgb("#70000000"), 16, 200);
    }

    public async Task Close()
    {
        // An offset of 1200 is where Close leaves the panel, so an already closed panel skips the
        // animation.
        if (TranslationY == 1200)
            return;

        await this.BackgroundColorTo(Colors.Transparent, 16, 100);

        await Task.Delay(25);

        await this.TranslateTo(0, 1200, 200, Easing.SinInOut);

        IsVisible = false;
    }

    public async Task SetDayValues(DayModel day)
    {
        // The date is passed as an eight-digit year-month-day key.
        var dayModel = await calendarService.GetDayModel(day.DateTime.ToString("yyyyMMdd"));

        if (dayModel == null)
            return;

        DayDateText.Text = day.Date;
        IconLabel.TextColor = dayModel.Shift.id.ToShiftColor();
        TypeDayLabel.Text = dayModel.Shift.texto;
    }
}
