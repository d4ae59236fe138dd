/*
 * Checks the signed-in landing page: its cards and their row counts, each side-menu item, and the
 * card settings saved to SQLite. It also checks the upgrade prompt raised by a server global
 * setting, and which company a restart returns to. Screens are plain text, so Card cuts one card
 * out by regex and Gear finds the element number of its settings icon. Tests that restart reuse
 * one directory from NewDataDir, so the second Start sees what the first session saved. Because
 * the fixture is shared, store edits are undone in finally blocks.
 */
using System.Linq;
using System.Text.RegularExpressions;
using TelviVo.AndroidHost;
using Xunit;
using static TelviVo.Tests.Jobs;

namespace TelviVo.Tests
{
    /// <summary>
    /// Job 4 (landing page cards, side menu, card settings, About, company admin info) and the restart after
    /// Change Company, typed on the app's pages through the host.
    /// </summary>
    public class LandingPageJobTests : IClassFixture<ApiServerFixture>
    {
        readonly ApiServerFixture _fixture;

        public LandingPageJobTests(ApiServerFixture fixture) => _fixture = fixture;

        /// <summary>The lines of the card with that title, down to its gear.</summary>
        static string Card(string screen, string title) => Regex.Match(screen, "\"" + title + "\"\n(.*\n)*?.*ic_settings").Value;

        /// <summary>
        /// Captures the bracketed element number on the card's gear line, for use in a tap command.
        /// </summary>
        static string Gear(string screen, string title) => Regex.Match(Card(screen, title), "\\[(\\d+)\\][^\n]*ic_settings").Groups[1].Value;

        /// <summary>
        /// Signs in with an account that has to choose a company, chooses it, and asserts the
        /// landing page.
        /// </summary>
        static Host AnnaAtNorthwind(string dataDir)
        {
            var host = Start(dataDir);
            SignIn(host, "anna@example.com", "Passw0rd!");
            Tap(host, "Northwind Facilities");
            AssertLanded(host.Run("wait"));
            return host;
        }

        [Fact]
        public void CardsShowTheUsersRowsAndANewerVersionOnTheServerAsksToUpgrade()
        {
            var dataDir = NewDataDir();
            var host = Start(dataDir);
            var screen = SignIn(host, "ben@example.com", "Passw0rd!");

            Assert.Contains("\"Search In\"", screen);
            Assert.Contains("North Depot", Card(screen, "My Location"));
            Assert.DoesNotContain("My Equipment", screen);
            Assert.Contains("Harbor Office", Card(screen, "Recent Locations"));
            // The rows and the gear line each carry one bracketed number. Subtracting one drops
            // the gear, so three rows give 4 - 1 = 3.
            Assert.Equal(3, Regex.Matches(Card(screen, "Location Near Me"), "\\[").Count - 1);
            host.Close();

            // Raises the server's version above the build number the About page reports (100), so
            // the next start offers an upgrade; the finally block restores it.
            var version = _fixture.Store.Data.GlobalSettings.First(g => (string)g["Name"] == "Current Mobile Version");
            version["Value"] = "101";
            try
            {
                host = Start(dataDir);
                Assert.Contains("-- alert \"Newer Version 101 Available 1 of 3\"", host.Run("wait"));
                screen = Tap(host, "AlertButton \"Upgrade\"");
                Assert.Contains("-- opened the app store to upgrade", screen);
                // Choosing Upgrade opens the store and closes the host.
                Assert.True(host.Closed);
            }
            finally
            {
                version["Value"] = "100";
            }
        }

        [Fact]
        public void EveryMenuItemOpensItsPageOrGivesTheAppsMessage()
        {
            var host = AnnaAtNorthwind(NewDataDir());
            // The admin info expected on its page is read from the same store the server answers
            // from.
            var admin = _fixture.Store.Data.Companies.First(c => c.CompanyName == "Northwind Facilities").AdminInfo;
            var pages = new[]
            {
                ("Advanced Search", "== ModuleSearchBuilderPage"), ("Scannable Search", "== ZXingScannerPage"), ("Survey Manager", "== SurveyManagerPage"),
                ("Preview Survey", "== PreviewSurveyListPage"), ("About", "== AboutPage"), ("Settings", "== AppSettingsListPage"),
                ("Company Admin Info", "== CompanyAdminInfo"), ("Send Feedback", "== SendFeedbackPage"), ("Change Password", "== ChangePassword"),
            };
            // Each page must open, and back must return to the landing page before the next item
            // is tapped.
            foreach (var (item, page) in pages)
            {
                Tap(host, "| " + item);
                var screen = host.Run("wait");
                Assert.StartsWith(page, screen);
                if (item == "About")
                    Assert.Contains("\"Username | anna\"\n[2] ViewCell \"Email | anna@example.com\"\n[3] ViewCell \"Company | Northwind Facilities\"\n"
                        + "[4] ViewCell \"Version | BuildNumber\"\n[5] ViewCell \"Build Number | 100\"", screen);
                if (item == "Company Admin Info")
                    Assert.Contains($"\"Primary Contact Name | {admin["PrimaryContactName"]}\"\n[2] ViewCell \"Primary Contact Phone | {admin["PrimaryContactPhone"]}\"", screen);
                host.Run("back");
                AssertLanded(host.Run("wait"));
            }
            // These items only ask a question, and No must leave the landing page usable for the
            // next one.
            foreach (var (item, question) in new[] { ("Sync", "Would you like to synchronize data for Northwind"),
                ("Change Company", "Are you sure you want to leave Northwind"), ("Logout", "Are you sure you want to logout") })
            {
                Assert.Contains(question, Tap(host, "| " + item));
                Tap(host, "AlertButton \"No\"");
            }

            // Offline, these three items answer with a message instead of opening.
            host.Run("network off");
            foreach (var (item, message) in new[] { ("Advanced Search", "This feature is not available while the device is offline"),
                ("Preview Survey", "Preview survey is not available while the device is offline"), ("Sync", "Your device is currently offline") })
            {
                Assert.Contains(message, Tap(host, "| " + item));
                Tap(host, "AlertButton \"Ok\"");
            }
        }

        [Fact]
        public void CardSettingsAreSavedAndShowOnGoingBackAndAfterARestart()
        {
            var dataDir = NewDataDir();
            var host = Start(dataDir);
            var screen = SignIn(host, "ben@example.com", "Passw0rd!");

            host.Run("tap " + Gear(screen, "Recent Locations"));
            screen = host.Run("wait");
            Assert.StartsWith("== LandingPageSettingsPage", screen);
            // Adding one addresses the switch on the line after its label. The pickers sit one and
            // two lines below their labels, and option 1 is chosen in each.
            host.Run($"tap {int.Parse(Number(host, "Display Recent Locations")) + 1}");
            host.Run($"pick {int.Parse(Number(host, "Amount of Places to Display")) + 1} 1");
            host.Run($"pick {int.Parse(Number(host, "Display My Location |")) + 2} 1");
            host.Run("back");

            // Leaving the settings page must already have saved to the device's configuration,
            // with the places picker's option 1 stored as two rows.
            var config = new TelviVo.SQLiteAccess.UoW.UoW().Configurations.GetConfigurationForUser();
            Assert.False(config.RecentLocationIsVisible);
            Assert.Equal(2, config.MapDisplayRows);
            // The same checks run once on the live host and once after a restart on the same data
            // directory.
            foreach (var restart in new[] { false, true })
            {
                if (restart)
                {
                    host.Close();
                    host = Start(dataDir);
                }
                var landing = host.Run("wait");
                Assert.DoesNotContain("Recent Locations", landing);
                Assert.Equal(2, Regex.Matches(Card(landing, "Location Near Me"), "\\[").Count - 1);
                host.Run("tap " + Gear(landing, "My Location"));
                // The picker two lines below Display My Location must show 2.
                Assert.Matches("Display My Location .*\n.*\n.*BindablePicker \"\" = \"2\"", host.Run("wait"));
            }
        }

        [Fact]
        public void AfterChangeCompanyARestartSignsInToTheCompanyChosenLast()
        {
            var dataDir = NewDataDir();
            var host = AnnaAtNorthwind(dataDir);

            Tap(host, "| Change Company");
            Tap(host, "AlertButton \"Yes\"");
            host.Run("wait");
            Tap(host, "Contoso Property");
            Assert.Contains("East Warehouse", Card(host.Run("wait"), "My Location"));
            host.Close();

            // A restart on the same directory must land without signing in, in the company chosen
            // last.
            host = Start(dataDir);
            var screen = host.Run("wait");
            Assert.StartsWith("== LandingPage", screen);
            // This company's menu has no Preview Survey item, unlike the first company's.
            Assert.DoesNotContain("Preview Survey", screen);
            Tap(host, "| About");
            Assert.Contains("\"Company | Contoso Property\"", host.Run("wait"));
            host.Run("back");
            // Contoso names no secondary contact.
            Tap(host, "| Company Admin Info");
            Assert.Contains("\"Primary Contact Name | Sam Ortiz\"", host.Run("wait"));
        }
    }
}
