/*
 * Builds an expandable panel for one day from a DayModel: a row per clocking, a warning row per
 * anomaly and a name/value row per entry in Values. Set clears and refills the three stacks,
 * awaiting ICalendarService to fill the model's values before drawing them, and swaps to the error
 * view if any step throws. The error button re-runs Set. ShowContent and HideContent only change
 * MainView's opacity.
 */
using ZalteDor.Helpers;
using ZalteDor.Models;
using ZalteDor.Models.Http.Response;
using ZalteDor.Models.TimeModels;
using ZalteDor.Pages.Descriptors;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Services.Interfaces;

namespace ZalteDor.Pages.ContentViews.Expanders
{
    public partial class DayBorderExpander : ContentView
    {
        /// <summary>
        /// Taken from ServicesHelpers.Current rather than the constructor, so the view can be built
        /// with just a DayModel.
        /// </summary>
        readonly ICalendarService calendarService;
        /// <summary>
        /// Set reads this model and also passes it to the calendar service, which fills its Values
        /// before they are drawn.
        /// </summary>
        DayModel dayModel;
        public DayBorderExpander(DayModel dayModel)
        {
            InitializeComponent();
            BindingContext = this;

            calendarService = ServicesHelpers.Current.GetService<ICalendarService>();

            this.dayModel = dayModel;

            // Set is async void, so the constructor returns before loading finishes, and the
            // caller cannot await it or see its exceptions.
            Set();
        }

        /// <summary>
        /// Retries the whole load. Set clears the stacks first, so rows are not added twice.
        /// </summary>
        void ErrorButton_Clicked(System.Object sender, EventArgs e)
        {
            Set();
        }

        public async void Set()
        {
            try
            {
                ErrorView.IsVisible = false;
                MainView.IsVisible = true;

                // These clears let Set run again, from the error button, without piling up
                // duplicate children.
                ClockStack.Children.Clear();
                AnomaliesList.Children.Clear();
                ValuesStack.Children.Clear();

                ValuesActivityIndicator.IsRunning = true;
                ValuesLoadingView.IsVisible = true;

                // This fade is not awaited, so it runs while the clockings and anomalies are
                // built.
                ValuesLoadingView.FadeTo(1, 2500);

                if (dayModel.HasClockings)
                {
                    foreach (var clocking in dayModel.Clockings)
                    {
                        ClockStack.Children.Add(new ClockDescriptor { Clock = clocking, Margin = new Thickness(15, 0), HorizontalOptions = LayoutOptions.Fill });
                    }
                }
                else
                {
                    // With no clockings, the section is hidden instead of shown empty.
                    ClocksView.IsVisible = false;
                }

                if (dayModel.HasAnomalies)
                {
                    foreach (var anomalie in dayModel.Anomalies)
                    {
                        // Each anomaly becomes a 40-high row: a warning icon in a fixed colour,
                        // then the anomaly text.
                        AnomaliesList.Children.Add(new HorizontalStackLayout
                        {
                            HeightRequest = 40,
                            Children =
                            {
                                new Label
                                {
                                    Text = "⚠",
                                    VerticalOptions = LayoutOptions.Center,
                                    HorizontalOptions = LayoutOptions.Start,
                                    TextColor = Color.FromRgba("#EC604A"),
                                    FontSize = 13,
                                    Style = (Style)App.Current.Resources["Label_Icon"]
                                },
                                new Label
                                {
                                    Text = anomalie,
                                    HorizontalOptions = LayoutOptions.Start,
                                    VerticalOptions = LayoutOptions.Center,
                                    Margin = new Thickness(10, 0),
                                    Style = (Style)App.Current.Resources["Label_VerySmall"]
                                }
                            }
                        });
                    }
                }
                else
                {
                    AnomaliesView.IsVisible = false;
                }

                // Managers pass Settings.CurrentUserId and everyone else passes 0. A failure here
                // is caught below and shows the error view.
                if (Settings.IsManager)
                {
                    await calendarService.SetDayModelValuesWhitCounters(dayModel, Settings.CurrentUserId);
                }
                else
                {
                    await calendarService.SetDayModelValuesWhitCounters(dayModel, 0);
                }

                // A null or empty Values list hides the section instead of failing.
                if (dayModel.Values != null && dayModel.Values.Count > 0)
                {
                    foreach (var value in dayModel.Values)
                    {
                        // In each row the name label sits at the start and the value label at the
                        // end of the same Grid cell, so they read left and right.
                        ValuesStack.Children.Add(new Grid
                        {
                            Margin = 8,
                            Children =
                            {
                                new Label
                                {
                                    Margin = new Thickness(10,0),
                                    Text = value.Name,
                                    HorizontalOptions = LayoutOptions.Start,
                                    Style = (Style)App.Current.Resources["Label_VerySmall"]
                                },
                                new Label
                                {
                                    Text = value.Value,
                                    HorizontalOptions = LayoutOptions.End,
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    Style = (Style)App.Current.Resources["Label_Small_Bold"]
                                }
                            }
                        });
                    }
                }
                else
                {
                    ValuesView.IsVisible = false;
                }

                ValuesActivityIndicator.IsRunning = false;
                ValuesLoadingView.IsVisible = false;

                // Fades in from MainView's current opacity, which is 0 after HideContent.
                await MainView.FadeTo(1, 350);
            }
            catch
            {
                MainView.IsVisible = false;

                ValuesActivityIndicator.IsRunning = false;
                ValuesLoadingView.IsVisible = false;

                ErrorView.IsVisible = true;
            }
        }

        public void ShowContent()
        {
            // Not awaited: the method returns right away while MainView fades in over 400 ms.
            MainView.FadeTo(1, 400);
        }

        public void HideContent()
        {
            // Hides MainView at once, with no animation, but keeps its layout, since IsVisible is
            // not changed.
            MainView.Opacity = 0;
        }
    }
}
