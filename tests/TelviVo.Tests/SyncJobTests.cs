/*
 * Tests feedback, bookmarks and visits, survey and assessment uploads, error logging, and the
 * token refresh. Each action goes through the host and is checked against the fake server's store
 * and the local SQLite tables. Sent reads the store under a lock on the Store object.
 * AssertQueuedOfflineUntilTheSync checks the shared pattern: what is done offline is held locally,
 * not sent, and when the network returns the sync sends it exactly once and empties the local
 * queue. Local tables are read through a new UoW, always on the platform thread through Invoke.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using TelviVo.AndroidHost;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Tables;
using Xunit;
using static TelviVo.Tests.Jobs;

namespace TelviVo.Tests
{
    /// <summary>
    /// Jobs 5, 12 and 13: sync (upload of what was queued offline, download), send feedback, error logging and the
    /// token refresh on a 401, typed on the app's pages through the host.
    /// </summary>
    public class SyncJobTests : IClassFixture<ApiServerFixture>
    {
        readonly ApiServerFixture _fixture;

        public SyncJobTests(ApiServerFixture fixture) => _fixture = fixture;

        /// <summary>
        /// Each use builds a new UoW.
        /// </summary>
        static SQLiteAccess.UoW.UoW SqlUoW => new SQLiteAccess.UoW.UoW();

        /// <summary>
        /// Takes records from the chosen store list, such as Feedback or Logs, whose serialized
        /// JSON contains the text. It locks the Store so the reads are serialized with other code
        /// that locks the same object.
        /// </summary>
        JObject[] Sent(Func<ApiServer.Seed, List<JObject>> list, string text)
        {
            lock (_fixture.Store)
                return list(_fixture.Store.Data).Where(r => r.ToString().Contains(text)).ToArray();
        }

        /// <summary>
        /// What is done offline waits in a SQLite table, not on the server, and goes up at the sync the network's return starts.
        /// </summary>
        void AssertQueuedOfflineUntilTheSync(Host host, Action offline, Func<IEnumerable<string>> queued, Func<ApiServer.Seed, List<JObject>> list, string text)
        {
            host.Run("network off");
            offline();
            // queued runs on the platform thread. At least one locally queued entry holds the
            // text, and the server has no record of it yet.
            Assert.Contains(host.Platform.Invoke(queued), data => data.Contains(text));
            Assert.Empty(Sent(list, text));

            // When the network comes back, the wait lets the sync run. Exactly one copy reaching
            // the server and an empty queue show that nothing is sent twice and nothing is left
            // behind.
            host.Run("network on");
            host.Run("wait");
            Assert.Single(Sent(list, text));
            Assert.Empty(host.Platform.Invoke(queued));
        }

        [Fact]
        public void FeedbackIsSentOnlineAndQueuedOfflineUntilTheNextSync()
        {
            var host = SignedIn();

            Tap(host, "Send Feedback");
            // Sending with an empty editor gives an alert instead of sending.
            Assert.Contains("-- alert \"Unable to Send Feedback\"", Tap(host, "\"Send\""));
            Tap(host, "Ok");
            Type(host, "CustomEditor", "Pins overlap online");
            // Cancel with typed text asks for confirmation. Choosing Cancel in that alert keeps
            // the page and the text, and the next Send sends it.
            Assert.Contains("Changes will be lost, continue?", Tap(host, "\"Cancel\""));
            Tap(host, "AlertButton \"Cancel\"");
            Tap(host, "\"Send\"");
            Assert.Contains("-- alert \"Feedback Sent\"", host.Run("wait"));
            Tap(host, "Ok");
            var sent = Sent(d => d.Feedback, "Pins overlap online").Single();
            Assert.Equal("Northwind Facilities SiteTools Feedback", (string)sent["Subject"]);
            // The feedback body is an HTML table with the signed-in user's name, email address and
            // company.
            Assert.Contains("<td>Ben Okafor</td></tr><tr><td>Email Address</td><td>ben@example.com</td></tr><tr><td>Company</td><td>Northwind Facilities</td>", (string)sent["Body"]);

            AssertQueuedOfflineUntilTheSync(host, () =>
            {
                Tap(host, "Send Feedback");
                Type(host, "CustomEditor", "Pins overlap offline");
                Tap(host, "\"Send\"");
                Assert.Contains("-- alert \"Feedback Not Sent\"", host.Run("wait"));
            }, () => SqlUoW.Feedbacks.GetAll<Feedback>().Select(f => f.Data), d => d.Feedback, "Pins overlap offline");
        }

        [Fact]
        public void BookmarksAndVisitsMadeOfflineGoUpAtTheSyncAndTheSyncDownloadsAgain()
        {
            var host = SignedIn();
            // Opens the place, checks the star icon before the tap, taps the BoxView to toggle it,
            // checks the icon after, and goes back. North Depot goes from starred to unstarred,
            // and East Warehouse goes the other way.
            void ToggleStar(string place, string before, string after)
            {
                Tap(host, "StackLayout \"" + place + "\"");
                Assert.Contains(before + " | Name | " + place, host.Run("wait"));
                Tap(host, "BoxView");
                Assert.Contains(after + " | Name | " + place, host.Run("wait"));
                host.Run("back");
            }

            host.Run("network off");
            // A manual sync with the network off fails with an alert.
            Assert.Contains("-- alert \"Unable to Synchronize Data\"", Tap(host, "| Sync"));
            Tap(host, "Ok");
            ToggleStar("North Depot", "ic_star", "ic_star_border");
            ToggleStar("East Warehouse", "ic_star_border", "ic_star");

            host.Run("network on");
            host.Run("wait");
            lock (_fixture.Store)
            {
                var data = _fixture.Store.Data;
                // After the sync, user group 12 has exactly one bookmark on the server, module
                // content 1003.
                Assert.Equal(new[] { 1003 }, data.Bookmarks.Where(b => (int)b["UserGroupId"] == 12).Select(b => (int)b["ModuleContentId"]));
                Assert.Contains(data.RecentModuleContents, r => (int)r["UserGroupId"] == 12 && (int)r["ModuleContentId"] == 1003);
            }

            // A manual sync, confirmed with Yes, must move the stored last sync date later than
            // the value read here.
            var lastSync = host.Platform.Invoke(() => SqlUoW.Users.GetLastSyncDateForUser());
            Assert.Contains("The last successful sync was performed on", Tap(host, "| Sync"));
            Tap(host, "Yes");
            AssertLanded(host.Run("wait"));
            Assert.True(host.Platform.Invoke(() => SqlUoW.Users.GetLastSyncDateForUser()) > lastSync);
        }

        [Fact]
        public void ACompletedSurveyWithAPictureAndAnAssessmentWithItsSurveyTakenOfflineGoUpAtTheSync()
        {
            // Writes a small PNG into a new data directory and sets TELVIVO_PICTURE to its path
            // before SignedIn starts the host.
            var photo = Path.Combine(Directory.CreateDirectory(NewDataDir()).FullName, "photo.png");
            File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC"));
            Environment.SetEnvironmentVariable("TELVIVO_PICTURE", photo);
            var host = SignedIn();
            Tap(host, "\"North Depot\"");
            host.Run("wait");
            Tap(host, "Tab \"Surveys\"");
            host.Run("wait");

            host.Run("network off");
            Tap(host, "Site Inspection");
            Tap(host, "+ New Survey");
            host.Run("wait");
            Tap(host, "General");
            host.Run("wait");
            Type(host, "Answer Here Text", "Rainy");
            Tap(host, "Button \"Done\"");
            host.Run("wait");
            Tap(host, "Evidence");
            host.Run("wait");
            Tap(host, "Take Picture");
            Tap(host, "Button \"Done\"");
            host.Run("wait");
            Tap(host, "StackLayout \"Complete\"");
            Tap(host, "AlertButton \"Complete\"");
            host.Run("wait");

            // Opens the assessment row and adds an instance with the add button. Going back after
            // answering offers completion, which Ok accepts.
            Tap(host, "Annual Site Review | 2");
            host.Run("wait");
            Tap(host, "ic_add_circle");
            host.Run("wait");
            AnswerInAssessment(host, "Equipment Check", "Check", "Belt worn");
            Assert.Contains("You are able to complete this Assessment", host.Run("back"));
            Tap(host, "AlertButton \"Ok\"");
            host.Run("wait");
            // Taken offline, neither instance has reached the server (the seed's one is on Harbor Office).
            var data = _fixture.Store.Data;
            lock (_fixture.Store)
                Assert.DoesNotContain(data.SurveyInstances, s => (int)s["ModuleContentId"] != 1001);

            host.Run("network on");
            host.Run("wait");
            lock (_fixture.Store)
            {
                // Exactly one instance is on module content 1002: survey 101, completed, with the
                // text answer "Rainy". Its document answer for master question 14 holds the id of
                // the only uploaded document, so the picture went up and is linked.
                var survey = Assert.Single(data.SurveyInstances, s => (int)s["ModuleContentId"] == 1002);
                Assert.Equal(101, (int)survey["SurveyId"]);
                Assert.NotNull((string)survey["Completed"]);
                Assert.Equal("Rainy", (string)survey.SelectToken("AnswerContents[*].AnswerContentVarchars[0].Value"));
                Assert.Equal((int)Assert.Single(data.Documents)["DocumentId"], (int)survey.SelectToken("AnswerContents[?(@.MasterQuestionId == 14)].AnswerContentDocuments[0].Value"));

                // The instance of survey 201 is tied by AssessmentInstanceId to a completed
                // assessment on module content 1002.
                var inAssessment = Assert.Single(data.SurveyInstances, s => (int)s["SurveyId"] == 201);
                var assessment = Assert.Single(data.AssessmentInstances, i => (int)i["AssessmentInstanceId"] == (int?)inAssessment["AssessmentInstanceId"]);
                Assert.Equal(1002, (int)assessment["ModuleContentId"]);
                Assert.NotNull((string)assessment["Completed"]);
                Assert.Equal("Belt worn", (string)inAssessment.SelectToken("AnswerContents[*].AnswerContentVarchars[0].Value"));
            }
        }

        [Fact]
        public void ErrorsAreLoggedToTheServerOnlineAndQueuedOfflineUntilTheNextSync()
        {
            var host = SignedIn();
            // Logs a message with an exception through the DataAccess UoW on the platform thread.
            // The 0 is only there to give Invoke a return value.
            void LogError(string message) => host.Platform.Invoke(() =>
            {
                new DataAccess.UoW.UoW().Logs.LogMessage(new LogDTO { Message = message, Ex = new InvalidOperationException("boom") });
                return 0;
            });

            LogError("Logged online");
            host.Run("wait");
            var logged = Sent(d => d.Logs, "Logged online").Single();
            // The server message is prefixed with user, company and operating system details, and
            // is sent with EventId 101.
            Assert.Contains("User - Ben Okafor:12 : Company - Northwind Facilities : Operating System - Android : Error - Logged online", (string)logged["Message"]);
            Assert.Equal(101, (int)logged["EventId"]);

            // Offline, the log entry waits in the local Logs table until the sync.
            AssertQueuedOfflineUntilTheSync(host, () => LogError("Logged offline"), () => SqlUoW.Logs.GetAll<Log>().Select(l => l.Data), d => d.Logs, "Logged offline");
        }

        [Fact]
        public void ACallAnsweredUnauthorizedRefreshesTheTokenAndIsRepeatedOnce()
        {
            // The server's tokens expire soon after sign in; the refreshed one lasts.
            _fixture.Store.TokenLife = TimeSpan.FromSeconds(3);
            var host = SignedIn();
            // Restored after sign in, so only the first token has the 3-second life.
            _fixture.Store.TokenLife = TimeSpan.FromMinutes(30);
            var expired = host.Platform.Invoke(() => SqlUoW.Sessions.BearerToken);
            var properties = host.Platform.Invoke(() => Xamarin.Forms.Application.Current.Properties);
            // LastRefreshTime may be missing before any refresh, in which case DateTime.MinValue
            // is the baseline.
            var refreshed = properties.TryGetValue("LastRefreshTime", out var time) ? (DateTime)time : DateTime.MinValue;
            // Waiting 3 seconds puts the sign-in token past its 3-second life, so the feedback
            // call below is answered unauthorized.
            System.Threading.Thread.Sleep(3000);

            Tap(host, "Send Feedback");
            Type(host, "CustomEditor", "Sent with an expired token");
            Tap(host, "\"Send\"");

            Assert.Contains("-- alert \"Feedback Sent\"", host.Run("wait"));
            Assert.Single(Sent(d => d.Feedback, "Sent with an expired token"));
            // The feedback arrived once, the stored bearer token changed, and LastRefreshTime
            // moved later, so the refresh happened and the call was repeated.
            Assert.NotEqual(expired, host.Platform.Invoke(() => SqlUoW.Sessions.BearerToken));
            Assert.True((DateTime)properties["LastRefreshTime"] > refreshed);
        }
    }
}
