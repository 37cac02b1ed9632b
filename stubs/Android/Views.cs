// Stand-in for Android.Views (View, ViewGroup, LayoutInflater which inflates the app's
// Resources/layout/*.xml with ids through its Resource.Id, keys) and Android.Graphics (a Bitmap
// keeps the texts a view drew on its Canvas; Color; Point) of Mono.Android.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Graphics;
using Android.Webkit;
using Android.Widget;
using AndroidX.DrawerLayout.Widget;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum Keycode { Back = 4 }

    public enum KeyEventActions { Down = 0, Up = 1 }

    [Flags]
    public enum GravityFlags { CenterHorizontal = 1, CenterVertical = 16, Center = 17 }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public class InflateException : Exception
    {
        public InflateException(string message) : base(message) { }
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; } = -1;
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Selected { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public ViewGroup Parent { get; internal set; }
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        public int Top { get; private set; }
        public int Bottom { get; private set; }
        /// <summary>Stand-in: whether Click has a handler.</summary>
        public bool HasClickHandler { get { return Click != null; } }

        public event EventHandler Click;

        public bool PerformClick()
        {
            if (Click == null) return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// These three bodies are empty, so no background or padding is kept, unlike Android, which
        /// stores and draws them.
        /// </summary>
        public void SetBackgroundResource(int resid) { }
        public void SetBackgroundColor(Color color) { }
        public void SetPadding(int left, int top, int right, int bottom) { }

        /// <summary>All children, shown or not.</summary>
        public virtual IEnumerable<View> Children { get { return Enumerable.Empty<View>(); } }

        /// <summary>Stand-in: the children a user sees (visible ones; a closed drawer is not seen).</summary>
        public virtual IEnumerable<View> ShownChildren { get { return Children.Where(c => c.Visibility == ViewStates.Visible); } }

        View Find(Func<View, bool> match)
        {
            if (match(this)) return this;
            foreach (View c in Children)
            {
                View found = c.Find(match);
                if (found != null) return found;
            }
            return null;
        }

        public View FindViewById(int id) { return Find(v => v.Id == id); }
        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }
        public View FindViewWithTag(Java.Lang.Object tag) { return Find(v => tag != null && tag.Equals(v.Tag)); }

        /// <summary>The wrap-content size: a leaf is 24 dp square; groups and texts override.</summary>
        internal virtual void MeasureContent(out int width, out int height)
        {
            width = height = Dp(24);
        }

        internal int Dp(float dp) { return (int)(dp * Android.Content.Res.Resources.Instance.DisplayMetrics.Density); }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int w, h;
            MeasureContent(out w, out h);
            ViewGroup.LayoutParams p = LayoutParameters;
            // The measure specs are ignored. A positive layout size wins, and anything else, wrap
            // or match parent, gets the content size of at least 1 px. Android resolves the size
            // against the specs.
            MeasuredWidth = p != null && p.Width > 0 ? p.Width : Math.Max(1, w);
            MeasuredHeight = p != null && p.Height > 0 ? p.Height : Math.Max(1, h);
        }

        /// <summary>
        /// Only top and bottom are kept and left and right are dropped, where Android keeps all
        /// four.
        /// </summary>
        public void Layout(int l, int t, int r, int b) { Top = t; Bottom = b; }

        /// <summary>Draws the view: the bitmap keeps each text that shows.</summary>
        public void Draw(Canvas canvas) { canvas.Bitmap.Texts.AddRange(ShownTexts()); }

        /// <summary>Stand-in: the texts a user sees in this view and its shown children.</summary>
        public IEnumerable<string> ShownTexts()
        {
            TextView t = this as TextView;
            if (t != null && t.Text != "") yield return t.Text;
            foreach (View c in ShownChildren)
            {
                foreach (string s in c.ShownTexts()) yield return s;
            }
        }

        internal bool CloseOpenDrawer()
        {
            DrawerLayout d = Find(v => v is DrawerLayout && ((DrawerLayout)v).OpenDrawerView != null) as DrawerLayout;
            if (d == null) return false;
            d.CloseDrawer(d.OpenDrawerView);
            return true;
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public override IEnumerable<View> Children { get { return children; } }
        public View GetChildAt(int index) { return index >= 0 && index < children.Count ? children[index] : null; }

        public void AddView(View child) { AddView(child, child.LayoutParameters); }

        public void AddView(View child, LayoutParams @params)
        {
            if (child.Parent != null) throw new InvalidOperationException("The specified child already has a parent.");
            child.Parent = this;
            if (@params != null) child.LayoutParameters = @params;
            children.Add(child);
        }

        public void RemoveAllViews()
        {
            foreach (View c in children) c.Parent = null;
            children.Clear();
        }

        internal virtual bool Vertical { get { return false; } }

        internal override void MeasureContent(out int width, out int height)
        {
            width = height = 0;
            foreach (View c in children.Where(c => c.Visibility != ViewStates.Gone))
            {
                c.Measure(0, 0);
                if (Vertical) { width = Math.Max(width, c.MeasuredWidth); height += c.MeasuredHeight; }
                else if (this is LinearLayout) { width += c.MeasuredWidth; height = Math.Max(height, c.MeasuredHeight); }
                else { width = Math.Max(width, c.MeasuredWidth); height = Math.Max(height, c.MeasuredHeight); }
            }
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }

            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        public static LayoutInflater From(Context context) { return new LayoutInflater(context); }

        public View Inflate(int resource, ViewGroup root) { return Inflate(resource, root, root != null); }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            if (resource == Android.Resource.Layout.SimpleListItem1)
            {
                return Attach(new TextView(Context) { Id = AndroidHost.ViewId("text1") }, root, attachToRoot);
            }
            return Inflate(AndroidHost.ResourceName("Layout", resource) ?? resource.ToString(), root, attachToRoot);
        }

        View Inflate(string name, ViewGroup root, bool attachToRoot)
        {
            string path = Path.Combine(AndroidHost.ResourcesDir ?? "", "layout", name + ".xml");
            if (!File.Exists(path)) throw new InflateException("No layout resource " + name + " (" + path + ")");
            XElement e = XDocument.Load(path).Root;
            // A merge root is added to root even when attachToRoot is false, and a null root fails
            // with a NullReferenceException; Android throws InflateException in both cases.
            if (e.Name.LocalName == "merge")
            {
                foreach (XElement c in e.Elements()) root.AddView(Build(c, root));
                return root;
            }
            return Attach(Build(e, root), root, attachToRoot);
        }

        static View Attach(View view, ViewGroup root, bool attachToRoot)
        {
            if (root == null || !attachToRoot) return view;
            root.AddView(view);
            return root;
        }

        static string Attr(XElement e, string name) { return (string)e.Attribute(AndroidHost.AndroidNs + name); }

        static string RefName(string value)
        {
            return value == null ? null : value.Substring(value.IndexOf('/') + 1);
        }

        View Build(XElement e, ViewGroup parent)
        {
            string tag = e.Name.LocalName;
            string id = RefName(Attr(e, "id"));
            View v;
            if (tag == "include")
            {
                v = Inflate(RefName((string)e.Attribute("layout")), null, false);
            }
            else if (tag == "fragment")
            {
                v = Fragment(Attr(e, "name") ?? (string)e.Attribute("class"), id, parent);
            }
            else
            {
                // Layout attributes such as layout_width are not read, so inflated views have no
                // LayoutParameters unless set later; Android builds them from the XML.
                v = Create(tag);
                if (v is TextView)
                {
                    ((TextView)v).Text = AndroidHost.Text(Attr(e, "text"));
                }
                if (v is ImageView && Attr(e, "src") != null) ((ImageView)v).SetImage(RefName(Attr(e, "src")));
                if (v is LinearLayout && Attr(e, "orientation") == "vertical") ((LinearLayout)v).Orientation = Orientation.Vertical;
                if (Attr(e, "tag") != null) v.Tag = Attr(e, "tag");
                if (Attr(e, "enabled") == "false") v.Enabled = false;
                ViewGroup g = v as ViewGroup;
                if (g != null)
                {
                    foreach (XElement c in e.Elements()) g.AddView(Build(c, g));
                }
            }
            if (id != null) v.Id = AndroidHost.ViewId(id);
            string visibility = Attr(e, "visibility");
            if (visibility == "gone") v.Visibility = ViewStates.Gone;
            else if (visibility == "invisible") v.Visibility = ViewStates.Invisible;
            return v;
        }

        View Create(string tag)
        {
            if (tag.Contains("."))
            {
                Type type = AndroidHost.AppAssembly?.GetType(tag, false, true);
                // Custom views are found by name ignoring case and built with only the Context;
                // Android's class lookup is case-sensitive and uses the (Context, IAttributeSet)
                // constructor.
                if (type != null) return (View)Activator.CreateInstance(type, Context);
                tag = tag.Substring(tag.LastIndexOf('.') + 1);
            }
            switch (tag)
            {
                case "View": return new View(Context);
                case "TextView": return new TextView(Context);
                case "Button": return new Button(Context);
                case "ImageView": return new ImageView(Context);
                case "ImageButton": return new ImageButton(Context);
                case "ListView": return new ListView(Context);
                case "LinearLayout": return new LinearLayout(Context);
                case "RelativeLayout": return new RelativeLayout(Context);
                case "FrameLayout": return new FrameLayout(Context);
                case "ScrollView": return new ScrollView(Context);
                case "HorizontalScrollView": return new HorizontalScrollView(Context);
                case "WebView": return new WebView(Context);
                case "DrawerLayout": return new DrawerLayout(Context);
            }
            throw new InflateException("Error inflating class " + tag);
        }

        View Fragment(string name, string id, ViewGroup parent)
        {
            Activity activity = Context as Activity;
            if (activity == null || name == null || id == null) throw new InflateException("A <fragment> needs an activity, a name and an id");
            int fragmentId = AndroidHost.ViewId(id);
            if (name.EndsWith("MapFragment"))
            {
                MapFragment map = new MapFragment();
                activity.FragmentManager.Add(fragmentId, map);
                return map.View = new MapView(Context, map);
            }
            Type type = AndroidHost.AppAssembly?.GetType(name, false, true);
            if (type == null) throw new InflateException("Error inflating class " + name);
            Fragment f = (Fragment)Activator.CreateInstance(type);
            activity.FragmentManager.Add(fragmentId, f);
            f.OnCreate(null);
            return f.View = f.OnCreateView(this, parent, null) ?? new View(Context);
        }
    }
}

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
        Bitmap(int width, int height) { Width = width; Height = height; }

        public int Width { get; }
        public int Height { get; }
        public bool IsRecycled { get; private set; }
        /// <summary>Stand-in: the texts drawn on the bitmap.</summary>
        public List<string> Texts { get; } = new List<string>();

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException("width and height must be > 0");
            return new Bitmap(width, height);
        }

        public void Recycle() { IsRecycled = true; }

        public sealed class Config : Java.Lang.Object
        {
            public static readonly Config Argb4444 = new Config(), Argb8888 = new Config();
        }
    }

    public static class BitmapFactory
    {
        /// <summary>Reads the picture's size from a PNG or JPEG header; null when the data is neither.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            Func<int, int> be16 = i => data[offset + i] << 8 | data[offset + i + 1];
            // Only the size is read and the bitmap holds no pixels. Formats other than PNG and
            // JPEG, which Android can decode, give null here.
            if (length > 24 && data[offset] == 0x89 && data[offset + 1] == (byte)'P')
            {
                return Bitmap.CreateBitmap(be16(16) << 16 | be16(18), be16(20) << 16 | be16(22), Bitmap.Config.Argb8888);
            }
            for (int i = 2; length > 4 && data[offset] == 0xFF && data[offset + 1] == 0xD8 && i + 9 < length; i += 2 + be16(i + 2))
            {
                if (data[offset + i] != 0xFF) break;
                int marker = data[offset + i + 1];
                if (marker >= 0xC0 && marker <= 0xC3) return Bitmap.CreateBitmap(be16(i + 7), be16(i + 5), Bitmap.Config.Argb8888);
            }
            return null;
        }
    }

    public class Canvas : Java.Lang.Object
    {
        public Canvas(Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; }
    }

    public class Point : Java.Lang.Object
    {
        public Point() { }
        public Point(int x, int y) { X = x; Y = y; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    public struct Color
    {
        public Color(int r, int g, int b, int a = 255) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color DarkGray { get { return new Color(0x44, 0x44, 0x44); } }
        public static Color Transparent { get { return new Color(0, 0, 0, 0); } }

        public static Color Rgb(int red, int green, int blue) { return new Color(red, green, blue); }

        /// <summary>"#RRGGBB" or "#AARRGGBB".</summary>
        public static Color ParseColor(string colorString)
        {
            // Only hex forms are accepted; Android also parses colour names such as red or
            // darkgray.
            if (colorString == null || colorString[0] != '#' || (colorString.Length != 7 && colorString.Length != 9))
            {
                throw new ArgumentException("Unknown color");
            }
            uint v = Convert.ToUInt32(colorString.Substring(1), 16);
            return new Color((int)(v >> 16) & 255, (int)(v >> 8) & 255, (int)v & 255, colorString.Length == 7 ? 255 : (int)(v >> 24));
        }

    }
}
