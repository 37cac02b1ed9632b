/*
 * Calls Worker.DoWork directly, which asks the server at Consts.HOST_01 for houses near a position
 * and adds pins to its CustomMap. The tests cover pins that are independent of the locale, the
 * list of names that addString keeps with its trim, a house whose coordinate cannot be parsed, and
 * a host that cannot start because nothing answers. Two tests overwrite the static Consts.HOST_01
 * and set it back in finally, because the other tests read the same field. Platform.Init runs
 * before any CustomMap is built.
 */
extern alias formshost;
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using Xunit;
using ixnefen.Controls;
using formshost::ixnefen.FormsHost;

namespace ixnefen.Tests
{
    /// <summary>The branches and error paths that the map page's pins rest on (Worker).</summary>
    public class FormsWorkerTests
    {
        const double Lat = 25.0296, Lon = 121.5402;

        /// <summary>
        /// Binding to port 0 makes the OS pick an unused port. The probe is stopped at once, so the
        /// number can be given to a listener or used as an address where nothing answers.
        /// </summary>
        static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>Runs f as on a device whose locale writes a decimal comma.</summary>
        static T InCommaDecimalLocale<T>(Func<T> f)
        {
            // The caller's culture is saved so that finally can restore it, even when f throws,
            // and later tests on this thread keep their locale.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes 25.0296 as "25,0296", so any culture-dependent parse or format inside f
            // would show up as shifted positions.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                return f();
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ANameIsPinnedOnceUntilTheListDropsItPast150()
        {
            TestServer.EnsureStarted();
            Platform.Init();
            Worker worker = new Worker { map = new CustomMap() };
            worker.DoWork(Lat, Lon);
            int houses = worker.map.Pins.Count;
            Assert.True(houses >= 2);
            // The pins under de-DE must sit at exactly the same positions as under the default
            // culture.
            Worker inCommaLocale = InCommaDecimalLocale(() => { Worker w = new Worker { map = new CustomMap() }; w.DoWork(Lat, Lon); return w; });
            Assert.Equal(worker.map.Pins.Select(p => p.Position), inCommaLocale.map.Pins.Select(p => p.Position));

            // The list now holds the houses' names followed by n0..n159, that is houses + 160
            // names.
            for (int i = 0; i < 160; i++)
                worker.addString("n" + i);
            // The houses' names are still in the list when the houses are checked, so the trim
            // that follows keeps only n10..n159, the newest 150.
            worker.DoWork(Lat, Lon);

            // Nothing new was pinned; the trim then dropped the houses' names and n0..n9.
            Assert.Equal(houses, worker.map.Pins.Count);
            // addString answers true for a name it still holds (n10 survived the trim) and false
            // for one the trim dropped (n9).
            Assert.True(worker.addString("n10"));
            Assert.False(worker.addString("n9"));
            worker.DoWork(Lat, Lon);
            // The houses' names were trimmed away, so every house is pinned again beside its old
            // pin, doubling the count.
            Assert.Equal(2 * houses, worker.map.Pins.Count);
        }

        [Fact]
        public void AHouseWithABadCoordinateStopsTheRestAndTheMapMove()
        {
            Platform.Init();
            string prefix = "http://127.0.0.1:" + FreePort() + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            // Only the first request is answered: one UTF-8 body with three objects, the middle
            // one with a longitude that is not a number.
            listener.GetContextAsync().ContinueWith(t =>
            {
                byte[] body = Encoding.UTF8.GetBytes("<result><objects>" +
                    "<object><name>甲</name><longitude>121.5402</longitude><latitude>25.0296</latitude></object>" +
                    "<object><name>乙</name><longitude>東經121度</longitude><latitude>25.0297</latitude></object>" +
                    "<object><name>丙</name><longitude>121.5403</longitude><latitude>25.0298</latitude></object>" +
                    "</objects></result>");
                t.Result.Response.OutputStream.Write(body, 0, body.Length);
                t.Result.Response.Close();
            });
            // The static address is saved so that finally can put it back for the tests that run
            // afterwards.
            string host = Consts.HOST_01;
            try
            {
                Consts.HOST_01 = prefix;
                Worker worker = new Worker { map = new CustomMap() };

                // The FormatException from the second house leaves DoWork uncaught.
                Assert.Throws<FormatException>(() => worker.DoWork(Lat, Lon));
                // Houses are pinned in order as they are read: 甲 comes before the bad entry, and 丙
                // after it is never reached.
                Assert.Equal("甲", Assert.Single(worker.map.Pins).Label);
                // VisibleRegion stays null, which shows that the map is moved only after every
                // house has been pinned.
                Assert.Null(worker.map.VisibleRegion);
            }
            finally
            {
                Consts.HOST_01 = host;
                listener.Close();
            }
        }

        [Fact]
        public void TheAppDoesNotStartWhenTheServerIsDown()
        {
            TestServer.EnsureStarted();
            try
            {
                Consts.HOST_01 = "http://127.0.0.1:" + FreePort() + "/";

                // The connection failure comes out as an AggregateException, the way a task's
                // Result or Wait wraps errors. GetBaseException digs down to the innermost
                // HttpRequestException.
                AggregateException e = Assert.Throws<AggregateException>(() => Host.Start(new[] { "25.0296", "121.5402" }));
                Assert.IsType<HttpRequestException>(e.GetBaseException());
            }
            finally
            {
                TestServer.EnsureStarted();
            }
        }
    }
}
