/*
 * Drives the Forms host program end to end. Each test makes sure the test server runs, starts Host
 * with a latitude and longitude (and optionally a page name), and checks the text that Screen or
 * Input returns, line by line. Houses asks the server directly for the listings near the test
 * position, so the assertions compare the screen with whatever data the server holds rather than
 * with fixed names. Lines and MapLine turn a screen into trimmed lines and pick its one map line.
 * Houses posts to Consts.HOST_01 itself, so TestServer.EnsureStarted must run before it.
 */
extern alias formshost;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;
using Xamarin.Forms.Maps;
using Xunit;
using formshost::ixnefen.FormsHost;

namespace ixnefen.Tests
{
    /// <summary>The Forms app's jobs, run as the host program runs them, against the stand-in server.</summary>
    public class FormsAppTests
    {
        // Between two listings of the server's data, each within the pages' 500 m.
        const double Lat = 25.0296, Lon = 121.5402;

        /// <summary>
        /// Coordinates are written with the invariant culture, so a comma-decimal locale cannot
        /// turn 25.0296 into "25,0296" on the command line. Any page names, such as "ListPage",
        /// follow the two coordinates.
        /// </summary>
        static string[] Args(params string[] page)
        {
            return new[] { Lat.ToString(CultureInfo.InvariantCulture), Lon.ToString(CultureInfo.InvariantCulture) }.Concat(page).ToArray();
        }

        /// <summary>The server's answer to the pages' own query, for what the screen must show.</summary>
        static List<XElement> Houses()
        {
            // The coordinates go in with the invariant culture, as in Args. The distance of 500
            // and the sale and price conditions fix which listings come back.
            string query = "<query tag=\"23434567\"><name>GetObjectsByLoaction</name><conditions><condition name=\"latitude\">" + Lat.ToString(CultureInfo.InvariantCulture) + "</condition><condition name=\"longitude\">" + Lon.ToString(CultureInfo.InvariantCulture) + "</condition><condition name=\"distance\">500</condition><condition name=\"transactionType\">sale</condition><condition name=\"priceStart\">0</condition><condition name=\"priceEnd\">不拘</condition></conditions></query>";
            var form = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("param1", query) });
            // Sends the query as form field param1 and blocks on Result. If nothing listens at
            // Consts.HOST_01, the error comes out wrapped in an AggregateException.
            string xml = new HttpClient().PostAsync(Consts.HOST_01, form).Result.Content.ReadAsStringAsync().Result;
            // An answer without objects/object elements yields an empty list, which the next
            // assertion rejects.
            List<XElement> houses = XDocument.Parse(xml).Root.Elements("objects").Elements("object").ToList();
            // With two or more houses, the count, pin and row checks cover more than a single
            // case.
            Assert.True(houses.Count >= 2, "the data should hold two houses near the test position");
            return houses;
        }

        static string[] Lines(string screen)
        {
            // Trimming each piece drops indentation and any '\r' left by "\r\n" line ends, so the
            // exact-match Contains checks see bare text.
            return screen.Split('\n').Select(l => l.Trim()).ToArray();
        }

        static string MapLine(string screen)
        {
            // Single throws when no line, or more than one line, starts with "Map ", so every
            // caller also checks that exactly one map is shown.
            return Lines(screen).Single(l => l.StartsWith("Map "));
        }

        [Fact]
        public void StartShowsTheMenuAndTheMapWithAPinPerHouse()
        {
            TestServer.EnsureStarted();
            List<XElement> houses = Houses();

            string screen = Host.Start(Args()).Screen();

            // The menu text is compared verbatim, in this order.
            string[] menu = { "安居不動產", "特價專區", "我的最愛", "即時訊息", "看屋小工具", "成交行情", "新售物件推播", "房貸試算" };
            // Index i pairs with image number i + 1 through string concatenation: i = 0 gives
            // "button01_off.png" and i = 7 gives "button08_off.png".
            for (int i = 0; i < menu.Length; i++)
                Assert.Contains("[" + i + "] " + menu[i] + " button0" + (i + 1) + "_off.png", Lines(screen));
            Assert.Contains("Flyout (hidden) Menu", Lines(screen));
            Assert.Contains("Title 示範不動產", Lines(screen));
            // Exact equality: the start position is shown with six decimals, the radius is 0.30
            // km, and the pin count must equal the number of houses the server returned.
            Assert.Equal("Map centre 25.029600,121.540200 radius 0.30 km, " + houses.Count + " pins", MapLine(screen));
            // Each pin carries the house name and its coordinates re-printed with six decimals, so
            // a latitude of "25.03" must appear as 25.030000.
            foreach (XElement h in houses)
                Assert.Contains("Pin " + h.Element("name").Value + " at " + double.Parse(h.Element("latitude").Value, CultureInfo.InvariantCulture).ToString("0.000000", CultureInfo.InvariantCulture) + "," + double.Parse(h.Element("longitude").Value, CultureInfo.InvariantCulture).ToString("0.000000", CultureInfo.InvariantCulture), Lines(screen));
        }

        [Fact]
        public void EachMenuItemReplacesTheDetailAndClosesTheFlyout()
        {
            TestServer.EnsureStarted();
            Host host = Host.Start(Args());

            // Each item is chosen twice in a row, so the NotSame check below shows that even
            // picking the page already shown builds a new one.
            foreach (int item in new[] { 1, 1, 0, 0 })
            {
                object before = host.CurrentPage();
                string screen = host.Input("menu " + item);

                Assert.NotSame(before, host.CurrentPage());
                Assert.Contains("Flyout (hidden) Menu", Lines(screen));
                // Item 0 brings the map back at the start position with 0.30 km, while item 1
                // shows a page holding the label "Hello ContentPage".
                if (item == 0)
                    Assert.StartsWith("Map centre 25.029600,121.540200 radius 0.30 km", MapLine(screen));
                else
                    Assert.Contains("Label Hello ContentPage", Lines(screen));
            }
        }

        [Fact]
        public void PanningFartherThanAThousandthOfADegreeRecentresAtThreeHundredMetres()
        {
            TestServer.EnsureStarted();
            Host host = Host.Start(Args());
            // 25.0316 lies 0.002° from the start latitude, more than a thousandth, so the map
            // recentres there before the zoom is widened to 1 km.
            host.Input("move 25.0316 121.5402");
            // The user zooms out where the map is; a later small pan keeps that zoom.
            ((MapPage)host.CurrentPage()).map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(25.0316, 121.5402), Distance.FromKilometers(1)));

            // Each coordinate moves 0.0005° from 25.0316,121.5402, under a thousandth, so the
            // centre follows the pan but the 1.00 km radius stays.
            Assert.StartsWith("Map centre 25.032100,121.540700 radius 1.00 km", MapLine(host.Input("move 25.0321 121.5407")));
            // 25.0328 is only 0.0007° from the previous pan but 0.0012° from 25.0316, where the
            // map last recentred. The expected reset to 0.30 km therefore shows that the distance
            // is measured from that recentre point.
            Assert.StartsWith("Map centre 25.032800,121.540700 radius 0.30 km", MapLine(host.Input("move 25.0328 121.5407")));
        }

        [Fact]
        public void ListPageShowsEveryHouseWithItsEightFields()
        {
            TestServer.EnsureStarted();
            List<XElement> houses = Houses();

            string[] screen = Lines(Host.Start(Args("ListPage")).Screen());

            // One Image line per house: a missing or doubled thumbnail changes this count.
            Assert.Equal(houses.Count, screen.Count(l => l.StartsWith("Image ")));
            foreach (XElement h in houses)
            {
                int at = System.Array.IndexOf(screen, "Label " + h.Element("name").Value);
                string[] fields = new[] { "totalPrice", "floorSpace", "layout", "address", "longitude", "latitude" }.Select(f => "Label " + h.Element(f).Value).ToArray();
                // The expected block is eight lines, starting one line before the name. It holds
                // the thumbnail (printed through System.Uri, as the screen normalises it), the
                // name, then the six fields in the order listed above.
                Assert.Equal(new[] { "Image " + new System.Uri(h.Element("thumbnail").Value), screen[at] }.Concat(fields), screen.Skip(at - 1).Take(8));
            }
        }

        [Fact]
        public void MainViewXamlShowsARowPerHouse()
        {
            TestServer.EnsureStarted();
            List<XElement> houses = Houses();

            string[] screen = Lines(Host.Start(Args("MainViewXaml")).Screen());

            for (int i = 0; i < houses.Count; i++)
            {
                XElement h = houses[i];
                // The row index is the house's place in the server's answer, so the page must keep
                // that order. Each row also shows the raw thumbnail text, not the Uri form.
                Assert.Contains("[" + i + "] " + h.Element("name").Value + " " + h.Element("totalPrice").Value + " 建坪" + h.Element("floorSpace").Value + "坪 |" + h.Element("layout").Value + " " + h.Element("address").Value + " " + h.Element("thumbnail").Value, screen);
                Assert.Contains("Image " + new System.Uri(h.Element("thumbnail").Value), screen);
            }
            // The check runs over the joined text, so any "[n]" beyond the last house fails it.
            // With two houses, "[2]" must not appear anywhere.
            Assert.DoesNotContain("[" + houses.Count + "]", string.Join("\n", screen));
        }
    }
}
