/*
 * Runs a slide-up panel for adding a clock-in entry to a chosen day. Setting Day closes the panel,
 * writes the day's date into the label and the shared request, loads that day's clockings from the
 * calendar service, then slides the panel back in. The time picker, input picker, comment entry
 * and attached files each write into the one request object, which is also set as the send
 * button's command parameter. Open and Close animate position and backdrop. Close is awaited
 * before the content changes.
 */
using System.ComponentModel;
using CommunityToolkit.Maui.Extensions;
using Microsoft.Extensions.DependencyInjection;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Enums;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Models;
using ZalteDor.Models.Http.Request;
using ZalteDor.Models.Http.Response;
using ZalteDor.Models.TimeModels;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Services.Interfaces;
using Colors = Microsoft.Maui.Graphics.Colors;

namespace ZalteDor.Pages.ContentViews.Expanders;

public partial class AddClockInExpander : ContentView
{
    public DayModel? Day
    {
        get => (DayModel)GetValue(DayProperty);
        set => SetValue(DayProperty, value);
    }

    public static readonly BindableProperty DayProperty =
        BindableProperty.Create(
            "Day",
            typeof(DayModel),
            typeof(AddClockInExpander),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnDayChanged);

    private static async void OnDayChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null or non-DayModel value leaves the panel as it is, so clearing Day neither closes
        // nor reopens it.
        if (newValue is DayModel day && bindable is AddClockInExpander control)
        {
            await control.Close();
            
            control.DayDateText.Text = day.Date;
            control.request.CurrentDay = day.DateTime;

            await control.SetClocks(day);

            control.Open();

        }
    }

    public Command SendCommand
    {
        get => (Command)GetValue(SendCommandProperty);
        set => SetValue(SendCommandProperty, value);
    }

    public static readonly BindableProperty SendCommandProperty =
        BindableProperty.Create(
            "SendCommand",
            typeof(Command),
            typeof(AddClockInExpander),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneTime,
            propertyChanged: OnSendCommandChanged);

    private static void OnSendCommandChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is AddClockInExpander control)
        {
            control.Button.Command = newValue as Command;
            // The request is attached once, when the command is set. The handlers below keep
            // filling it in afterwards.
            control.Button.CommandParameter = control.request;
        }
    }

    /// <summary>
    /// Starts with a placeholder input whose id is "0" until the input picker's selection handler
    /// replaces it.
    /// </summary>
    private PlanificationRequestContainer request = new()
    {
        Input = new Input() { id = "0" }
    };
    
    private readonly ICalendarService calendarService = ServicesHelpers.Current.GetService<ICalendarService>();
    
    public AddClockInExpander()
	{
        InitializeComponent();

        // The first of the ordered inputs is preselected.
        IncidencesPicker.ItemsSource = Settings.GetAndOrderInputs();
        IncidencesPicker.SelectedIndex = 0;
    }
    
    private async void AddButton_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            await sender.ClickEffect();

            // IsAndroidVersionAtLeast is false on other platforms too, so everywhere except
            // Android 33 and later the app asks for storage read permission first. A refusal stops
            // before the picker opens.
            if(!OperatingSystem.IsAndroidVersionAtLeast(33))
                if(!await PermissionsHelper.RequestPermission<Permissions.StorageRead>(PermissionReasons.OpenFiles))
                    return;
                
            var images = await FilePicker.PickMultipleAsync();

            // Cancelling the picker gives null and leaves the attached documents unchanged.
            if(images == null)
                return;
            
            foreach (var image in images)
            {
                // Each file is read fully into memory as bytes. Its stream is disposed at the end
                // of each iteration.
                using var stream = await image.OpenReadAsync();
                var document = new DocumentModel(image.FileName, stream.ToByteArray());
                request.Documents.Add(document);
            }

            // ItemsSource is reassigned after every change so the list shows the current
            // documents.
            DocumentsCollection.ItemsSource = request.Documents;
        }
        catch(Exception exception)
        {
            // Any failure in permission, picking or reading is shown as a message. Documents added
            // earlier in the same loop stay in the request.
            BaseContentPage.ShowMessage(exception.Message);
        }
    }

    private async void Document_Tapped(object sender, TappedEventArgs e)
    {
        await sender.ClickEffect();

        // Removing a document needs confirmation. Choosing Cancel keeps it.
        if(!await (Settings.BasePage as BaseContentPage)!.DisplayAlert(AddClockIn.PopupTitle, AddClockIn.PopupDescription, "Ok", "Cancel"))
            return;
        
        if((sender as Image)!.BindingContext is not DocumentModel document)
            return;
        
        request.Documents.Remove(document);
        DocumentsCollection.ItemsSource = request.Documents;
    }
    
    private async void CloseButton_Tapped(object sender, TappedEventArgs e)
    {
        await Close();
    }

    private void TimePicker_TimeChanged(object sender, PropertyChangedEventArgs e)
    {
        // A cleared time is stored as zero.
        request.HourSelected = (sender as TimePicker)!.Time ?? TimeSpan.Zero;
    }

    private void IncidencesPicker_SelectionChanged(object sender, EventArgs e)
    {
        // The chosen input replaces the request's input, and its color value tints the icon.
        request.Input = (sender as Picker)!.SelectedItem as Input;
        InputColorIcon.TextColor = request.Input.color.ToIntColor();
    }

    private void CommentEntry_TextChanged(object sender, TextChangedEventArgs e)
    {
        request.Comment = e.NewTextValue;
    }
    
    public async void Open()
    {
        IsVisible = true;
        
        // Slides to the resting offset over 400 ms, then after 25 ms fades in a translucent dark
        // backdrop over 200 ms.
        await this.TranslateTo(0, 0, 400);
        await Task.Delay(25);
        await this.BackgroundColorTo(Color.FromArgb("#70000000"), length: 200);
    }

    public async Task Close()
    {
        // 1200 is the offset Close slides to, so a panel already hidden returns at once without
        // replaying the animation.
        if (TranslationY == 1200)
            return;
        
        await this.BackgroundColorTo(Colors.Transparent, length: 100);
        await Task.Delay(25);
        await this.TranslateTo(0, 1200, 200);
        IsVisible = false;
    }

    private async Task SetClocks(DayModel day)
    {
        // The clock list and its heading appear only when the service returns at least one
        // clocking. A null or empty result hides both.
        List<Clocking>? clockings = await calendarService.GetDayModelClocks(day);
        
        if(clockings is { Count: > 0 })
        {
            BindableLayout.SetItemsSource(ClockingsStack, clockings);
            
            CurrentClocksLabel.IsVisible = true;
            ClockingsStack.IsVisible = true;
        }
        else
        {
            CurrentClocksLabel.IsVisible = false;
            ClockingsStack.IsVisible = false;
        }
    }
}
