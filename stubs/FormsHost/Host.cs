// Stand-in for the Xamarin.Forms platform head (the Android/iOS project that creates App with the
// device's position and shows its MainPage): it shows the page tree as text and turns typed lines
// into what a user's taps and pans would do.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using ixnefen.Stubs;

namespace ixnefen.FormsHost
{
    public class Host
    {
        public Page Root { get; private set; }

        /// <summary>Arguments: LAT LON [ListPage|MainViewXaml]. Consts must already point at the server.</summary>
        public static Host Start(string[] args)
        {
            Platform.Init();
            double lat = Num(args[0]), lon = Num(args[1]);
            string page = args.Length > 2 ? args[2] : "App";
            Host host = new Host();
            if (page == "ListPage")
                host.Root = new ListPage(lat, lon);
            else if (page == "MainViewXaml")
                host.Root = new MainViewXaml(lat, lon);
            else if (page == "App")
                host.Root = new App(lat, lon).MainPage;
            else
                throw new ArgumentException("unknown page " + page);
            Platform.Pump();
            return host;
        }

        static double Num(string s) { return double.Parse(s, CultureInfo.InvariantCulture); }

        /// <summary>Runs one input line as a user would, lets the main loop settle, and returns the screen.</summary>
        public string Input(string line)
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0] == "screen") { }
            else if (w[0] == "menu" && w.Length == 2 && Root is FlyoutPage flyout)
            {
                ListView list = ((MasterPageCS)flyout.Flyout).ListView;
                flyout.IsPresented = true;
                // Setting SelectedItem in code raises ItemSelected as a tap would, but unlike a
                // real tap on a ListView row it does not raise ItemTapped.
                list.SelectedItem = ((IList)list.ItemsSource)[int.Parse(w[1])];
            }
            else if (w[0] == "move" && w.Length == 3 && CurrentPage() is MapPage map)
                map.map.Pan(new Position(Num(w[1]), Num(w[2])));
            else
                throw new ArgumentException("unknown input: " + line + " (screen | menu N | move LAT LON)");
            Platform.Pump();
            return Screen();
        }

        public Page CurrentPage()
        {
            Page page = Root is FlyoutPage f ? f.Detail : Root;
            return page is NavigationPage n ? n.CurrentPage : page;
        }

        public string Screen()
        {
            StringBuilder sb = new StringBuilder();
            Print(sb, Root, "");
            return sb.ToString();
        }

        static void Print(StringBuilder sb, Element e, string ind)
        {
            string more = ind + "  ";
            switch (e)
            {
                case FlyoutPage f:
                    sb.AppendLine(ind + "FlyoutPage");
                    sb.AppendLine(more + "Flyout (" + (f.IsPresented ? "shown" : "hidden") + ") " + f.Flyout.Title);
                    Print(sb, f.Flyout, more + "  ");
                    sb.AppendLine(more + "Detail");
                    Print(sb, f.Detail, more + "  ");
                    break;
                case NavigationPage n:
                    Print(sb, n.CurrentPage, ind);
                    break;
                case ContentPage c:
                    if (c.Title != null && !(c.Parent is FlyoutPage))
                        sb.AppendLine(ind + "Title " + c.Title);
                    Print(sb, c.Content, ind);
                    break;
                case Map m:
                    MapSpan r = m.VisibleRegion;
                    sb.AppendLine(ind + "Map" + (r == null ? "" : " centre " + Pos(r.Center) + " radius " + r.Radius.Kilometers.ToString("0.00", CultureInfo.InvariantCulture) + " km") + ", " + m.Pins.Count + " pins");
                    foreach (Pin pin in m.Pins)
                        sb.AppendLine(more + "Pin " + pin.Label + " at " + Pos(pin.Position));
                    break;
                case ListView lv:
                    var rows = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
                    for (int i = 0; i < rows.Count; i++)
                        PrintCell(sb, rows[i], ind + "[" + i + "] ", more + "  ");
                    break;
                case Label l:
                    sb.AppendLine(ind + "Label " + l.Text);
                    break;
                case Image img:
                    sb.AppendLine(ind + "Image " + (img.Source is UriImageSource u ? u.Uri.ToString() : img.Source is FileImageSource fs ? fs.File : ""));
                    break;
                case Button b:
                    sb.AppendLine(ind + "Button " + b.Text);
                    break;
                case ScrollView s:
                    Print(sb, s.Content, ind);
                    break;
                case Layout<View> layout:
                    sb.AppendLine(ind + layout.GetType().Name);
                    foreach (View child in layout.Children)
                        Print(sb, child, more);
                    break;
                case ContentView cv:
                    Print(sb, cv.Content, ind);
                    break;
            }
        }

        static void PrintCell(StringBuilder sb, Cell cell, string head, string ind)
        {
            if (cell is MenuCell menu)
            {
                sb.AppendLine(head + menu.Category + " " + menu.ImageFileSource);
                return;
            }
            object item = cell.BindingContext;
            PropertyInfo[] props = item == null ? new PropertyInfo[0] : item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            sb.AppendLine(head + string.Join(" ", props.Select(p => p.GetValue(item))));
            if (cell is ViewCell vc)
                Print(sb, vc.View, ind);
        }

        static string Pos(Position p)
        {
            return p.Latitude.ToString("0.000000", CultureInfo.InvariantCulture) + "," + p.Longitude.ToString("0.000000", CultureInfo.InvariantCulture);
        }

        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: FormsHost LAT LON [ListPage|MainViewXaml]");
                return 2;
            }
            Console.OutputEncoding = Encoding.UTF8;
            LocalSetting.Load();
            Host host;
            try
            {
                host = Start(args);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("start failed: " + ex.GetBaseException().Message);
                return 1;
            }
            Console.Write(host.Screen());
            // Typed lines wait in their own queue, so a line's Pump never runs the next line.
            BlockingCollection<Action> lines = new BlockingCollection<Action>();
            bool done = false;
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string input = line;
                    lines.Add(() =>
                    {
                        try { Console.Write(host.Input(input)); }
                        catch (Exception ex) { Console.WriteLine("error: " + ex.GetBaseException().Message); }
                    });
                }
                lines.Add(() => done = true);
            }) { IsBackground = true }.Start();
            while (!done)
            {
                Action action;
                BlockingCollection<Action>.TakeFromAny(new[] { Platform.Queue, lines }, out action);
                action();
            }
            return 0;
        }
    }
}
