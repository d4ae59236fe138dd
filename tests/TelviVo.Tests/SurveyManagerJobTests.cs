/*
 * Drives the app through a host to cover survey preview and the survey manager, checking both the
 * screens and what reached the server store or the local SQLite tables. An admin opens a module's
 * survey in preview, answers it and leaves, and no instance is kept on either side. A user who is
 * not an admin runs the side menu's preview command and gets a permission alert. The manager test
 * keeps one survey unsent, then uploads, opens and deletes it from the manager's list. xUnit's
 * IClassFixture gives all these tests one ApiServerFixture, so its server store is shared between
 * them.
 */
using System.Linq;
using TelviVo.SQLiteAccess.Repository;
using TelviVo.ViewModel;
using Xamarin.Forms;
using Xunit;
using static TelviVo.Tests.Jobs;

namespace TelviVo.Tests
{
    /// <summary>
    /// Job 10: preview surveys (an admin) and the survey manager, from the side menu through the host.
    /// </summary>
    public class SurveyManagerJobTests : IClassFixture<ApiServerFixture>
    {
        /// <summary>
        /// The shared server fixture; its Store holds what the server has received, and its Stop
        /// and Start switch the server off and on.
        /// </summary>
        readonly ApiServerFixture _fixture;

        public SurveyManagerJobTests(ApiServerFixture fixture) => _fixture = fixture;

        [Fact]
        public void AnAdminPreviewsTheModulesModifiedSurveysAndNothingIsKept()
        {
            // Starts a host on a directory from NewDataDir and signs in itself rather than using
            // SignedIn, because this test needs the admin account.
            var host = Start(NewDataDir());
            SignIn(host, "anna@example.com", "Passw0rd!");
            Tap(host, "Northwind Facilities");
            AssertLanded(host.Run("wait"));
            Tap(host, "| Preview Survey");
            // Until a survey is chosen in the picker, the preview page shows its empty message.
            Assert.Contains("No Surveys Found for Previewing", host.Run("wait"));
            // Number looks up the picker's number on the current screen, and the pick command
            // selects the entry at index 0.
            host.Run($"pick {Number(host, "BindablePicker")} 0");
            host.Run("wait");
            Tap(host, "StackLayout \"Safety Check\"");
            Assert.StartsWith("== QuestionGroupListPage \"Preview Survey - Safety Check\"", host.Run("wait"));
            Tap(host, "Safety");
            // The version being edited, with the question added since the survey was published.
            Assert.Contains("Is the lockout tag in place?", host.Run("wait"));
            host.Run($"pick {Number(host, "BindablePicker")} 1");
            Type(host, "Answer Here Text", "Guard loose");
            Tap(host, "Done");
            // The completion icon on the group's row shows that the answered group counts as done.
            Assert.Contains("\"Safety\" (survey_complete.png)", host.Run("wait"));
            Assert.StartsWith("== PreviewSurveyListPage", host.Run("back"));

            // Preview keeps nothing, so survey 39000 has no instance in the server store and none
            // in the local SurveyInstance table.
            Assert.DoesNotContain(_fixture.Store.Data.SurveyInstances, i => (int)i["SurveyId"] == 39000);
            Assert.Empty(SQLiteDatabaseBase.Database.Table<TelviVo.SQLiteAccess.Tables.SurveyInstance>().Where(i => i.SurveyId == 39000).ToList());
        }

        [Fact]
        public void PreviewIsForAdminsOnly()
        {
            var host = SignedIn();
            // Invoke runs the lambda on the platform thread and needs a return value, hence the 0.
            // The cast throws unless the main page is a MasterDetailPage whose master is bound to
            // a MasterPageVM.
            host.Platform.Invoke(() =>
            {
                ((MasterPageVM)((MasterDetailPage)Application.Current.MainPage).Master.BindingContext).PreviewSurveyCommand.Execute(null);
                return 0;
            });
            Assert.Contains("-- alert \"Preview Survey Error\" \"You do not have sufficient permissions to access preview survey.\"", host.Screen());
        }

        [Fact]
        public void TheManagerOpensUploadsAndDeletesTheInstancesOnTheDevice()
        {
            var host = SignedIn();
            host.Run("wait");
            Tap(host, "| Survey Manager");
            // Before any survey is taken, the manager shows the empty message for the selected
            // module.
            Assert.Contains("No Surveys Found for Selected Module.", host.Run("wait"));
            host.Run("back");

            // Taken offline; the upload when the network comes back finds the server down.
            host.Run("network off");
            Tap(host, "\"North Depot\"");
            host.Run("wait");
            Tap(host, "Tab \"Surveys\"");
            host.Run("wait");
            Tap(host, "Site Visit");
            Tap(host, "+ New Survey");
            host.Run("wait");
            Tap(host, "Visit");
            host.Run("wait");
            host.Run($"pick {Number(host, "BindablePicker")} 1");
            Tap(host, "Done");
            host.Run("wait");
            // With the network off, the survey stays on the device. The server is stopped before
            // the network returns, so the upload that the return starts fails. The server is then
            // restarted for the manual upload, and the instance stays "Not Uploaded".
            _fixture.Stop();
            host.Run("network on");
            host.Run("wait");
            _fixture.Start();

            Tap(host, "| Survey Manager");
            host.Run("wait");
            // The row reads the place name with a count of 1, the single instance held on the
            // device.
            Tap(host, "North Depot | 1");
            Assert.Contains("Survey Not Uploaded", host.Run("wait"));
            Tap(host, "ic_file_upload");
            Assert.Contains("Survey Uploaded on", host.Run("wait"));
            // After the manual upload, the server holds exactly one instance of survey 37001, tied
            // to module content 1002.
            var instance = Assert.Single(_fixture.Store.Data.SurveyInstances, i => (int)i["SurveyId"] == 37001);
            Assert.Equal(1002, (int)instance["ModuleContentId"]);

            Tap(host, "Site Visit | Modified");
            Assert.StartsWith("== QuestionGroupListPage \"Take Survey: Site Visit\"", host.Run("wait"));
            host.Run("back");
            // Tap returns the screen text, which holds the delete confirmation alert.
            Assert.Contains("-- alert \"Delete Survey from Device?\"", Tap(host, "ic_delete"));
            Tap(host, "AlertButton \"Delete\"");
            Assert.Contains("No Surveys Found for Selected Module.", host.Run("wait"));
            // Single shows that the local row is still there after the delete, with
            // HasBeenTouchedByDevice cleared.
            Assert.False(SQLiteDatabaseBase.Database.Table<TelviVo.SQLiteAccess.Tables.SurveyInstance>().Single(i => i.SurveyId == 37001).HasBeenTouchedByDevice);
        }
    }
}
