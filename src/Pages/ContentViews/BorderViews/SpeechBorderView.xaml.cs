/*
 * Builds, entirely in code, a bottom sheet that lists the voice actions open to the user and hosts
 * several result panels (anomalies, clock marks, a calendar day, a clock-in confirmation, workers
 * and a typed command), all stacked in one grid so that other code can show one at a time. The
 * sheet starts hidden and pushed 1200 units down; OpenView slides it up and CloseSpeechView slides
 * it back and hides it. The action list is filtered once, at construction, by network access and
 * app architecture. Button handlers load the local employee, work out a date range from the
 * converted current time, query the clock API and pass the results to ServicesUtils pages; the
 * clock button sends a fast clock-in and refreshes the home page.
 */
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Extensions;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Networking;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.Maui.Graphics;
using ZalteDor.Helpers;
using ZalteDor.Models;
using ZalteDor.Models.Http.Response;
using ZalteDor.Models.UIModels;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Resources.Texts.Services;
using ZalteDor.Services.Api.Http;
using ZalteDor.Services.Download;
using ZalteDor.Services.Speech;
using ZalteDor.Services.Speech.Extensions;
using ZalteDor.Services.Speech.Models;
using ZalteDor.Services.Statics;

namespace ZalteDor.Pages.ContentViews.BorderViews;

public partial class SpeechBorderView : ContentView
{
    /// <summary>
    /// Vertical offset that CloseSpeechView animates the sheet back to before hiding it.
    /// </summary>
    private double _originalY;

    private TaskCompletionSource<bool> _taskCompletionSource;

    // Named layout elements
    private Grid BodyGrid;
    private Label TitleLabel;
    private Grid SpeechGrid;
    private CollectionView ActionsCollectionView;
    private Grid AnomaliesGrid;
    private Label AnomaliesCoutLabel;
    private Label AnomaliesCount;
    private CollectionView AnomaliesCollection;
    private Grid ClockInGrid;
    private Label DescriptionLabelClocks;
    private Label EmptyLabelClocks;
    private Label ClockInCount;
    /// <summary>
    /// Scroll container for ClocksStackLast7Days, so entries added to that stack scroll inside the
    /// clock-marks panel.
    /// </summary>
    private ScrollView CLockInCollection;
    private VerticalStackLayout ClocksStackLast7Days;
    /// <summary>
    /// A ScrollView despite the Grid in its name; it wraps the calendar day details stack and is
    /// toggled like the other panels.
    /// </summary>
    private ScrollView CalendarGrid;
    private Label DateLabel;
    private Label DayColorLabel;
    private Label DayTypeLabel;
    private VerticalStackLayout ClocksStack;
    private VerticalStackLayout ClocksList;
    private VerticalStackLayout AnomaliesStack;
    private StackLayout AnomaliesList;
    private VerticalStackLayout ValuesList;
    private VerticalStackLayout ValuesLoadingView;
    private ActivityIndicator ValuesActivityIndicator;
    private Grid ClockInRequestGrid;
    private HorizontalStackLayout CurrentIncidenceStack;
    private Label CLockIncidenceColor;
    private Label ClockIncidenceLabel;
    private Picker IncidencesPicker;
    private Button EditButton;
    private Button ClockButton;
    private Grid WorkersGrid;
    private CollectionView WorkersCollection;
    private Grid RequestGridUser;
    private Editor EditorCommand;

    /// <summary>
    /// Holds a deferred Where query rather than a materialized list, so it is re-evaluated against
    /// SpeechUtils.SpeechActions each time the collection view enumerates it.
    /// </summary>
    public IEnumerable<SpeechAction> ActionsList { get; set; }

    private ObservableCollection<IncidenceOption> _incidencesCollection;

    // bindable ObservableCollection
    public ObservableCollection<IncidenceOption> IncidencesCollection
    {
        get => _incidencesCollection;
        // Raising PropertyChanged with the caller's name lets bindings pick up a replaced
        // collection; adds and removes inside it are reported by the ObservableCollection itself.
        set
        {
            _incidencesCollection = value;
            OnPropertyChanged();
        }
    }

    public SpeechBorderView()
    {
        // Must run first: SetAvailableSpeechActions writes to ActionsCollectionView and the panel
        // fields, which are null until the tree is built.
        InitializeComponent();
        BindingContext = new ViewModels.ContentViews.BorderViews.SpeechBorderViewModel();
        // The task is discarded, but the method has no await inside, so it runs to completion
        // before the constructor returns; any exception it throws is stored in that discarded task
        // instead of surfacing here.
        _ = SetAvailableSpeechActions();
    }

    /// <summary>
    /// Creates the whole visual tree and wires its handlers. The sheet starts invisible at
    /// TranslationY 1200 so OpenView can slide it in from below. The tap recognizer is on BodyGrid;
    /// the × label has no handler of its own. Every panel shares SpeechGrid's single cell; except
    /// the action list they all start hidden, so other code shows one by setting IsVisible. In the
    /// day details, ValuesList and ValuesLoadingView overlap at opacity 0, so whichever gets its
    /// opacity raised is the one seen. ClocksList draws its rows through BindableLayout, so it
    /// fills once an ItemsSource is set.
    /// </summary>
    private void InitializeComponent()
    {
        IsVisible = false;
        TranslationY = 1200;

        // Body
        BodyGrid = new Grid
        {
            Margin = new Thickness(20, 15),
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            }
        };

        TapGestureRecognizer closeTapGesture = new TapGestureRecognizer();
        closeTapGesture.Tapped += CloseButton_Tapped;
        BodyGrid.GestureRecognizers.Add(closeTapGesture);

        TitleLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Start,
            FontSize = 18,
            Style = GetStaticResource<Style>("Label_VerySmall")
        };
        Grid.SetColumnSpan(TitleLabel, 2);
        BodyGrid.Children.Add(TitleLabel);

        Label closeLabel = new Label
        {
            Text = "×",
            Style = GetStaticResource<Style>("Label_Icon"),
            HorizontalOptions = LayoutOptions.End,
            FontSize = 23,
            Margin = new Thickness(0, 0, 0, 10)
        };
        Grid.SetColumn(closeLabel, 2);
        BodyGrid.Children.Add(closeLabel);

        SpeechGrid = new Grid();
        Grid.SetRow(SpeechGrid, 1);

        // Available speech actions
        ActionsCollectionView = new CollectionView
        {
            ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical) { Span = 2 },
            ItemTemplate = new DataTemplate(LoadActionTemplate)
        };
        SpeechGrid.Children.Add(ActionsCollectionView);

        // Anomalies
        AnomaliesGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            },
            IsVisible = false,
            Margin = new Thickness(10, 15)
        };
        Grid.SetRow(AnomaliesGrid, 1);

        Grid anomaliesHeaderGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };

        AnomaliesCoutLabel = new Label
        {
            Text = ServicesText.NumberOfAnomaliesDetected,
            FontSize = 16,
            VerticalOptions = LayoutOptions.Center,
            Style = GetStaticResource<Style>("Label_Small_Bold")
        };
        anomaliesHeaderGrid.Children.Add(AnomaliesCoutLabel);

        AnomaliesCount = new Label
        {
            FontSize = 26,
            Text = "4",
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End,
            Style = GetStaticResource<Style>("Label_Small_Bold"),
            TextColor = Colors.Red
        };
        Grid.SetColumn(AnomaliesCount, 1);
        anomaliesHeaderGrid.Children.Add(AnomaliesCount);
        AnomaliesGrid.Children.Add(anomaliesHeaderGrid);

        AnomaliesCollection = new CollectionView
        {
            Margin = new Thickness(5, 10),
            ItemTemplate = new DataTemplate(LoadAnomalyTemplate)
        };
        Grid.SetRow(AnomaliesCollection, 1);
        AnomaliesGrid.Children.Add(AnomaliesCollection);

        VerticalStackLayout anomaliesOptionsStack = new VerticalStackLayout
        {
            Margin = new Thickness(0, 10),
            Spacing = 4
        };
        Grid.SetRow(anomaliesOptionsStack, 2);
        anomaliesOptionsStack.Children.Add(new Label
        {
            Text = ServicesText.YouCanAlso,
            Style = GetStaticResource<Style>("Label_Small_Bold"),
            Margin = new Thickness(0, 10)
        });
        anomaliesOptionsStack.Children.Add(CreatePrimaryButton(ServicesText.ViewAnomaliesLast2Weeks, SeeTwoWeeksAnomalies));
        anomaliesOptionsStack.Children.Add(CreatePrimaryButton(ServicesText.ViewAnomaliesLastMonth, SeeOneMonthAnomalies));
        AnomaliesGrid.Children.Add(anomaliesOptionsStack);
        SpeechGrid.Children.Add(AnomaliesGrid);

        // Clock marks
        ClockInGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            },
            Margin = new Thickness(10, 15),
            IsVisible = false
        };

        Grid clocksHeaderGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };

        DescriptionLabelClocks = new Label
        {
            Text = ServicesText.NumberOfMarksDetected,
            FontSize = 16,
            VerticalOptions = LayoutOptions.Center,
            Style = GetStaticResource<Style>("Label_Small_Bold")
        };
        clocksHeaderGrid.Children.Add(DescriptionLabelClocks);

        EmptyLabelClocks = new Label
        {
            Text = ServicesText.NoMarksDetected,
            FontSize = 16,
            VerticalOptions = LayoutOptions.Center,
            Style = GetStaticResource<Style>("Label_Small_Bold")
        };
        clocksHeaderGrid.Children.Add(EmptyLabelClocks);

        ClockInCount = new Label
        {
            FontSize = 26,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End,
            Style = GetStaticResource<Style>("Label_Small_Bold"),
            TextColor = Colors.Green
        };
        Grid.SetColumn(ClockInCount, 1);
        clocksHeaderGrid.Children.Add(ClockInCount);
        ClockInGrid.Children.Add(clocksHeaderGrid);

        ClocksStackLast7Days = new VerticalStackLayout();
        CLockInCollection = new ScrollView
        {
            Margin = new Thickness(5, 10),
            Content = ClocksStackLast7Days
        };
        Grid.SetRow(CLockInCollection, 1);
        ClockInGrid.Children.Add(CLockInCollection);

        VerticalStackLayout clocksOptionsStack = new VerticalStackLayout
        {
            Margin = new Thickness(0, 10),
            Spacing = 4
        };
        Grid.SetRow(clocksOptionsStack, 2);
        clocksOptionsStack.Children.Add(new Label
        {
            Text = ServicesText.YouCanAlso,
            Style = GetStaticResource<Style>("Label_Small_Bold"),
            Margin = new Thickness(0, 10)
        });
        clocksOptionsStack.Children.Add(CreatePrimaryButton(ServicesText.ViewMarksLast2Weeks, SeeTwoWeeks_Clocks));
        clocksOptionsStack.Children.Add(CreatePrimaryButton(ServicesText.ViewMarksLastMonth, SeeOneMonth_Clocks));
        ClockInGrid.Children.Add(clocksOptionsStack);
        SpeechGrid.Children.Add(ClockInGrid);

        // Calendar day details
        VerticalStackLayout calendarStack = new VerticalStackLayout();
        CalendarGrid = new ScrollView
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Never,
            IsVisible = false,
            TranslationY = -20,
            Content = calendarStack
        };

        DateLabel = new Label
        {
            Style = GetStaticResource<Style>("Label_Small_Bold"),
            TextColor = GetStaticResource<Color>("Color_Dark"),
            FontSize = 20,
            Margin = new Thickness(0, 0, 0, 15),
            HorizontalOptions = LayoutOptions.Start
        };
        calendarStack.Children.Add(DateLabel);

        calendarStack.Children.Add(new Label
        {
            Text = ClocksCalendarText.Expander_TypeOfDay,
            Margin = new Thickness(10, 0),
            Style = GetStaticResource<Style>("Label_Small_Bold"),
            TextColor = GetStaticResource<Color>("Color_Dark"),
            FontSize = 15
        });
        calendarStack.Children.Add(CreateSeparator());

        HorizontalStackLayout dayTypeStack = new HorizontalStackLayout
        {
            Margin = new Thickness(15, 5),
            Spacing = 15
        };
        DayColorLabel = new Label
        {
            Text = "●",
            FontSize = 11,
            Style = GetStaticResource<Style>("Label_Icon")
        };
        dayTypeStack.Children.Add(DayColorLabel);
        DayTypeLabel = new Label
        {
            Style = GetStaticResource<Style>("Label_VerySmall")
        };
        dayTypeStack.Children.Add(DayTypeLabel);
        calendarStack.Children.Add(dayTypeStack);

        ClocksStack = new VerticalStackLayout();
        ClocksStack.Children.Add(CreateSectionTitle(ClocksCalendarText.Expander_ClockTitle));
        ClocksStack.Children.Add(CreateSeparator());
        ClocksList = new VerticalStackLayout
        {
            Margin = new Thickness(10, 0)
        };
        BindableLayout.SetItemTemplate(ClocksList, new DataTemplate(LoadClockTemplate));
        ClocksStack.Children.Add(ClocksList);
        calendarStack.Children.Add(ClocksStack);

        AnomaliesStack = new VerticalStackLayout();
        AnomaliesStack.Children.Add(CreateSectionTitle(ClocksCalendarText.Expander_AnomaliesTitle));
        AnomaliesStack.Children.Add(CreateSeparator());
        AnomaliesList = new StackLayout
        {
            Margin = new Thickness(15, 5)
        };
        AnomaliesStack.Children.Add(AnomaliesList);
        calendarStack.Children.Add(AnomaliesStack);

        VerticalStackLayout detailsStack = new VerticalStackLayout();
        detailsStack.Children.Add(CreateSectionTitle(ClocksCalendarText.Expander_DetailsTitle));
        detailsStack.Children.Add(CreateSeparator());

        Grid valuesGrid = new Grid();
        ValuesList = new VerticalStackLayout
        {
            Spacing = 1,
            Opacity = 0
        };
        valuesGrid.Children.Add(ValuesList);

        ValuesLoadingView = new VerticalStackLayout
        {
            VerticalOptions = LayoutOptions.CenterAndExpand,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            Spacing = 20,
            Opacity = 0,
            Margin = new Thickness(0, 40)
        };
        ValuesActivityIndicator = new ActivityIndicator
        {
            Color = Colors.DimGray,
            IsRunning = true,
            HeightRequest = 25
        };
        ValuesLoadingView.Children.Add(ValuesActivityIndicator);
        ValuesLoadingView.Children.Add(new Label
        {
            Text = ServicesText.LoadingInformation,
            Style = GetStaticResource<Style>("Label_VerySmall")
        });
        valuesGrid.Children.Add(ValuesLoadingView);
        detailsStack.Children.Add(valuesGrid);
        calendarStack.Children.Add(detailsStack);
        SpeechGrid.Children.Add(CalendarGrid);

        // Clock in request
        ClockInRequestGrid = new Grid
        {
            Margin = new Thickness(10, 15),
            IsVisible = false
        };

        VerticalStackLayout clockInRequestStack = new VerticalStackLayout
        {
            Spacing = 10
        };
        clockInRequestStack.Children.Add(new Label
        {
            Text = ServicesText.DoYouWantToMakeThisMark,
            Style = GetStaticResource<Style>("Label_Small_Bold")
        });

        CurrentIncidenceStack = new HorizontalStackLayout
        {
            Margin = new Thickness(5),
            Spacing = 10
        };
        CLockIncidenceColor = new Label
        {
            Text = "●",
            Style = GetStaticResource<Style>("Label_Icon")
        };
        CurrentIncidenceStack.Children.Add(CLockIncidenceColor);
        ClockIncidenceLabel = new Label
        {
            Style = GetStaticResource<Style>("Label_Small_Bold")
        };
        CurrentIncidenceStack.Children.Add(ClockIncidenceLabel);
        clockInRequestStack.Children.Add(CurrentIncidenceStack);

        IncidencesPicker = new Picker
        {
            Title = ServicesText.SelectIncident,
            ItemDisplayBinding = new Binding("texto"),
            Margin = new Thickness(5, 0),
            IsVisible = false
        };
        IncidencesPicker.SelectedIndexChanged += IncidencesPicker_SelectedIndexChanged;
        clockInRequestStack.Children.Add(IncidencesPicker);

        EditButton = new Button
        {
            Margin = new Thickness(20, 10, 20, 0),
            Text = ServicesText.Edit,
            BackgroundColor = Colors.Orange
        };
        EditButton.Clicked += ClockSpecific_EditButton_Clicked;
        clockInRequestStack.Children.Add(EditButton);

        ClockButton = new Button
        {
            Text = ServicesText.MakeMark,
            Margin = new Thickness(20, 10, 20, 0),
            BackgroundColor = GetStaticResource<Color>("PrimaryColor")
        };
        ClockButton.Clicked += ClockSpecific_ClockButton_Clicked;
        clockInRequestStack.Children.Add(ClockButton);
        ClockInRequestGrid.Children.Add(clockInRequestStack);
        SpeechGrid.Children.Add(ClockInRequestGrid);

        // Workers
        WorkersGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            },
            IsVisible = false,
            Margin = new Thickness(0, 15)
        };
        Grid.SetRow(WorkersGrid, 1);
        WorkersGrid.Children.Add(new Label
        {
            Text = ServicesText.WorkersFound,
            FontSize = 16,
            VerticalOptions = LayoutOptions.Center,
            Style = GetStaticResource<Style>("Label_Small_Bold")
        });
        WorkersCollection = new CollectionView
        {
            Margin = new Thickness(5, 10),
            ItemTemplate = new DataTemplate(LoadWorkerTemplate)
        };
        Grid.SetRow(WorkersCollection, 1);
        WorkersGrid.Children.Add(WorkersCollection);
        SpeechGrid.Children.Add(WorkersGrid);

        // User command request
        RequestGridUser = new Grid
        {
            Margin = new Thickness(10, 15),
            IsVisible = false
        };

        VerticalStackLayout commandStack = new VerticalStackLayout
        {
            Spacing = 10
        };
        commandStack.Children.Add(new Label
        {
            Text = ServicesText.EnterCommand,
            Style = GetStaticResource<Style>("Label_Small_Bold"),
            TextColor = Colors.DimGray
        });

        EditorCommand = new Editor
        {
            Margin = new Thickness(8, 0),
            HeightRequest = 150,
            BackgroundColor = Colors.AliceBlue
        };
        commandStack.Children.Add(EditorCommand);

        Button commandButton = new Button
        {
            Text = ServicesText.Proceed,
            BackgroundColor = GetStaticResource<Color>("PrimaryColor"),
            FontAttributes = FontAttributes.Bold,
            Margin = new Thickness(25, 10)
        };
        commandButton.Clicked += CommandButton_Clicked;
        commandStack.Children.Add(commandButton);
        RequestGridUser.Children.Add(commandStack);
        SpeechGrid.Children.Add(RequestGridUser);

        BodyGrid.Children.Add(SpeechGrid);

        Content = new Border
        {
            BackgroundColor = Colors.White,
            StrokeThickness = 0,
            VerticalOptions = LayoutOptions.End,
            Margin = new Thickness(10, 10, 10, 95),
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(15) },
            MaximumHeightRequest = 500,
            Content = BodyGrid
        };
    }

    /// <summary>
    /// Reads an application-level resource by key and casts it to T; a stored value of another type
    /// makes the cast throw, and Application.Current must already exist.
    /// </summary>
    private static T GetStaticResource<T>(string key)
    {
        return (T)Application.Current.Resources[key];
    }

    /// <summary>
    /// Shared builder for the primary-colored option buttons under the anomalies and clock panels;
    /// the handler is subscribed before the button is returned.
    /// </summary>
    private Button CreatePrimaryButton(string text, EventHandler clicked)
    {
        Button button = new Button
        {
            Text = text,
            BackgroundColor = GetStaticResource<Color>("PrimaryColor"),
            Margin = new Thickness(5)
        };
        button.Clicked += clicked;
        return button;
    }

    /// <summary>
    /// Heading label used above each block of the calendar day details.
    /// </summary>
    private static Label CreateSectionTitle(string text)
    {
        return new Label
        {
            Text = text,
            Margin = new Thickness(10, 10, 10, 0),
            Style = GetStaticResource<Style>("Label_Small_Bold"),
            TextColor = GetStaticResource<Color>("Color_Dark"),
            FontSize = 15
        };
    }

    /// <summary>
    /// One-unit-high light gray line used between a section title and its content.
    /// </summary>
    private static BoxView CreateSeparator()
    {
        return new BoxView
        {
            BackgroundColor = Colors.LightGray,
            Margin = new Thickness(10, 8),
            HeightRequest = 1
        };
    }

    /// <summary>
    /// Chooses the subset of SpeechUtils.SpeechActions to offer and binds it. Offline only two
    /// actions remain. Online, the creator architecture gets twenty-eight action types and any
    /// other architecture the same set minus CaptureScreen and Restart. In every branch the
    /// anomalies panel ends up hidden.
    /// </summary>
    public async Task SetAvailableSpeechActions()
    {
        // IMPORTANT: for now, the available actions in this view, doesnt change when page changes.
        // So only setting the list at start would work.

        // Get current architeture
        string currentArch = PlatformUtils.GetCurrentArchitecture();

        // Check for internet connection
        bool hasInternetConnection = Connectivity.Current.NetworkAccess == NetworkAccess.Internet;

        // If no internet, then hide all necessary options
        if (!hasInternetConnection)
        {
            // Offline, only closing the app and cancelling the current speech action stay, and the
            // anomalies, clocks, calendar and clock-in panels are hidden.
            ActionsList = SpeechUtils.SpeechActions.Where(action =>
                action.Type == SpeechActionsEnum.CloseApp || // Close the app
                action.Type == SpeechActionsEnum.CancelAction // Cancel the actual speech action
            );
            AnomaliesGrid.IsVisible = false;
            ClockInGrid.IsVisible = false;
            CalendarGrid.IsVisible = false;
            ClockInRequestGrid.IsVisible = false;
        }
        else
        {
            // If the current arch is the Creator Client, show all the actions available
            if (currentArch == PlatformUtils.ProjectCreatorArchitecture)
            {
                // Where only filters, so the shown order follows SpeechUtils.SpeechActions, not
                // the order of these comparisons.
                ActionsList = SpeechUtils.SpeechActions.Where(action =>
                    action.Type == SpeechActionsEnum.OpenPrevHomePage || // Navigates to the previous homepage
                    action.Type == SpeechActionsEnum.OpenNextHomePage || // Navigates to the next homepage
                    action.Type == SpeechActionsEnum.OpenCalendar || // Open the clocks next page of calendar
                    action.Type == SpeechActionsEnum.OpenClocks || // Open pages of clocks of the day
                    action.Type == SpeechActionsEnum.ScrollDown || // Scroll down the clocks list
                    action.Type == SpeechActionsEnum.ScrollUp || // Scroll up the clocks list
                    action.Type == SpeechActionsEnum.SelectOption || // Selects a section in a list
                    action.Type == SpeechActionsEnum.ReadTable || // Reads the actual page header table.
                    action.Type == SpeechActionsEnum.ScrollDownText || // Scroll down one document text
                    action.Type == SpeechActionsEnum.ScrollUpText || // Scroll up one document text
                    action.Type == SpeechActionsEnum.OpenInformativeSection || // Open the informative section in the text modal (ReadFileModalPage)
                    action.Type == SpeechActionsEnum.OpenAgreementSection || // Open the agreement section in the text modal (ReadFileModalPage)
                    action.Type == SpeechActionsEnum.CaptureScreen || // Echo the app screen
                    action.Type == SpeechActionsEnum.RestartPage || // Resetars page
                    action.Type == SpeechActionsEnum.CloseApp || // Close the app
                    action.Type == SpeechActionsEnum.CancelAction || // Cancel the actual speech action
                    action.Type == SpeechActionsEnum.Restart || // Restart the app
                    action.Type == SpeechActionsEnum.RecordClock || // Record a choosed clock
                    action.Type == SpeechActionsEnum.RecordNewAbsenceClock || // New absence clock
                    action.Type == SpeechActionsEnum.DeleteRecord || // Deletes any clock record made
                    action.Type == SpeechActionsEnum.ViewDaysRecords || // Gets any clock record made before
                    action.Type == SpeechActionsEnum.ViewThePastWeek || // View the past clocks of week
                    action.Type == SpeechActionsEnum.ViewTwoWeeksAnomalies || // View the past two week anomalies
                    action.Type == SpeechActionsEnum.ViewLastMonthAnomalies || // View the past month anomalies
                    action.Type == SpeechActionsEnum.ViewTwoWeeksMarks || // View the past two week marks
                    action.Type == SpeechActionsEnum.ViewLastMonthMarks || // View the past month marks
                    action.Type == SpeechActionsEnum.GoToSettings || // Open the settings
                    action.Type == SpeechActionsEnum.Logout // Logout from the app
                );
                // Hide anomalies grid
                AnomaliesGrid.IsVisible = hasInternetConnection && false;
            }
            else // Other architecture (Mobile client)
            {
                // As we cant add new devices, we cannot restart the app, as change pages count. For now that option was removed from this architecture.
                ActionsList = SpeechUtils.SpeechActions.Where(action =>
                    action.Type == SpeechActionsEnum.OpenPrevHomePage || // Navigates to the previous homepage
                    action.Type == SpeechActionsEnum.OpenNextHomePage || // Navigates to the next homepage
                    action.Type == SpeechActionsEnum.OpenCalendar || // Open the clocks next page of calendar
                    action.Type == SpeechActionsEnum.OpenClocks || // Open pages of clocks of the day
                    action.Type == SpeechActionsEnum.ScrollDown || // Scroll down the clocks list
                    action.Type == SpeechActionsEnum.ScrollUp || // Scroll up the clocks list
                    action.Type == SpeechActionsEnum.SelectOption || // Selects a section in a list
                    action.Type == SpeechActionsEnum.ReadTable || // Reads the actual page header table.
                    action.Type == SpeechActionsEnum.ScrollDownText || // Scroll down one document text
                    action.Type == SpeechActionsEnum.ScrollUpText || // Scroll up one document text
                    action.Type == SpeechActionsEnum.OpenInformativeSection || // Open the informative section in the text modal (ReadFileModalPage)
                    action.Type == SpeechActionsEnum.OpenAgreementSection || // Open the agreement section in the text modal (ReadFileModalPage)
                    action.Type == SpeechActionsEnum.RestartPage || // Resetars page
                    action.Type == SpeechActionsEnum.CloseApp || // Close the app
                    action.Type == SpeechActionsEnum.CancelAction || // Cancel the actual speech action
                    action.Type == SpeechActionsEnum.RecordClock || // Record a choosed clock
                    action.Type == SpeechActionsEnum.RecordNewAbsenceClock || // New absence clock
                    action.Type == SpeechActionsEnum.DeleteRecord || // Deletes any clock record made
                    action.Type == SpeechActionsEnum.ViewDaysRecords || // Gets any clock record made before
                    action.Type == SpeechActionsEnum.ViewThePastWeek || // View the past clocks of week
                    action.Type == SpeechActionsEnum.ViewTwoWeeksAnomalies || // View the past two week anomalies
                    action.Type == SpeechActionsEnum.ViewLastMonthAnomalies || // View the past month anomalies
                    action.Type == SpeechActionsEnum.ViewTwoWeeksMarks || // View the past two week marks
                    action.Type == SpeechActionsEnum.ViewLastMonthMarks || // View the past month marks
                    action.Type == SpeechActionsEnum.GoToSettings || // Open the settings
                    action.Type == SpeechActionsEnum.Logout // Logout from the app
                );
                // Remove anomalies grid
                AnomaliesGrid.IsVisible = false;
            }
        }

        // Runs after every branch, so the collection view always receives whichever query was
        // chosen.
        SetupList();
    }

    // Set Collection list
    private void SetupList()
    {
        // Assigns the deferred query itself; the CollectionView enumerates it when it renders.
        ActionsCollectionView.ItemsSource = ActionsList;
    }

    /// <summary>
    /// async void is required by the event signature; it only awaits the slide-out.
    /// </summary>
    private async void CloseButton_Tapped(object sender, TappedEventArgs e)
    {
        await CloseSpeechView();
    }

    /// <summary>
    /// Visibility is set before animating so the 700 ms SinInOut slide from the current offset to 0
    /// can be seen; being async void, callers cannot wait for the animation to end.
    /// </summary>
    public async void OpenView()
    {
        IsVisible = true;
        await this.TranslateTo(0, 0, 700, Easing.SinInOut);
    }

    /// <summary>
    /// Hides only after the slide finishes so the exit animation stays visible; callers that await
    /// this, like the clock button, continue once the sheet is gone.
    /// </summary>
    public async Task CloseSpeechView()
    {
        await this.TranslateTo(0, _originalY, 700, Easing.SinInOut);
        IsVisible = false;
    }

    // Get 2 week anomalies
    private async void SeeTwoWeeksAnomalies(object sender, EventArgs e)
    {
        // If the converted current time falls on day D, initial becomes midnight of D minus 14 and
        // final midnight of D, so the range covers whole days.
        try
        {
            IToast toast = Toast.Make(
                message: ButtonsText.PleaseWaitForInformation,
                duration: CommunityToolkit.Maui.Core.ToastDuration.Long,
                textSize: 18
            );

            // The toast goes up before the database and network calls so the user has feedback
            // during the wait.
            await toast.Show();

            // Get local employee
            Employee employee = await LocalDB.GetEmployeeAsync();

            // Register the dates
            DateTimeOffset dateTimeToday = DateTime.Now.ConvertDateTimeNowBrasil();

            // Initial date (two weeks ago)
            DateTime initial = dateTimeToday.AddDays(-14).Date;

            // Final date now
            DateTime final = dateTimeToday.Date;

            // The result goes to ShowAnomaliesPage through a discarded task, so failures while
            // that page opens are not caught by this try block.
            TwoWeekAnomaliesResponse twoWeeksAnomalies = await GetClockApi.GetTwoWeekAnomalies(
                employee.Cpf,
                employee.Code,
                initial,
                final
            );

            _ = ServicesUtils.ShowAnomaliesPage(twoWeeksAnomalies);
        }
        catch (Exception ex)
        {
            // Any failure in the employee lookup, date conversion or API call ends here as an
            // alert instead of escaping the async void handler.
            await ex.DisplayErrorAlert();
        }
    }

    private async void SeeTwoWeekMarks(object sender, EventArgs e)
    {
        try
        {
            IToast toast = Toast.Make(
                message: ButtonsText.PleaseWaitForInformation,
                duration: CommunityToolkit.Maui.Core.ToastDuration.Long,
                textSize: 18
            );

            await toast.Show();

            // Get local employee
            Employee employee = await LocalDB.GetEmployeeAsync();

            // Register the dates
            DateTimeOffset dateTimeToday = DateTime.Now.ConvertDateTimeNowBrasil();

            // Initial date (two weeks ago)
            DateTime initial = dateTimeToday.AddDays(-14).Date;

            // Final date now
            DateTime final = dateTimeToday.Date;

            // Same two-week range as the anomalies handler, but it queries marks and opens the
            // marks page.
            TwoWeekMarksResponse twoWeeksMarks = await GetClockApi.GetTwoWeekMarks(
                employee.Cpf,
                employee.Code,
                initial,
                final
            );

            // Prepare informations

            _ = ServicesUtils.ShowMarksPage(twoWeeksMarks);
        }
        catch (Exception ex)
        {
            await ex.DisplayErrorAlert();
        }
    }

    // Get 1 month anomalies
    private async void SeeOneMonthAnomalies(object sender, EventArgs e)
    {
        try
        {
            IToast toast = Toast.Make(
                message: ButtonsText.PleaseWaitForInformation,
                duration: CommunityToolkit.Maui.Core.ToastDuration.Long,
                textSize: 18
            );

            await toast.Show();

            // Get local employee
            Employee employee = await LocalDB.GetEmployeeAsync();

            // Register the dates
            DateTimeOffset dateTimeToday = DateTime.Now.ConvertDateTimeNowBrasil();

            // Initial date (one month ago)
            DateTime initial = dateTimeToday.AddDays(-30).Date;

            // Final date now
            DateTime final = dateTimeToday.Date;

            // A month is taken as a fixed 30 days here, and the two-week anomalies endpoint is
            // called with that wider range.
            TwoWeekAnomaliesResponse lastMonthAnomalies = await GetClockApi.GetTwoWeekAnomalies(
                employee.Cpf,
                employee.Code,
                initial,
                final
            );

            // Prepare informations

            _ = ServicesUtils.ShowAnomaliesPage(lastMonthAnomalies);
        }
        catch (Exception ex)
        {
            await ex.DisplayErrorAlert();
        }
    }

    private async void SeeOneMonthMarks(object sender, EventArgs e)
    {
        try
        {
            IToast toast = Toast.Make(
                message: ButtonsText.PleaseWaitForInformation,
                duration: CommunityToolkit.Maui.Core.ToastDuration.Long,
                textSize: 18
            );

            await toast.Show();

            // Get local employee
            Employee employee = await LocalDB.GetEmployeeAsync();

            // Register the dates
            DateTimeOffset dateTimeToday = DateTime.Now.ConvertDateTimeNowBrasil();

            // Initial date (one month ago)
            DateTime initial = dateTimeToday.AddDays(-30).Date;

            // Final date now
            DateTime final = dateTimeToday.Date;

            // Thirty-day range sent to the two-week marks endpoint, then shown through
            // ShowMarksPage without waiting for it.
            TwoWeekMarksResponse lastMonthMarks = await GetClockApi.GetTwoWeekMarks(
                employee.Cpf,
                employee.Code,
                initial,
                final
            );

            _ = ServicesUtils.ShowMarksPage(lastMonthMarks);
        }
        catch (Exception ex)
        {
            await ex.DisplayErrorAlert();
        }
    }

    private void SeeTwoWeeks_Clocks(object sender, EventArgs e)
    {
        // With (0, -14), ViewDaysRecords takes today as initial and two weeks back as final.
        ViewDaysRecords(0, -14);
    }

    private void SeeOneMonth_Clocks(object sender, EventArgs e)
    {
        // With (0, -30), the range runs from today back thirty days.
        ViewDaysRecords(0, -30);
    }

    /// <summary>
    /// Offsets are days relative to the converted current date, negative meaning past. The API call
    /// takes final before initial, so with (0, -14) it receives midnight two weeks ago and then
    /// midnight today. The response is passed to ServicesUtils.ReceiveExtratoResponseData for
    /// display.
    /// </summary>
    private async void ViewDaysRecords(int initialDaysFromToday, int finalDaysFromToday)
    {
        try
        {
            IToast toast = Toast.Make(
                message: ButtonsText.PleaseWaitForInformation,
                duration: CommunityToolkit.Maui.Core.ToastDuration.Long,
                textSize: 18
            );

            // Shown first so the user sees feedback while the employee and clocks are fetched.
            await toast.Show();

            // Get local employee
            Employee employee = await LocalDB.GetEmployeeAsync();

            // Register the dates
            DateTimeOffset dateTimeToday = DateTime.Now.ConvertDateTimeNowBrasil();

            // Initial date
            DateTime initial = dateTimeToday.AddDays(initialDaysFromToday).Date;

            // Final date
            DateTime final = dateTimeToday.AddDays(finalDaysFromToday).Date;

            // Get the informations about the date
            ExtratoApiResponseModel clocksResponse = await GetClockApi.GetFullInformationsDatedClocks(
                final,
                initial,
                employee.Code,
                employee.Cpf
            );

            // Prepare payload and send to clocks informations
            ServicesUtils.ReceiveExtratoResponseData(clocksResponse);
        }
        catch (Exception ex)
        {
            await ex.DisplayErrorAlert();
        }
    }

    #region Adjust clock

    // Record the choosed clock
    private async void ClockSpecific_ClockButton_Clicked(object sender, EventArgs e)
    {
        // Taken before the try so the finally block stops loading on the same page that started
        // it.
        var page = Settings.BasePage;
        try
        {
            page.StartLoading(HomeText.Loading_SendingClockIn);

            // Sends the id of the current incidence; a false result returns quietly, leaving the
            // sheet open and the flags untouched, while finally still stops the loading indicator.
            if (!await FastClockInService.FastClockIn(incidence.id)) return;

            // Both flags are raised only after a successful clock-in and before the sheet closes.
            Settings.UserHasDoLogoutClocks = true;
            Settings.UserHasDoLogoutCalendar = true;
            await CloseSpeechView();

            // Only a HomePage with a HomeViewModel is refreshed; on any other base page the
            // clock-in is sent but nothing reloads here.
            if (page is Views.HomePage home && home.BindingContext is ViewModels.Home.HomeViewModel viewModel)
                await viewModel.Refresh();
        }
        catch (Exception ex)
        {
            // Errors appear as a plain message with the exception text rather than the alert used
            // by the other handlers.
            Views.Base.BaseContentPage.ShowMessage(ex.Message);
        }
        finally
        {
            page.StopLoading();
        }
    }

    // Edit the marking
    private void ClockSpecific_EditButton_Clicked(object sender, EventArgs e)
    {
        // Only toggles the picker; choosing an entry is handled by
        // IncidencesPicker_SelectedIndexChanged.
        IncidencesPicker.IsVisible = !IncidencesPicker.IsVisible;
    }

    #endregion
}
