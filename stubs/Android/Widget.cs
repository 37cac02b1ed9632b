// Stand-in for Android.Widget (text, buttons, images, layouts, ListView asking its adapter for
// rows, adapters, Toast shown on the stand-in screen) and Android.Webkit.WebView (it only keeps
// the URL it loads) of Mono.Android.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Widgets here mostly keep what they are given in properties for the runner to read back, and
    /// MeasureContent gives rough sizes from text length, row count or fixed dp values.
    /// </summary>
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public enum ScrollState { Idle = 0, TouchScroll = 1, Fling = 2 }

    public enum ToastLength { Short = 0 }

    public enum LayoutRules { AlignParentBottom = 12, CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15 }

    public class TextView : View
    {
        string text = "";

        public TextView(Context context) : base(context) { }

        public string Text { get { return text; } set { text = value ?? ""; } }
        public GravityFlags Gravity { get; set; }
        public float TextSize { get; set; } = 14;
        public Color TextColor { get; private set; }

        public void SetTextColor(Color color) { TextColor = color; }

        internal override void MeasureContent(out int width, out int height)
        {
            string[] lines = Text.Split('\n');
            width = Dp(TextSize * 0.6f * Math.Max(1, lines.Max(l => l.Length)) + 8);
            height = Dp(TextSize * 1.3f * lines.Length + 8);
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        public enum ScaleType { Center, CenterCrop, FitCenter, FitXy }

        public int ImageResource { get; private set; }
        /// <summary>Stand-in: the drawable's name, as the screen shows it.</summary>
        public string ImageName { get; private set; }
        public ScaleType Scale { get; private set; }

        public Bitmap ImageBitmap { get; private set; }

        public void SetImageBitmap(Bitmap bm)
        {
            ImageBitmap = bm;
            ImageResource = 0;
            ImageName = bm == null ? null : "bitmap " + bm.Width + "x" + bm.Height;
        }

        public void SetImageResource(int resId)
        {
            ImageBitmap = null;
            ImageResource = resId;
            ImageName = AndroidHost.ResourceName("Drawable", resId) ?? resId.ToString();
        }

        internal void SetImage(string drawable)
        {
            ImageResource = AndroidHost.ResourceId("Drawable", drawable);
            ImageName = drawable;
        }

        public void SetScaleType(ScaleType scaleType) { Scale = scaleType; }

        internal override void MeasureContent(out int width, out int height) { width = height = Dp(48); }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public Orientation Orientation { get; set; }

        internal override bool Vertical { get { return Orientation == Orientation.Vertical; } }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public List<LayoutRules> Rules { get; } = new List<LayoutRules>();
            public void AddRule(LayoutRules verb) { Rules.Add(verb); }
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }

        public int ScrollX { get; private set; }
        public int ScrollY { get; private set; }

        /// <summary>
        /// This stub stores x and y as given; Android's ScrollView clamps them to its child's
        /// bounds.
        /// </summary>
        public void ScrollTo(int x, int y) { ScrollX = x; ScrollY = y; }
    }

    public class HorizontalScrollView : ScrollView
    {
        public HorizontalScrollView(Context context) : base(context) { }
    }

    public interface IListAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        /// <summary>The list asks the adapter for its rows each time it shows them, so nothing is kept to refresh.</summary>
        public void NotifyDataSetChanged() { }
    }

    public class ArrayAdapter<T> : BaseAdapter
    {
        readonly Context context;
        readonly IList<T> items;

        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : this(context, textViewResourceId, (IList<T>)objects) { }

        /// <summary>
        /// textViewResourceId is ignored in this stub, which builds plain TextView rows; Android's
        /// ArrayAdapter inflates that layout for each new row.
        /// </summary>
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
        {
            this.context = context;
            items = objects;
        }

        public override int Count { get { return items.Count; } }
        public override Java.Lang.Object GetItem(int position) { return items[position] as Java.Lang.Object ?? items[position]?.ToString(); }
        public override long GetItemId(int position) { return position; }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            TextView row = convertView as TextView ?? new TextView(context);
            row.Text = items[position]?.ToString();
            return row;
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }

        public IListAdapter Adapter { get; set; }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        /// <summary>The user taps row position: its ItemClick handler runs.</summary>
        public bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null) return false;
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent; View = view; Position = position; Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public abstract class AbsListView : AdapterView
    {
        protected AbsListView(Context context) : base(context) { }

        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

        public int ScrolledTo { get; private set; }

        /// <summary>
        /// This stub records the position and at once raises ScrollStateChanged with Idle; Android
        /// scrolls over time.
        /// </summary>
        public void SmoothScrollToPosition(int position)
        {
            ScrolledTo = position;
            ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(this, ScrollState.Idle));
        }

        public class ScrollStateChangedEventArgs : EventArgs
        {
            public ScrollStateChangedEventArgs(AbsListView view, ScrollState scrollState) { View = view; ScrollState = scrollState; }
            public AbsListView View { get; }
            public ScrollState ScrollState { get; }
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }

        internal override void MeasureContent(out int width, out int height) { width = Dp(320); height = Dp(48) * Math.Max(1, Adapter?.Count ?? 0); }
    }

    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text) { this.text = text; }

        /// <summary>
        /// This stub ignores context and duration, and Show only adds the text to
        /// AndroidHost.Toasts; Android shows the toast for the given length.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) { return new Toast(text); }

        public void Show()
        {
            lock (AndroidHost.Toasts) AndroidHost.Toasts.Add(text);
        }
    }
}

namespace Android.Webkit
{
    public class WebView : View
    {
        public WebView(Context context) : base(context) { }

        public string Url { get; private set; }

        public void LoadUrl(string url) { Url = url; }
    }
}
