/*
 * Drives the app host through the assessment flow on a record's Surveys tab, then checks the
 * result in the fixture's API store and in the device's SQLite table. Each test reaches the tab
 * with OnSurveyTab, which signs in and taps through to it. Most tests then start an instance with
 * NewAssessment, which first asserts that the record has no assessments yet. ServerInstance and
 * LocalInstance each demand exactly one matching row by ModuleContentId, so a duplicate on either
 * side fails the test instead of being passed over. The store is shared by the whole class, so
 * every count is filtered per ModuleContentId.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using TelviVo.AndroidHost;
using TelviVo.SQLiteAccess.Repository;
using Xunit;
using static TelviVo.Tests.Jobs;

namespace TelviVo.Tests
{
    /// <summary>
    /// Job 11 (assessments), typed on a record's survey tab and the assessment pages through the host.
    /// </summary>
    public class AssessmentJobTests : IClassFixture<ApiServerFixture>
    {
        /// <summary>
        /// xUnit's IClassFixture shares one fixture across the class, so its store also carries
        /// data written by the other tests here.
        /// </summary>
        readonly ApiServerFixture _fixture;

        public AssessmentJobTests(ApiServerFixture fixture) => _fixture = fixture;

        /// <summary>
        /// Assert.Single returns the row and enforces the rule: zero or several server instances
        /// with this ModuleContentId fail the test.
        /// </summary>
        JObject ServerInstance(int moduleContentId) =>
            Assert.Single(_fixture.Store.Data.AssessmentInstances, i => (int)i["ModuleContentId"] == moduleContentId);

        /// <summary>
        /// Reads the device's SQLite through the static SQLiteDatabaseBase.Database connection, and
        /// ToList materialises the query so Assert.Single can count the rows.
        /// </summary>
        static TelviVo.SQLiteAccess.Tables.AssessmentInstance LocalInstance(int moduleContentId) =>
            Assert.Single(SQLiteDatabaseBase.Database.Table<TelviVo.SQLiteAccess.Tables.AssessmentInstance>().Where(i => i.ModuleContentId == moduleContentId).ToList());

        /// <summary>Signed in, on the survey tab of a location.</summary>
        static Host OnSurveyTab(string record)
        {
            var host = SignedIn();
            host.Run("wait");
            Tap(host, $"\"{record}\"");
            host.Run("wait");
            Tap(host, "Tab \"Surveys\"");
            // The wait's screen must no longer show the loading text; the taps that follow would
            // otherwise land on a page that is still filling in.
            Assert.DoesNotContain("Loading Assessments", host.Run("wait"));
            return host;
        }

        static string NewAssessment(Host host)
        {
            // Tapping the row whose count is 0 must raise the no-assessments alert, and the
            // new-assessment action is reached from that alert.
            Assert.Contains("-- alert \"No Assessments Found\"", Tap(host, "Annual Site Review | 0"));
            Tap(host, "+ New Assessment");
            // Returns the screen after the wait so callers can check the new instance's landing
            // page.
            return host.Run("wait");
        }

        [Fact]
        public void AddAnswerAndCompleteAnAssessment()
        {
            var host = OnSurveyTab("Harbor Office");

            var screen = NewAssessment(host);
            Assert.StartsWith("== AssessmentInstanceLandingPage \"Take Assessment: Annual Site Review\"", screen);
            Assert.Contains("MultiLineLabel \"New\"", screen);
            // Each regex ties a survey grid to the label on the line just before it; \[\d+\]
            // matches the element number whatever its value.
            Assert.Matches("Label \"AHU-01\"\n\\[\\d+\\] Grid \"Survey: \\| Equipment Check", screen);
            Assert.Matches("Label \"Harbor Office\"\n\\[\\d+\\] Grid \"Survey: \\| Site Inspection", screen);
            // Opened and left first, the survey answered next is the one the assessment holds.
            Tap(host, "Site Inspection");
            host.Run("wait");
            host.Run("back");
            host.Run("wait");
            // The answered survey's row must now carry a Modified entry.
            Assert.Contains("Site Inspection | Modified: | ", AnswerInAssessment(host, "Site Inspection", "General", "Sunny"));

            // Leaving an instance that can be completed prompts for completion. Ok completes it,
            // and the card's count moves from 0 to 1.
            Assert.Contains("You are able to complete this Assessment", host.Run("back"));
            Tap(host, "Ok");
            Assert.Contains("Annual Site Review | 1", host.Run("wait"));
            // The server must hold one completed instance with its completing user, plus a survey
            // instance linked to it by AssessmentInstanceId with SurveyId 101.
            var instance = ServerInstance(1001);
            Assert.Equal(51, (int)instance["AssessmentId"]);
            Assert.NotNull((string)instance["Completed"]);
            Assert.Equal(12, (int)instance["CompletedByUserId"]);
            Assert.Contains(_fixture.Store.Data.SurveyInstances, s => (int?)s["AssessmentInstanceId"] == (int)instance["AssessmentInstanceId"] && (int)s["SurveyId"] == 101);
            // The device keeps the instance once, completed as the server holds it.
            var local = LocalInstance(1001);
            Assert.Equal((int)instance["AssessmentInstanceId"], local.AssessmentInstanceId);
            Assert.NotNull(local.Completed);
        }

        [Fact]
        public void InstancesShowTheirStatusAreListedNewestFirstAndAStartedSurveyHoldsCompletionBack()
        {
            var host = OnSurveyTab("North Depot");

            // The seed's instances on this record: one still open, one completed.
            Tap(host, "Annual Site Review | 2");
            host.Run("wait");
            // Rows are tapped by the date text they show: the first is the open instance and the
            // second the completed one.
            Tap(host, "05/10/2024");
            var screen = host.Run("wait");
            Assert.Contains("[4] MultiLineLabel \"Active\"", screen);
            Assert.Contains("Label \"GEN-02\"", screen);
            // Backing out of an open instance asks to complete it. Cancel keeps it open, so the
            // server count checked at the end stays at two.
            Assert.Contains("You are able to complete this Assessment", host.Run("back"));
            Tap(host, "Cancel");
            Tap(host, "05/02/2024");
            Assert.Contains("[4] MultiLineLabel \"Completed\"", host.Run("wait"));
            // A completed instance raises no prompt on leaving.
            Assert.DoesNotContain("-- alert", host.Run("back"));

            Tap(host, "SEE MORE");
            screen = host.Run("wait");
            Assert.StartsWith("== AssessmentInstancesListPage \"Annual Site Review\"", screen);
            // (.*\n)* lets any lines sit between the two rows, so the pattern fixes only their
            // order, which is newest first by default.
            Assert.Matches("05/10/2024[^\n]*Anna Berg\"[^\n]*\n(.*\n)*.*05/02/2024[^\n]*Ben Okafor", screen);
            Tap(host, "ic_swap_vert");
            Tap(host, "Last Modified (ascending)");
            Assert.Matches("05/02/2024[^\n]*Ben Okafor\"[^\n]*\n(.*\n)*.*05/10/2024[^\n]*Anna Berg", host.Run("wait"));

            // A survey started and left with nothing answered keeps a new assessment from completing.
            Tap(host, "plus_fab.png");
            Assert.Contains("[4] MultiLineLabel \"New\"", host.Run("wait"));
            Tap(host, "Site Inspection");
            host.Run("wait");
            host.Run("back");
            Assert.Contains("StackLayout \"Complete\" (disabled)", host.Run("wait"));
            Assert.DoesNotContain("-- alert", host.Run("back"));
            // Leaving without completing raises no alert, and the server still holds only the two
            // seeded instances for this record.
            Assert.Equal(2, _fixture.Store.Data.AssessmentInstances.Count(i => (int)i["ModuleContentId"] == 1002));
        }

        [Fact]
        public void CompletedOnlineItIsCreatedCompletedOfflineItIsKeptAndSentAtTheNextSync()
        {
            var host = OnSurveyTab("East Warehouse");
            NewAssessment(host);
            // Completing at once, with no survey answered, is allowed after a confirmation.
            Assert.Contains("Are you sure you want to complete this Assessment?", Tap(host, "StackLayout \"Complete\""));
            Tap(host, "Ok");
            Assert.Contains("Annual Site Review | 1", host.Run("wait"));
            Assert.NotNull((string)ServerInstance(1003)["Completed"]);

            Tap(host, "Annual Site Review | 1");
            host.Run("wait");
            // ic_add_circle starts a second instance on the same record before the network is cut.
            Tap(host, "ic_add_circle");
            host.Run("wait");
            host.Run("network off");
            Tap(host, "StackLayout \"Complete\"");
            Tap(host, "Ok");
            host.Run("wait");
            var local = LocalInstance(1003);
            // Offline, the local row keeps AssessmentInstanceId 0 and DoSync true to mark it as
            // unsent, and the server still has only the first instance.
            Assert.Equal(0, local.AssessmentInstanceId);
            Assert.True(local.DoSync);
            Assert.NotNull(local.Completed);
            Assert.Single(_fixture.Store.Data.AssessmentInstances, i => (int)i["ModuleContentId"] == 1003);

            host.Run("network on");
            host.Run("wait");
            // Last takes the newest server row for this ModuleContentId, which is the one the sync
            // sent.
            var sent = _fixture.Store.Data.AssessmentInstances.Where(i => (int)i["ModuleContentId"] == 1003).Last();
            Assert.NotNull((string)sent["Completed"]);
            Assert.Equal(12, (int)sent["CompletedByUserId"]);
            local = LocalInstance(1003);
            // After the sync, the local row carries the server's id and DoSync is cleared.
            Assert.Equal((int)sent["AssessmentInstanceId"], local.AssessmentInstanceId);
            Assert.False(local.DoSync);
        }
    }
}
