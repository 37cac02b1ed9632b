// Stand-in for Xamarin.Forms.Maps (not served by any registry): the map control and its value
// types, with only the members that the project calls. No renderer draws it; MoveToRegion sets
// VisibleRegion as a platform renderer would once the map has moved.
using System;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90.0), 90.0);
            // Longitude is kept as given here, while Xamarin.Forms.Maps clamps it to -180..180.
            Longitude = longitude;
        }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        const double MetersPerKilometer = 1000.0;
        public Distance(double meters) { Meters = meters; }
        public double Meters { get; }
        public double Kilometers => Meters / MetersPerKilometer;
        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * MetersPerKilometer);
    }

    public class MapSpan
    {
        const double EarthCircumferenceKm = 40075.0;
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            // The degree spans are stored as given here, while Xamarin.Forms.Maps clamps them to a
            // small minimum and to at most 90 and 180 degrees.
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }
        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }
        public Distance Radius => Distance.FromKilometers(LatitudeDegrees / 2 * EarthCircumferenceKm / 360);

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            double latitudeDegrees = 2 * radius.Kilometers * 360 / EarthCircumferenceKm;
            double longitudeDegrees = latitudeDegrees / Math.Max(Math.Cos(center.Latitude * Math.PI / 180), 1e-6);
            return new MapSpan(center, latitudeDegrees, longitudeDegrees);
        }
    }

    public class Pin
    {
        public PinType Type { get; set; }
        public Position Position { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
    }

    public class Map : View
    {
        MapSpan visibleRegion;

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public MapSpan VisibleRegion
        {
            get { return visibleRegion; }
            internal set
            {
                visibleRegion = value;
                OnPropertyChanged();
            }
        }

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
        }

        /// <summary>What a user's pan does: the platform map reports its new visible region.</summary>
        public void Pan(Position center)
        {
            MapSpan span = VisibleRegion;
            VisibleRegion = span == null ? new MapSpan(center, 0.01, 0.01) : new MapSpan(center, span.LatitudeDegrees, span.LongitudeDegrees);
        }
    }
}
