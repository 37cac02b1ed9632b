/*
 * Drives request methods of the shared ASRequestManager into failure and checks that each one
 * posts its failure message. The failures come from three sources: a host redirected to a path
 * answering 404, a 200 reply whose body reports failure, and an address where nothing listens.
 * Fails subscribes before sending and waits up to 10 seconds, so a test passes only when that
 * exact message arrives.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xunit;

namespace ixnefen.Tests
{
    /// <summary>A non-success HTTP status, no server or a failure status gives the _FAILED/_ERR message.</summary>
    public class ServerErrorTests : IDisposable
    {
        readonly ASRequestManager rm = ASRequestManager.Instance();

        /// <summary>
        /// The constructor resets the condition so that filters left by an earlier test don't shape
        /// these requests.
        /// </summary>
        public ServerErrorTests()
        {
            TestServer.EnsureStarted();
            rm.mCondition = new ASCondition();
        }

        /// <summary>
        /// xUnit calls Dispose after each test. The tests here redirect Consts.HOST_01,
        /// Consts.BASE_URL_STRING or the local setting, and EnsureStarted is run again once the
        /// test is done.
        /// </summary>
        public void Dispose()
        {
            TestServer.EnsureStarted();
        }

        /// <summary>
        /// The subscription is made before send runs, so a failure posted while send is still on
        /// the stack is not missed. Disposing the inbox drops the subscription so later tests don't
        /// receive the message.
        /// </summary>
        static void Fails(string message, Action send)
        {
            using (MessageInbox inbox = new MessageInbox())
            {
                Task<bool> failed = inbox.On(message);
                send();
                MessageInbox.Wait(failed);
            }
        }

        // Each XML query path, with the query host answering 404.
        [Theory]
        [InlineData("houses")]
        [InlineData("transacted")]
        [InlineData("stores")]
        [InlineData("livingAreas")]
        [InlineData("notifyList")]
        [InlineData("notifyDetail")]
        [InlineData("detail")]
        public void XmlQueryAnswered404GivesHousesFailed(string query)
        {
            Consts.HOST_01 = TestServer.Address + "/nowhere";
            // The table is built on each run, and only the chosen action is invoked; all seven
            // calls expect the same N_GET_HOUSES_FAILED.
            Dictionary<string, Action> calls = new Dictionary<string, Action>
            {
                ["houses"] = () => rm.DoHbHouseRequest(),
                ["transacted"] = () => rm.DoTransactedRequest(),
                ["stores"] = () => rm.DoGetHbStoreRequest(25.03, 121.54, ""),
                ["livingAreas"] = () => rm.DoGetLivingAreaRequest("台北市", "大安區"),
                ["notifyList"] = () => rm.DoMsgListRequest("GetNotifyObjects", "device-1"),
                ["notifyDetail"] = () => rm.DoMsgDetailRequest("GetNotifyObjectDetail", "N001"),
                ["detail"] = () => rm.DoGetHouseDetailRequest("S001"),
            };

            Fails(Consts.N_GET_HOUSES_FAILED, calls[query]);
        }

        // Each JSON path, with the API answering 404.
        [Theory]
        [InlineData("getSettings")]
        [InlineData("setSettings")]
        [InlineData("userQuery")]
        [InlineData("setSubscribed")]
        [InlineData("getSubscribed")]
        [InlineData("cleanUnread")]
        [InlineData("activities")]
        [InlineData("version")]
        public void JsonRequestAnswered404GivesItsFailure(string call)
        {
            // A fresh uid keeps this run's user apart from any other user on the same server.
            Consts.BASE_URL_STRING = TestServer.Address + "/nowhere/";
            string uid = Guid.NewGuid().ToString();
            // Each entry pairs the message a call must fail with and the call itself, since the
            // JSON paths have distinct failure messages, unlike the XML ones.
            Dictionary<string, Tuple<string, Action>> calls = new Dictionary<string, Tuple<string, Action>>
            {
                ["getSettings"] = Tuple.Create<string, Action>(Consts.N_GET_SEARCH_SETTINGS_FAILED, () => rm.DoGetSettingsRequest(uid, "android")),
                ["setSettings"] = Tuple.Create<string, Action>(Consts.N_SET_SEARCH_SETTINGS_FAILED, () => rm.DoSetSettingsRequest(uid, "android", new ASSettings())),
                ["userQuery"] = Tuple.Create<string, Action>(Consts.N_SET_USER_QUERY_FAILED, () => rm.DoSetUserQueryRequest(uid, "android", "台北市", "大安區")),
                ["setSubscribed"] = Tuple.Create<string, Action>(Consts.N_SET_NOTIFICATION_SUBSCRIBED_ERR, () => rm.DoSetNotificationSubscribedRequest(uid, "android", true, true)),
                ["getSubscribed"] = Tuple.Create<string, Action>(Consts.N_GET_NOTIFICATION_SUBSCRIBED_ERR, () => rm.DoGetNotificationSubscribedRequest(uid, "android")),
                ["cleanUnread"] = Tuple.Create<string, Action>(Consts.N_CLEAN_SUBSCRIBE_UNREAD_ERR, () => rm.DoCleanSubscribeUnreadRequest(uid, "android", "all")),
                ["activities"] = Tuple.Create<string, Action>(Consts.N_GET_ACTIVIES_FAILED, () => rm.DoGetActivitiesRequest()),
                ["version"] = Tuple.Create<string, Action>(Consts.N_GET_GREATE_HOME_VERSION_FROM_GOOGLE_PLAY_STORE_FAILED, () => rm.DoGetIxneFenVersionFromGooglePlayStore("com.ixnefen.droid")),
            };

            Fails(calls[call].Item1, calls[call].Item2);
        }

        // The server answers 200 with a failure status (status 0, Result not "ok", no version).
        [Fact]
        public void FailureStatusGivesTheFailureMessage()
        {
            // The three calls run in turn, and each waits for its own message before the next
            // starts.
            Fails(Consts.N_CLEAN_SUBSCRIBE_UNREAD_ERR, () => rm.DoCleanSubscribeUnreadRequest("u", "android", "everything"));
            Fails(Consts.N_GET_GREATE_HOME_VERSION_FROM_GOOGLE_PLAY_STORE_FAILED, () => rm.DoGetIxneFenVersionFromGooglePlayStore("no.such.app"));
            Fails(Consts.N_GET_SUGGEST_OBJS_FAILED, () => rm.DoGetSuggestObjsRequest(new ASCondition { county = "" }));
        }

        // Nothing listens: the exception is caught and reported (the HTML list reports only this way).
        [Fact]
        public void NoServerGivesTheFailureMessage()
        {
            // LocalSetting.Apply points the manager at an address with no listener and passes
            // Consts.AES_KEY along.
            ixnefen.Stubs.LocalSetting.Apply("http://127.0.0.1:9", Consts.AES_KEY);

            Fails(Consts.N_GET_HOUSES_FAILED, () => rm.DoHbHouseRequest());
            Fails(Consts.N_GET_HOUSES_FAILED, () => rm.DoGetHbStoreRequest(25.03, 121.54, ""));
            Fails(Consts.N_GET_HOUSES_FAILED, () => rm.DoHTMLStringRequest(new List<string> { "S001" }));
            Fails(Consts.N_GET_SUGGEST_OBJS_FAILED, () => rm.DoGetSuggestObjsRequest(new ASCondition()));
            Fails(Consts.N_GET_GREATE_HOME_VERSION_FROM_APP_STORE_FAILED, () => rm.DoGetIxneFenVersionFromAppStore());
        }
    }
}
