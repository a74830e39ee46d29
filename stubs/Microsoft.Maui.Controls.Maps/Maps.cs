// Stands in for Microsoft.Maui.Controls.Maps (Map, Pin) and Microsoft.Maui.Maps (MapSpan, Distance): the region and pins a map shows.
using System.Collections.ObjectModel;
using Microsoft.Maui.Maps;

namespace Microsoft.Maui.Maps
{
    public readonly struct Distance(double meters)
    {
        public double Meters { get; } = meters;
        public double Kilometers => Meters / 1000;
        public static Distance FromKilometers(double kilometers) => new(kilometers * 1000);
    }

    public sealed class MapSpan
    {
        const double KmPerDegree = 6371.0 * Math.PI / 180;

        public MapSpan(Location center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Clamp(latitudeDegrees, 0, 90);
            LongitudeDegrees = Math.Clamp(longitudeDegrees, 0, 180);
        }

        public Location Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        /// <summary>The span whose shorter side is twice the radius around center.</summary>
        public static MapSpan FromCenterAndRadius(Location center, Distance radius)
        {
            double lat = 2 * radius.Kilometers / KmPerDegree;
            return new MapSpan(center, lat, lat / Math.Cos(center.Latitude * Math.PI / 180));
        }
    }
}

namespace Microsoft.Maui.Controls.Maps
{
    public enum PinType { Place }

    public class Pin
    {
        public string Label { get; set; }
        public Location Location { get; set; }
        public PinType Type { get; set; }
    }

    public class Map : View
    {
        public Map() { }
        public Map(MapSpan region) => MoveToRegion(region);

        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

        MapSpan visibleRegion;
        public MapSpan VisibleRegion { get => visibleRegion; private set { visibleRegion = value; OnPropertyChanged(); } }

        /// <summary>
        /// VisibleRegion changes at once in this stub; in MAUI this only asks the platform map to
        /// move, and VisibleRegion follows once the map has moved.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan) => VisibleRegion = mapSpan;
    }
}
