/*
 * Filter panel whose month, year, input and shift pickers write each selection into two-way
 * bindable properties so a hosting page can react. Init (either overload) fills the pickers and
 * sets the starting month and year. The picker handlers then turn selections into Month, Year,
 * Input and Shift. A reset tap clears the input and shift choices, and any bound ResetCommand runs
 * on the same label. Two tap handlers slide the time grid and the inputs grid past each other to
 * switch which one is visible.
 */
using Microsoft.Maui.Controls;
using ZalteDor.Helpers;
using ZalteDor.Resources.Texts.Pages;

namespace ZalteDor.Pages.ContentViews.BorderViews;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FilterBorderView : ContentView
{
    public static readonly BindableProperty MonthProperty = BindableProperty.Create(
        nameof(Month),
        typeof(int),
        typeof(FilterBorderView),
        default(int),
        BindingMode.TwoWay,
        propertyChanged: null);

    public static readonly BindableProperty YearProperty = BindableProperty.Create(
        nameof(Year),
        typeof(int),
        typeof(FilterBorderView),
        default(int),
        BindingMode.TwoWay,
        propertyChanged: null);

    public static readonly BindableProperty InputProperty = BindableProperty.Create(
        nameof(Input),
        typeof(Models.Http.Response.Input),
        typeof(FilterBorderView),
        null,
        BindingMode.TwoWay,
        propertyChanged: null);

    public static readonly BindableProperty ShiftProperty = BindableProperty.Create(
        nameof(Shift),
        typeof(Models.Http.Response.Shift),
        typeof(FilterBorderView),
        null,
        BindingMode.TwoWay,
        propertyChanged: null);

    /// <summary>
    /// Bound OneTime, so it is normally assigned once; that assignment triggers
    /// OnResetCommandChanged, which hooks the command to the reset label.
    /// </summary>
    public static readonly BindableProperty ResetCommandProperty = BindableProperty.Create(
        nameof(ResetCommand),
        typeof(Command),
        typeof(FilterBorderView),
        null,
        BindingMode.OneTime,
        propertyChanged: OnResetCommandChanged);


    public int Month
    {
        get { return (int)GetValue(MonthProperty); }
        set { SetValue(MonthProperty, value); }
    }

    public int Year
    {
        get { return (int)GetValue(YearProperty); }
        set { SetValue(YearProperty, value); }
    }

    public Models.Http.Response.Input Input
    {
        get { return (Models.Http.Response.Input)GetValue(InputProperty); }
        set { SetValue(InputProperty, value); }
    }

    public Models.Http.Response.Shift Shift
    {
        get { return (Models.Http.Response.Shift)GetValue(ShiftProperty); }
        set { SetValue(ShiftProperty, value); }
    }

    public Command ResetCommand
    {
        get { return (Command)GetValue(ResetCommandProperty); }
        set { SetValue(ResetCommandProperty, value); }
    }

    /// <summary>
    /// Adds a new tap recognizer carrying the new command to ResetLabel each time the property
    /// changes; earlier recognizers are not removed.
    /// </summary>
    private static void OnResetCommandChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is FilterBorderView view)
        {
            view.ResetLabel.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = (Command)newValue
            });
        }
    }

    public FilterBorderView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Month names are listed in calendar order, so picker index 0 is the first month and Month is
    /// always index + 1.
    /// </summary>
    public void Init()
    {
        // Inicializa con valores por defecto (fecha actual)
        MonthPicker.ItemsSource = new List<string> { ClocksCalendarText.Months_01,
                                                     ClocksCalendarText.Months_02,
                                                     ClocksCalendarText.Months_03,
                                                     ClocksCalendarText.Months_04,
                                                     ClocksCalendarText.Months_05,
                                                     ClocksCalendarText.Months_06,
                                                     ClocksCalendarText.Months_07,
                                                     ClocksCalendarText.Months_08,
                                                     ClocksCalendarText.Months_09,
                                                     ClocksCalendarText.Months_10,
                                                     ClocksCalendarText.Months_11,
                                                     ClocksCalendarText.Months_12
        };

        // With current year Y this lists Y-10 through Y+1 (twelve entries), which is why index 10
        // selects Y below.
        YearPicker.ItemsSource = Enumerable.Range(DateTime.Now.Year - 10, 12).ToList();

        InputsPicker.ItemsSource = Settings.GetAndOrderInputs();

        ShiftsPicker.ItemsSource = Settings.GetAndOrderShifts();

        // The month is 1-based and the index 0-based; for example, month 3 selects index 2.
        // Setting these indices fires the SelectedIndexChanged handlers, which write Month and
        // Year.
        MonthPicker.SelectedIndex = DateTime.Now.Month - 1;

        YearPicker.SelectedIndex = 10;
    }

    public void Init(int monthValue, int yearValue)
    {
        MonthPicker.ItemsSource = new List<string> { ClocksCalendarText.Months_01,
                                                     ClocksCalendarText.Months_02,
                                                     ClocksCalendarText.Months_03,
                                                     ClocksCalendarText.Months_04,
                                                     ClocksCalendarText.Months_05,
                                                     ClocksCalendarText.Months_06,
                                                     ClocksCalendarText.Months_07,
                                                     ClocksCalendarText.Months_08,
                                                     ClocksCalendarText.Months_09,
                                                     ClocksCalendarText.Months_10,
                                                     ClocksCalendarText.Months_11,
                                                     ClocksCalendarText.Months_12
        };

        YearPicker.ItemsSource = Enumerable.Range(DateTime.Now.Year - 10, 12).ToList();

        InputsPicker.ItemsSource = Settings.GetAndOrderInputs();

        ShiftsPicker.ItemsSource = Settings.GetAndOrderShifts();

        // monthValue is 1-based like Month.
        MonthPicker.SelectedIndex = monthValue - 1;

        // yearValue is used directly as a position in the year list built above, so it must fall
        // in 0–11.
        YearPicker.SelectedIndex = yearValue;
    }

    private void MonthPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        // A cleared selection has index -1, which writes Month as 0.
        Month = (sender as Picker).SelectedIndex + 1;

        // Each handler drops focus and switches IsEnabled off and back on, so the picker ends up
        // enabled after every selection.
        MonthPicker.Unfocus();

        MonthPicker.IsEnabled = false;
        
        MonthPicker.IsEnabled = true;
    }

    private void YearPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        // SelectedItem is read as an int because the year list holds ints rather than strings.
        Year = (int)(sender as Picker).SelectedItem;

        YearPicker.Unfocus();

        YearPicker.IsEnabled = false;

        YearPicker.IsEnabled = true;
    }

    private void InputsPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The as-cast yields null when the selection is cleared, so a reset writes null into Input
        // through the binding.
        Input = (sender as Picker).SelectedItem as Models.Http.Response.Input;

        InputsPicker.Unfocus();

        InputsPicker.IsEnabled = false;

        InputsPicker.IsEnabled = true;
    }

    private void ShiftsPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        Shift = (sender as Picker).SelectedItem as Models.Http.Response.Shift;

        ShiftsPicker.Unfocus();

        ShiftsPicker.IsEnabled = false;

        ShiftsPicker.IsEnabled = true;
    }

    /// <summary>
    /// Clearing both selections fires their SelectedIndexChanged handlers, which set Input and
    /// Shift to null; Month and Year are left unchanged.
    /// </summary>
    private async void ResetLabel_Tapped(object sender, TappedEventArgs e)
    {
        await Task.Delay(50);

        InputsPicker.SelectedItem = null;

        ShiftsPicker.SelectedItem = null;
    }

    /// <summary>
    /// Both 250 ms animations run in parallel: TimeGrid slides 1200 units to the right while
    /// InputsGrid returns to its origin.
    /// </summary>
    private async void OpenSwipeTapped(object sender, TappedEventArgs e)
    {
        await Task.WhenAll([
            TimeGrid.TranslateTo(1200,  0,  250, null),
            InputsGrid.TranslateTo(0,  0, 250, null)
        ]);
    }

    /// <summary>
    /// Reverse swipe: InputsGrid leaves to the left (-1200) while TimeGrid returns to its origin,
    /// so each grid exits on a different side.
    /// </summary>
    private async void CloseSwipeTapped(object sender, TappedEventArgs e)
    {
        await Task.WhenAll([
            InputsGrid.TranslateTo(-1200,  0,  250, null),
            TimeGrid.TranslateTo(0,  0, 250, null),
        ]);
    }
}
