/*
 * A slide-up panel that shows one calendar day. Assigning DayModel drives it: the panel first
 * closes, which also clears the rows left from the previous day. It then fills in the date, shift
 * dot, clockings and anomalies, slides back in, and finally asks the calendar service to fill the
 * day's counter values. Those values are drawn as rows once they arrive. Close and the close
 * button hide the panel by sliding it down and clearing its dynamic content.
 */
using CommunityToolkit.Maui.Extensions;
using Microsoft.Extensions.DependencyInjection;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Models.TimeModels;
using ZalteDor.Pages.Descriptors;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Services.Interfaces;
using Colors = Microsoft.Maui.Graphics.Colors;

namespace ZalteDor.Pages.ContentViews.Expanders;

public partial class CalendarExpander : ContentView
{
    /// <summary>
    /// Resolved from the service container in the constructor and used only to load counter values.
    /// </summary>
    readonly ICalendarService calendarService;

    //Data
    public bool isManager;
    public int employeeId;

    #region Bindable Logic
    public DayModel DayModel
    {
        get => (DayModel)GetValue(DayModelProperty);
        set => SetValue(DayModelProperty, value);
    }
    public static readonly BindableProperty DayModelProperty =
        BindableProperty.Create(nameof(DayModel), typeof(DayModel), typeof(CalendarExpander), propertyChanged: OnDayModelChanged);
    /// <summary>
    /// The steps run in a fixed order. Closing first matters because Close runs ResetExpander, and
    /// without it the new anomaly and value rows would be appended after the previous day's.
    /// </summary>
    static async void OnDayModelChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (newValue is DayModel model && bindable is CalendarExpander content)
        {
            await content.Close();

            content.DateLabel.Text = model.Date;
            // Shift.color is a packed integer that ToIntColor turns into the dot's colour; a day
            // with no shift shows no dot and no day type.
            content.DayColorLabel.TextColor = model.Shift is null ? Colors.Transparent : NumberExtensions.ToIntColor(model.Shift.color);
            content.DayTypeLabel.Text = model.Shift?.texto;

            // Clockings are shown through the bindable layout's item source, so no rows are built
            // here, unlike anomalies and values.
            if (model.HasClockings)
            {
                BindableLayout.SetItemsSource(content.ClocksList, model.Clockings);
                content.ClocksStack.IsVisible = true;
            }
            else
            {
                content.ClocksStack.IsVisible = false;
            }

            if (model.HasAnomalies)
            {
                // Each anomaly text becomes one row holding a warning icon and the text. These
                // rows are removed only by ResetExpander.
                foreach (var anomalieText in model.Anomalies)
                {
                    var anomalieStack = new HorizontalStackLayout() { Spacing = 10 };

                    var anomalieWarning = new Label()
                    {
                        Text = "⚠",
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Start,
                        TextColor = Color.FromRgba("#EC604A"),
                        FontSize = 13,
                        Style = (Microsoft.Maui.Controls.Style)Application.Current.Resources["Label_Icon"]
                    };
                    var anomalieLabel = new Label()
                    {
                        Text = anomalieText,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                        Margin = new Thickness(10, 0),
                        Style = (Microsoft.Maui.Controls.Style)Application.Current.Resources["Label_VerySmall"]
                    };

                    anomalieStack.Children.Add(anomalieWarning);
                    anomalieStack.Children.Add(anomalieLabel);

                    content.AnomaliesList.Children.Add(anomalieStack);

                    content.AnomaliesStack.IsVisible = true;
                }
            }
            else
            {
                content.AnomaliesStack.IsVisible = false;
            }

            // Open is not awaited, so its slide-in animation runs while the counter values are
            // being loaded.
            content.Open();

            await content.SetDayModelValues(model);
        }
    }

    #endregion

    #region Methods
    public CalendarExpander()
	{
        InitializeComponent();

        calendarService = ServicesHelpers.Current.GetService<ICalendarService>();
    }

    /// <summary>
    /// Sets the panel visible, slides it to its resting position, then fades the background to a
    /// translucent black overlay.
    /// </summary>
    public async void Open()
    {
        IsVisible = true;

        await this.TranslateTo(0, 0, 400);
        await Task.Delay(25);
        await this.BackgroundColorTo(Color.FromArgb("#70000000"), 16, 200);
    }
    /// <summary>
    /// A vertical offset of 1200 is treated as already closed, so a second call does nothing and
    /// skips the reset. Otherwise the background clears, the panel slides down to that offset, and
    /// it is hidden and reset.
    /// </summary>
    public async Task Close()
    {
        if (TranslationY == 1200)
        {
            return;
        }

        await this.BackgroundColorTo(Colors.Transparent, 16, 100);
        await Task.Delay(25);
        await this.TranslateTo(0, 1200, 200, Easing.SinInOut);

        IsVisible = false;

        ResetExpander();
    }
    /// <summary>
    /// The service fills dayModel.Values in place. It is passed the current user id when Settings
    /// marks a manager, and 0 otherwise.
    /// </summary>
    public async Task SetDayModelValues(DayModel dayModel)
    {
        if (dayModel == null)
        {
            return;
        }

        try
        {
            ValuesActivityIndicator.IsRunning = true;
            ValuesLoadingView.IsVisible = true;

            // Not awaited, so the loading view fades in slowly while the service call runs.
            ValuesLoadingView.FadeTo(1, 2500);

            await calendarService.SetDayModelValuesWhitCounters(dayModel, Settings.IsManager ? Settings.CurrentUserId : 0);

            // A null or empty Values list falls through to the else branch, which shows an icon
            // and an error text in place of rows.
            if (dayModel.Values != null && dayModel.Values?.Count != 0)
            {
                for (int i = 0; i < dayModel.Values?.Count; i++)
                {
                    var row = dayModel.Values[i];

                    // Each row is a two-label Grid, with the name aligned to the start and the
                    // value to the end.
                    ValuesList.Children.Add(new Grid()
                    {
                        Margin = 8,
                        Children =
                        {
                            new Label()
                            {
                                Text = row.Name,
                                Margin = new Thickness(10, 0),
                                Style = (Style)Application.Current.Resources["Label_VerySmall"],
                                HorizontalOptions = LayoutOptions.Start
                            },

                            new Label()
                            {
                                Text = row.Value,
                                Style = (Style)Application.Current.Resources["Label_Small_Bold"],
                                HorizontalOptions = LayoutOptions.End,
                                HorizontalTextAlignment = TextAlignment.Center
                            }
                        }
                    });
                }
            }
            else
            {
                ValuesList.Children.Add(new VerticalStackLayout()
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 40),
                    Spacing = 20,

                    Children =
                    {
                        new Label()
                        {
                             Style = (Microsoft.Maui.Controls.Style)Application.Current.Resources["Label_Icon"],
                            Text = "\uF06A"
                        },
                        new Label()
                        {
                            Style = (Microsoft.Maui.Controls.Style)Application.Current.Resources["Label_VerySmall"],
                            Text = ZalteDor.Resources.Texts.Errors.ErrorText.CalendarExpander_ValuesError
                        }
                    }
                });
            }

            // Resetting opacity to 0 makes the next load fade in from transparent.
            ValuesActivityIndicator.IsRunning = false;
            ValuesLoadingView.IsVisible = false;
            ValuesLoadingView.Opacity = 0;

            await Task.Delay(10);

            // ValuesList was left at opacity 0 by ResetExpander, so this fade is what makes the
            // rows visible.
            await ValuesList.FadeTo(1, 550);
        }
        catch (Exception ex)
        {
            // A failed counter load stops the spinner and says why.
            ValuesActivityIndicator.IsRunning = false;
            ValuesLoadingView.IsVisible = false;
            BaseContentPage.ShowMessage(ex.Message);
        }
    }

    /// <summary>
    /// Only the date, day type and the dynamically added rows are cleared. The dot colour and
    /// clockings are overwritten when the next DayModel arrives.
    /// </summary>
    void ResetExpander()
    {
        DateLabel.Text = string.Empty;
        DayTypeLabel.Text = string.Empty;

        AnomaliesList.Children.Clear();

        ValuesList.Children.Clear();
        // Hides the values list until the next load fades it back in.
        ValuesList.Opacity = 0;
    }

    #endregion

    #region Actions
    /// <summary>
    /// Uses the same close path as a DayModel change, so the content is reset as well.
    /// </summary>
    async void CloseButton_Tapped(object sender, EventArgs e)
    {
        await Close();
    }

    #endregion
}
