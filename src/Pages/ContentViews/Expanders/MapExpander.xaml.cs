/*
 * Presents a clock entry's location as a map overlay that slides into view. The constructor builds
 * the map once and places it in MapBorder. Setting Clock passes the entry to ClockDescriptor, and
 * if its geo value converts to a Location, the map gets a single pin there before Open runs. Open
 * and Close play the same slide and background fade in opposite orders.
 */
using CommunityToolkit.Maui.Extensions;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Models.Http.Response;
using ZalteDor.Resources.Texts.Pages;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Maps;
using Map = Microsoft.Maui.Controls.Maps.Map;

namespace ZalteDor.Pages.ContentViews.Expanders;

public partial class MapExpander : ContentView
{
    private Map Map;

    public static readonly BindableProperty ClockProperty = BindableProperty.Create("Clock", typeof(Clocking), typeof(MapExpander), null, BindingMode.TwoWay, propertyChanged: OnClockingChanged);

    public Clocking Clock
    {
        get => (Clocking)GetValue(ClockProperty);
        set
        {
            SetValue(ClockProperty, value);
        }
    }

    /// <summary>
    /// A null new value is ignored, so the descriptor, map and visibility stay as they were.
    /// </summary>
    private static async void OnClockingChanged(BindableObject bindable, object oldValue, object? newValue)
    {
        if (newValue is Clocking clock)
        {
            if (bindable is MapExpander mapExpander)
            {
                mapExpander.ClockDescriptor.Clock = clock;

                Location? geoLocation = clock.geo.ToLocation();

                // The descriptor has already been updated here, but the overlay is neither moved
                // nor opened.
                if (geoLocation is null)
                {
                    return;
                }

                mapExpander.MoveToPosition(geoLocation);
                await mapExpander.Open();
            }
        }
    }

    public MapExpander()
	{
		InitializeComponent();

        CreateAndShowMap();
    }

    private void CreateAndShowMap()
    {
        Microsoft.Maui.Devices.Sensors.Location location = new Microsoft.Maui.Devices.Sensors.Location(41.3839, 2.1377);

        Map = new Map(new MapSpan(center: location, 0.1, 0.1));

        MapBorder.Content = Map;
    }

    public void MoveToPosition(Location position)
    {
        // The pin and region change are queued on the UI thread, so this returns at once and Open
        // can start before they run.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // Clearing first keeps exactly one pin on the map.
            Map.Pins.Clear();

            Map.Pins.Add(new Pin()
            {
                Label = ClockText.Pin_CurrentPosition,
                Location = position,
                Type = PinType.Place
            });

            // A 0.03-degree span zooms in closer than the 0.1-degree span the map starts with.
            MapSpan mapSpan = new MapSpan(position, 0.03, 0.03);

            Map.MoveToRegion(mapSpan);
        });
    }

    public async Task Open()
    {
        IsVisible = true;
        await this.TranslateTo(0, 0, 400);
        await Task.Delay(25);

        await this.BackgroundColorTo(Color.FromArgb("#70000000"), 16, 200);
    }

    public async Task Close()
    {
        // 1200 is the offset Close leaves behind, so a second Close does nothing.
        if (TranslationY == 1200)
        {
            return;
        }

        await this.BackgroundColorTo(Colors.Transparent, 16, 100);
        await Task.Delay(25);

        await this.TranslateTo(0, 1200, 200, Microsoft.Maui.Easing.SinInOut);

        IsVisible = false;
    }

    private async void CloseButton_Tapped(object sender, TappedEventArgs e)
    {
        await Close();
    }
}
