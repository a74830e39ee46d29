/*
 * A dialog view that shows a request's title, description, an action button and the days,
 * incidence and hours of a Planification. Each bindable property's change callback writes the new
 * value straight into a named XAML element, so the elements change only when a property is set to
 * a different value. Setting Planification fills the day heading and day text, then picks between
 * the day-incidence section and the hours section. Both picks use the same test on hora and horas,
 * so exactly one section is visible. The back button hides and disables the view rather than
 * removing it.
 */
using ZalteDor.Helpers.Extensions;
using ZalteDor.Helpers.Extensions.ClassExtensions;
using ZalteDor.Models.Http.Response;
using ZalteDor.Pages.Descriptors;
using ZalteDor.Resources.Texts.Pages;
using System.Globalization;
using System.Text;

namespace ZalteDor.Pages.ContentViews.Dialogs;

public partial class RequestManagerDialog : ContentView
{
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(RequestManagerDialog), string.Empty, propertyChanged: OnTitleChanged);
    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    /// <summary>
    /// Pushes the title into TitleLabel. Because the default is string.Empty, the label keeps its
    /// XAML text until a different value is set.
    /// </summary>
    private static void OnTitleChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is RequestManagerDialog dialog)
        {
            dialog.TitleLabel.Text = (string)newValue;
        }
    }

    public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(nameof(Description), typeof(string), typeof(RequestManagerDialog), string.Empty, propertyChanged: OnDescriptionChanged);
    public string Description
    {
        get => (string)GetValue(DescriptionProperty);
        set => SetValue(DescriptionProperty, value);
    }

    private static void OnDescriptionChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is RequestManagerDialog dialog)
        {
            dialog.DescriptionLabel.Text = (string)newValue;
        }
    }

    public static readonly BindableProperty ButtonTextProperty = BindableProperty.Create(nameof(ButtonText), typeof(string), typeof(RequestManagerDialog), string.Empty, propertyChanged: OnButtonTextChanged);
    public string ButtonText
    {
        get => (string)GetValue(ButtonTextProperty);
        set => SetValue(ButtonTextProperty, value);
    }

    private static void OnButtonTextChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is RequestManagerDialog dialog)
        {
            dialog.ButtonView.Text = (string)newValue;
        }
    }

    /// <summary>
    /// The default is null, and the callback ignores null values, so clearing the property leaves
    /// the previous day text and sections on screen.
    /// </summary>
    public static readonly BindableProperty PlanificationProperty = BindableProperty.Create("PlanificationRequest", typeof(Planification), typeof(RequestManagerDialog), null, propertyChanged: OnPlanificationChanged);
    public Planification Planification
    {
        get => (Planification)GetValue(PlanificationProperty);
        set => SetValue(PlanificationProperty, value);
    }

    private static void OnPlanificationChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (newValue is Planification plan)
        {
            if (bindable is RequestManagerDialog dialog)
            {
                // An empty dia means the plan covers the entries in dias, so the plural heading is
                // used.
                dialog.DayTitleLabel.Text = string.IsNullOrEmpty(plan.dia) ? RequestsText.Days : RequestsText.Day;
                dialog.DaysLabel.Text = SetDayString(plan);
                dialog.SetDayIncidence(plan);
                dialog.SetHoursIncidence(plan);
            }
        }
    }

    public static readonly BindableProperty ButtonCommandProperty = BindableProperty.Create(nameof(ButtonCommand), typeof(Command), typeof(RequestManagerDialog), propertyChanged: OnButtonCommandChanged);
    public Command ButtonCommand
    {
        get => (Command)GetValue(ButtonCommandProperty);
        set => SetValue(ButtonCommandProperty, value);
    }

    private static void OnButtonCommandChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is RequestManagerDialog dialog)
        {
            dialog.ButtonView.Command = (Command)newValue;
        }
    }
    public RequestManagerDialog()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Builds the day text from either the single dia value or the dias list.
    /// </summary>
    private static string SetDayString(Planification plan)
    {
        if (string.IsNullOrEmpty(plan.dia))
        {
            var sb = new StringBuilder();
            foreach (ScheduleItem dia in plan.dias)
            {
                // An entry whose start differs from its end becomes a "From … - To …" range. A
                // one-day entry becomes its weekday name and date, title-cased with the current
                // culture.
                var line = !dia.inicio.Equals(dia.fin)
                    ? $"{RequestsText.From} {dia.inicio.ToDate():dd/MM/yyyy} - {RequestsText.To} {dia.fin.ToDate():dd/MM/yyyy}\n"
                    : $"{CultureInfo.CurrentCulture.TextInfo.ToTitleCase(dia.inicio.ToDate().ToString("dddd, dd/MM/yyyy"))}\n";
                sb.Append(line);
            }
            // Each line ends in a newline, so the last one is trimmed to avoid a blank line at the
            // bottom.
            return sb.ToString().TrimEnd('\n');
        }
        return $"{plan.dia.ToDate().Date.ToDayName()} {plan.dia.ToDate().Date:dd/MM/yyyy}";
    }

    private void SetDayIncidence(Planification plan)
    {
        // This is the exact complement of the test in SetHoursIncidence. A plan with no hora and
        // no horas shows the incidence, and any other plan shows hours.
        var showIncidences = string.IsNullOrEmpty(plan.hora) && plan.horas == null;
        DayIncidenceLabel.IsVisible = showIncidences;
        DayIncidenceStack.IsVisible = showIncidences;
        if (!showIncidences)
            return;
        // Type "J" shows shift name and color. Every other type shows input name and color.
        DayIncidenceLabel.Text = plan.tipo == "J" ? RequestsText.Expander_TypeOfDay : RequestsText.Incidence;
        DayIncidenceName.Text = plan.tipo == "J" ? plan.ToShiftName() : plan.ToInputName();
        DayIncidenceColor.TextColor = plan.tipo == "J" ? plan.ToShiftColor() : plan.ToInputColor();
    }

    private void SetHoursIncidence(Planification plan)
    {
        var showHoursIncidences = !string.IsNullOrEmpty(plan.hora) || plan.horas != null;
        HourTitleLabel.IsVisible = showHoursIncidences;
        HourStackLayout.IsVisible = showHoursIncidences;
        if (!showHoursIncidences)
            return;
        // An empty hora means horas drives the list. Since the section is shown, horas is non-null
        // in that branch.
        var plural = string.IsNullOrEmpty(plan.hora);
        HourTitleLabel.Text = plural ? RequestsText.Hours : RequestsText.Hour;
        // Clearing first keeps repeated Planification changes from stacking old hour descriptors.
        HourStackLayout.Children.Clear();
        if (plural)
        {
            foreach (ScheduleItem hour in plan.horas)
            {
                HourStackLayout.Children.Add(new HourDescriptor(hour));
            }
        }
        else
        {
            HourStackLayout.Children.Add(new HourDescriptor(plan));
        }
    }

    private void GoBackButton_Clicked(object sender, EventArgs e)
    {
        // The view stays in the tree. Showing it again means resetting all three of these
        // properties.
        IsVisible = false;
        Opacity = 0;
        IsEnabled = false;
    }
}
