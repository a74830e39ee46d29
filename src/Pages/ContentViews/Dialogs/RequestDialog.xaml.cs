/*
 * Shows a read-only summary of a planification request inside a dialog view. The Title,
 * Description and ButtonText properties copy their values into their matching controls. Setting
 * PlanificationRequest fills in the day heading, the day list, and either the whole-day incidence
 * block or the hour block. Which block appears depends on whether the request has any hour data,
 * and exactly one of the two is visible. The button returns the navigation stack to its root.
 */
using System.Globalization;
using System.Text;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Helpers.Extensions.ClassExtensions;
using ZalteDor.Models.Http.Request;
using ZalteDor.Pages.Descriptors;
using ZalteDor.Resources.Texts.Pages;

namespace ZalteDor.Pages.ContentViews.Dialogs;

public partial class RequestDialog : ContentView
{

    #region Labels
    
    /// <summary>
    /// The changed callback writes the new value into TitleLabel. Description and ButtonText follow
    /// the same pattern with their own controls.
    /// </summary>
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(
        nameof(Title),
        typeof(string),
        typeof(RequestDialog),
        string.Empty,
        BindingMode.OneTime,
        null,
        OnTitleChanged
    );

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    private static void OnTitleChanged(BindableObject bindable, object oldValue, object newValue)
    {
        {
            if (bindable is RequestDialog control)
            {
                control.TitleLabel.Text = (string)newValue;
            }
        }
    }
    
    public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(
        nameof(Description),
        typeof(string),
        typeof(RequestDialog),
        string.Empty,
        BindingMode.OneTime,
        null,
        OnDescriptionChanged
    );

    public string Description
    {
        get => (string)GetValue(DescriptionProperty);
        set => SetValue(DescriptionProperty, value);
    }

    private static void OnDescriptionChanged(BindableObject bindable, object oldValue, object newValue)
    {
        {
            if (bindable is RequestDialog control)
            {
                control.DescriptionLabel.Text = (string)newValue;
            }
        }
    }
    
    public static readonly BindableProperty ButtonTextProperty = BindableProperty.Create(
        nameof(ButtonText),
        typeof(string),
        typeof(RequestDialog),
        string.Empty,
        BindingMode.OneTime,
        null,
        OnButtonTextChanged
    );

    public string ButtonText
    {
        get => (string)GetValue(ButtonTextProperty);
        set => SetValue(ButtonTextProperty, value);
    }

    private static void OnButtonTextChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is RequestDialog control)
        {
            control.GoBackButton.Text = (string)newValue;
        }
    }
    
    #endregion
    
    #region Planification

    public static readonly BindableProperty PlanificationRequestProperty = BindableProperty.Create(
        nameof(PlanificationRequest),
        typeof(AddPlanificationRequest),
        typeof(RequestDialog),
        null,
        BindingMode.OneTime,
        null,
        OnPlanificationRequestChanged
    );

    public AddPlanificationRequest PlanificationRequest
    {
        get => (AddPlanificationRequest)GetValue(PlanificationRequestProperty);
        set => SetValue(PlanificationRequestProperty, value);
    }

    private static void OnPlanificationRequestChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null or wrong-typed value returns early and leaves the previously filled controls as
        // they were.
        if (newValue is not AddPlanificationRequest plan)
            return;
        
        if (bindable is RequestDialog control)
        {
            // An empty single dia means the request covers a list of day entries in dias, so the
            // plural heading is shown.
            control.DayTitleLabel.Text = string.IsNullOrEmpty(plan.content.dia)
                ? RequestsText.Days
                : RequestsText.Day;
            control.DaysLabel.Text = SetDayString(plan.content);
            control.SetDayIncidence(plan.content);
            control.SetHoursIncidence(plan.content);
        }
    }

    private static string SetDayString(PlanificationContent plan)
    {
        // An empty dia selects list mode, which builds one line per entry in dias. Otherwise a
        // single weekday name and date are returned.
        if (string.IsNullOrEmpty(plan.dia))
        {
            var sb = new StringBuilder();
            foreach (var dayRequest in plan.dias)
            {
                // If inicio and fin differ, the entry becomes a from-to range line. If they are
                // equal, it becomes one title-cased line with the weekday and date, formatted with
                // the current culture.
                var item = !dayRequest.inicio.Equals(dayRequest.fin)
                    ? $"{RequestsText.From} {dayRequest.inicio.ToDate():dd/MM/yyyy} - {RequestsText.To} {dayRequest.fin.ToDate():dd/MM/yyyy}\n"
                    : $"{CultureInfo.CurrentCulture.TextInfo.ToTitleCase(dayRequest.inicio.ToDate().ToString("dddd, dd/MM/yyyy"))}\n";

                sb.Append(item);
            }
            // Trimming removes the newline after the last entry. An empty dias list yields an
            // empty string.
            return sb.ToString().TrimEnd('\n');
        }
        
        return $"{plan.dia.ToDate().Date.ToDayName()} {plan.dia.ToDate().Date:dd/MM/yyyy}";
    }

    private void SetDayIncidence(PlanificationContent plan)
    {
        // The whole-day block is shown only when there is no single hora and no horas list. This
        // is the exact complement of the condition in SetHoursIncidence, so one section always
        // shows and the other hides.
        var visibility = string.IsNullOrEmpty(plan.hora) && plan.horas == null;
        DayIncidenceLabel.IsVisible = visibility;
        DayIncidenceStack.IsVisible = visibility;
        
        if (visibility == false) return;
        
        // A tipo of "J" selects the shift name and colour. Any other value uses the input name and
        // colour.
        DayIncidenceLabel.Text = plan.tipo == "J" ? RequestsText.Expander_TypeOfDay : RequestsText.Incidence;
        DayIncidenceName.Text = plan.tipo == "J" ? plan.ToShiftName() : plan.ToInputName();
        DayIncidenceColor.TextColor = plan.tipo == "J" ? plan.ToShiftColor() : plan.ToInputColor();
    }

    private void SetHoursIncidence(PlanificationContent plan)
    {
        var visibility = !string.IsNullOrEmpty(plan.hora) || plan.horas != null;
        HourTitleLabel.IsVisible = visibility;
        HourStackLayout.IsVisible = visibility;
        
        if (visibility == false) return;

        // A non-empty hora wins over horas, so the plan itself is described even when a list is
        // also present.
        var isMultiple = string.IsNullOrEmpty(plan.hora);
        HourTitleLabel.Text = isMultiple ? RequestsText.Hours : RequestsText.Hour;

        if (isMultiple)
        {
            // Hora is empty at this point, so passing the visibility check means horas is not
            // null. Each hour gets its own descriptor.
            foreach (var hour in plan.horas)
            {
                HourStackLayout.Children.Add(new HourDescriptor(hour));
            }
        }
        else
        {
            HourStackLayout.Children.Add(new HourDescriptor(plan));
        }
    }
    
    #endregion
    
    public RequestDialog()
    {
        InitializeComponent();
    }

    private async void GoBackButton_Clicked(object? sender, EventArgs e)
    {
        // Passing false pops every page back to the root without animation, not just the dialog's
        // page.
        await Shell.Current.Navigation.PopToRootAsync(false);
    }
}
