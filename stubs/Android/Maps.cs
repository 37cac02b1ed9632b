// Stand-in for Android.Locations (the stand-in device's GPS fix from AndroidHost; Geocoder is a
// plain stand-in over a small built-in table of Taipei and New Taipei district centres) and for
// Google Play services maps (Android.Gms.Maps and .Model): a map that holds its camera, markers and
// circles and projects with Web Mercator onto the device's screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.OS;
using Android.Views;

namespace Android.Locations
{
    public enum Accuracy { Fine = 1, Coarse = 2 }

    public enum Availability { OutOfService = 0, TemporarilyUnavailable = 1, Available = 2 }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    public class Location : Java.Lang.Object
    {
        public Location(string provider) { Provider = provider; }
        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class Criteria : Java.Lang.Object
    {
        public Accuracy Accuracy { get; set; }
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        /// <summary>
        /// Gives AndroidHost's fix whatever the provider, where Android keeps a last fix per
        /// provider and can return null for a provider that has none.
        /// </summary>
        public Location GetLastKnownLocation(string provider) { return AndroidHost.Fix; }

        /// <summary>
        /// Always answers GPS and ignores the criteria and enabledOnly; Android picks by the
        /// criteria and can return null when no provider fits.
        /// </summary>
        public string GetBestProvider(Criteria criteria, bool enabledOnly) { return GpsProvider; }

        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            // The provider, minTime and minDistance are ignored, and each listener is kept once,
            // so it hears every fix; Android throttles updates by time and distance per provider.
            if (!AndroidHost.LocationListeners.Contains(listener)) AndroidHost.LocationListeners.Add(listener);
        }

        public void RemoveUpdates(ILocationListener listener) { AndroidHost.LocationListeners.Remove(listener); }
    }

    public class Address : Java.Lang.Object
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string AdminArea { get; set; }
        public string Locality { get; set; }
    }

    public class Geocoder : Java.Lang.Object
    {
        static readonly Address[] Districts = ("台北市大安區 25.0263 121.5434,台北市中正區 25.0324 121.5199,台北市信義區 25.0330 121.5654,"
            + "台北市中山區 25.0642 121.5331,台北市松山區 25.0497 121.5776,台北市萬華區 25.0286 121.4971,台北市士林區 25.0929 121.5246,"
            + "台北市內湖區 25.0691 121.5889,台北市文山區 24.9887 121.5703,新北市板橋區 25.0117 121.4631,新北市中和區 24.9994 121.4989,"
            + "新北市永和區 25.0077 121.5137,新北市新店區 24.9676 121.5418,新北市三重區 25.0614 121.4877").Split(',').Select(d => d.Split(' '))
            .Select(d => new Address { AdminArea = d[0].Substring(0, 3), Locality = d[0].Substring(3), Latitude = double.Parse(d[1], CultureInfo.InvariantCulture), Longitude = double.Parse(d[2], CultureInfo.InvariantCulture) })
            .ToArray();

        /// <summary>
        /// The locale is ignored; Android uses it for the language of the addresses.
        /// </summary>
        public Geocoder(Context context, Java.Util.Locale locale) { }

        /// <summary>The district centre nearest to the point.</summary>
        public Task<IList<Address>> GetFromLocationAsync(double latitude, double longitude, int maxResults)
        {
            // Picks the nearest entry by squared degree difference and returns at most one address
            // even when maxResults is larger; Android's geocoder asks a backend and can return up
            // to maxResults.
            IList<Address> found = Districts.OrderBy(d => Math.Pow(d.Latitude - latitude, 2) + Math.Pow(d.Longitude - longitude, 2))
                .Take(Math.Min(1, maxResults)).ToList();
            return Task.FromResult(found);
        }

        /// <summary>The district whose county and district the name starts with.</summary>
        public Task<IList<Address>> GetFromLocationNameAsync(string locationName, int maxResults)
        {
            // Matches only names that start with an entry's county and district, after 臺 becomes
            // 台; Android geocodes free text.
            IList<Address> found = Districts.Where(d => locationName.Replace('臺', '台').StartsWith(d.AdminArea + d.Locality)).Take(maxResults).ToList();
            return Task.FromResult(found);
        }
    }
}

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class GoogleMapOptions : Java.Lang.Object { }

    public class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(CameraPosition position) { Position = position; }
        internal CameraPosition Position { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) { return new CameraUpdate(new CameraPosition(latLng, zoom)); }
    }

    public class Projection : Java.Lang.Object
    {
        readonly CameraPosition camera;

        internal Projection(CameraPosition camera) { this.camera = camera; }

        static double[] World(LatLng p, double size)
        {
            double sin = Math.Sin(Math.Max(-85.05112878, Math.Min(85.05112878, p.Latitude)) * Math.PI / 180);
            return new[] { (p.Longitude + 180) / 360 * size, (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * size };
        }

        /// <summary>Web Mercator: 256 px tiles scaled by 2^zoom and the density, the camera target at the screen centre.</summary>
        public Point ToScreenLocation(LatLng location)
        {
            Android.Util.DisplayMetrics m = Android.Content.Res.Resources.Instance.DisplayMetrics;
            double size = 256 * Math.Pow(2, camera.Zoom) * m.Density;
            double[] p = World(location, size), c = World(camera.Target, size);
            // Centres on the whole display's size, where Android projects within the map view's
            // own bounds.
            return new Point((int)Math.Round(p[0] - c[0] + m.WidthPixels / 2.0), (int)Math.Round(p[1] - c[1] + m.HeightPixels / 2.0));
        }
    }

    public class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNormal = 1;

        public int MapType { get; set; } = MapTypeNormal;
        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2);
        public Projection Projection { get { return new Projection(CameraPosition); } }
        /// <summary>Stand-in: the markers and circles on the map, in the order they were added.</summary>
        public List<Marker> Markers { get; } = new List<Marker>();
        public List<Circle> Circles { get; } = new List<Circle>();

        public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;
        public event EventHandler<CameraChangeEventArgs> CameraChange;
        public event EventHandler<MarkerClickEventArgs> MarkerClick;
        public event EventHandler<MapClickEventArgs> MapClick;

        /// <summary>Moves the camera; the map reports the change afterwards, as on a device.</summary>
        public void MoveCamera(CameraUpdate update)
        {
            CameraPosition = update.Position;
            AndroidHost.Post(RaiseCameraChange);
        }

        /// <summary>Stand-in: the user drags or zooms the map to this camera.</summary>
        public void MoveCameraByUser(LatLng target, float zoom)
        {
            CameraPosition = new CameraPosition(target, zoom);
            RaiseCameraChange();
        }

        void RaiseCameraChange() { CameraChange?.Invoke(this, new CameraChangeEventArgs(CameraPosition)); }

        /// <summary>Stand-in: the user taps a marker.</summary>
        public void ClickMarker(Marker marker) { MarkerClick?.Invoke(this, new MarkerClickEventArgs(marker)); }

        public Marker AddMarker(MarkerOptions options)
        {
            Marker m = new Marker(this, options);
            Markers.Add(m);
            return m;
        }

        public Circle AddCircle(CircleOptions options)
        {
            Circle c = new Circle(options.Center, options.Radius);
            Circles.Add(c);
            return c;
        }

        public void Clear()
        {
            Markers.Clear();
            Circles.Clear();
        }

        public class InfoWindowClickEventArgs : EventArgs
        {
            public InfoWindowClickEventArgs(Marker marker) { Marker = marker; }
            public Marker Marker { get; }
        }

        public class CameraChangeEventArgs : EventArgs
        {
            public CameraChangeEventArgs(CameraPosition position) { Position = position; }
            public CameraPosition Position { get; }
        }

        public class MarkerClickEventArgs : EventArgs
        {
            public MarkerClickEventArgs(Marker marker) { Marker = marker; }
            public Marker Marker { get; }
        }

        public class MapClickEventArgs : EventArgs
        {
            public MapClickEventArgs(LatLng point) { Point = point; }
            public LatLng Point { get; }
        }
    }

    public class MapFragment : Fragment
    {
        GoogleMap map;

        /// <summary>Stand-in: the fragment's map (GetMapAsync hands out the same one).</summary>
        public GoogleMap Map { get { return map ?? (map = new GoogleMap()); } }

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            AndroidHost.Post(() => callback.OnMapReady(Map));
        }
    }

    /// <summary>The view a map fragment shows on the screen.</summary>
    public class MapView : Android.Widget.FrameLayout
    {
        public MapView(Context context, MapFragment fragment) : base(context) { Fragment = fragment; }

        public MapFragment Fragment { get; }

        internal override void MeasureContent(out int width, out int height) { width = Dp(360); height = Dp(480); }
    }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        /// <summary>
        /// Keeps the values as given; Google's LatLng clamps latitude to ±90 and wraps longitude
        /// into [-180, 180).
        /// </summary>
        public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
        public override string ToString() { return Latitude.ToString("0.######") + ", " + Longitude.ToString("0.######"); }
    }

    public class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target, float zoom) { Target = target; Zoom = zoom; }
        public LatLng Target { get; }
        public float Zoom { get; }
    }

    public class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(List<string> texts) { Texts = texts; }
        public List<string> Texts { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromBitmap(Bitmap image) { return new BitmapDescriptor(image.Texts.ToList()); }
    }

    public class MarkerOptions : Java.Lang.Object
    {
        internal LatLng Position;
        internal string Title;
        internal BitmapDescriptor Icon;

        /// <summary>
        /// The anchor is ignored here; the maps library uses it to place the icon against the
        /// position.
        /// </summary>
        public MarkerOptions Anchor(float u, float v) { return this; }
        public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
        public MarkerOptions SetTitle(string title) { Title = title; return this; }
        public MarkerOptions SetIcon(BitmapDescriptor icon) { Icon = icon; return this; }
    }

    public class Marker : Java.Lang.Object
    {
        internal Marker(Android.Gms.Maps.GoogleMap map, MarkerOptions options)
        {
            Position = options.Position;
            Title = options.Title;
            IconTexts = options.Icon?.Texts ?? new List<string>();
        }

        public LatLng Position { get; set; }
        public string Title { get; set; }
        /// <summary>Stand-in: the texts drawn on the marker's icon.</summary>
        public List<string> IconTexts { get; }
    }

    public class CircleOptions : Java.Lang.Object
    {
        internal LatLng Center;
        internal double Radius;

        public CircleOptions InvokeCenter(LatLng center) { Center = center; return this; }
        public CircleOptions InvokeRadius(double radius) { Radius = radius; return this; }
        public CircleOptions InvokeStrokeWidth(float width) { return this; }
    }

    public class Circle : Java.Lang.Object
    {
        internal Circle(LatLng center, double radius) { Center = center; Radius = radius; }
        public LatLng Center { get; }
        public double Radius { get; }
    }
}
