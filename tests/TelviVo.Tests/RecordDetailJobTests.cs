/*
 * Drives the app page by page through the host against the shared company server fixture, with a
 * new data folder for each test. Each test first edits the fixture's in-memory data where it needs
 * to (business rules, a tab's attribute id, the REST flag), opens a record through OnRecord, then
 * taps, types and picks on the text screen. It checks both the screen and what the server stored.
 * Outages are made with Stop and Start inside finally blocks; Start rebuilds the server from its
 * seed, so edits made before an outage are gone afterwards.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using TelviVo.AndroidHost;
using Xunit;
using static TelviVo.Tests.Jobs;

namespace TelviVo.Tests
{
    /// <summary>
    /// Job 8: a record's tabs, and the Galralin and SI7 work orders, typed on the app's pages through the host.
    /// </summary>
    public class RecordDetailJobTests : IClassFixture<ApiServerFixture>
    {
        /// <summary>
        /// Shared by every test in this class; its Store holds what the app sent to the server.
        /// </summary>
        readonly ApiServerFixture _fixture;

        public RecordDetailJobTests(ApiServerFixture fixture) => _fixture = fixture;

        /// <summary>Picks each item in turn in the picker that lists it; returns the screen after the last.</summary>
        static string Choose(Host host, params string[] items)
        {
            var screen = host.Screen();
            foreach (var item in items)
            {
                // Matches a picker line that lists the item as "N item" after "(" or "|" and
                // before " |" or ")". For example, "Stock Room" in "(0 Sales Floor | 1 Stock
                // Room)" gives index 1. Group 1 is the element number and group 2 the item index;
                // Last() throws if no picker lists the item.
                var picker = Regex.Matches(screen, @"\[(\d+)\] BindablePicker[^\n]*?[(|] ?(\d+) " + Regex.Escape(item) + @"( \||\))").Last();
                // A pick can load the next picker's items, so the next item is looked up in the
                // screen this pick returned.
                screen = host.Run($"pick {picker.Groups[1].Value} {picker.Groups[2].Value}");
            }
            return screen;
        }

        /// <summary>
        /// Taps the company only when one is given, for users who must choose one after signing in;
        /// then asserts the landing page and the record's page in turn.
        /// </summary>
        static Host OnRecord(string record, string email = "ben@example.com", string company = null)
        {
            var host = Start(NewDataDir());
            SignIn(host, email, "Passw0rd!");
            if (company != null)
                Tap(host, company);
            Assert.StartsWith("== LandingPage", host.Run("wait"));
            Tap(host, record);
            Assert.StartsWith($"== ModuleContentPage \"{record}\"", host.Run("wait"));
            return host;
        }

        [Fact]
        public void RecordShowsItsLayoutsTabsOpensItsLinkAndARelatedRecord()
        {
            // Two rules hide an attribute when the City is a value: only the one matching North Depot's City fires.
            var rules = (JArray)_fixture.Store.Data.Modules.First(m => (int)m["Module"]["ModuleId"] == 1)["BusinessRules"];
            foreach (var (city, hidden) in new[] { ("North Depot", 102), ("Seattle", 106) })
                rules.Add(JObject.Parse($"{{'Filter':{{'Conditions':[{{'ConditionValueTypeId':3,'ModuleAttributeConditions':[{{'ModuleAttributeId':103}}]," +
                    $"'ConditionValues':[{{'String':'{city}'}}]}}]}},'Actions':[{{'ActionTypeId':2,'ActionModuleAttributes':[{{'ModuleAttributeId':{hidden}}}]}}]}}"));
            Host host;
            // The rules are cleared even if opening the record fails, so other tests sharing the
            // fixture never see them; the checks below run after clearing, so the app must have
            // taken the rules in by then.
            try
            {
                host = OnRecord("North Depot");
            }
            finally
            {
                rules.Clear();
            }

            var screen = host.Screen();
            // Carriage returns are stripped so the tab list matches whatever the line endings are;
            // all four tabs must appear in this order.
            Assert.Contains("Tab \"Summary\" *\n[2] Tab \"Related\"\n[3] Tab \"Surveys\"\n[4] Tab \"Work Orders\"", screen.Replace("\r", ""));
            Assert.Contains("Status | Active", screen);
            Assert.Contains("Address | 400 Elm Street", screen);
            Assert.DoesNotContain("LOC-1002", screen);
            Assert.Contains("-- opened https://plans.example.org/northwind/locations", Tap(host, "Open site plan"));

            Tap(host, "Tab \"Related\"");
            host.Run("wait");
            // Include Inactive: equipment has no Status, so it shows only with the inactive records.
            Tap(host, "StackLayout \"\"");
            Tap(host, "Equipment at the location | 1");
            host.Run("wait");
            Tap(host, "Grid \"GEN-02\"");
            screen = host.Run("wait");
            Assert.StartsWith("== ModuleContentPage \"GEN-02\"", screen);
            Assert.Contains("Installed | 01/20/2018", screen);
        }

        [Fact]
        public void GalralinWorkOrderFromTheTabAndTheMenuGetsTheServersNumbers()
        {
            // A tab before the work-order tab has attribute id 0 (the server starts again from its seed below).
            _fixture.Store.Data.Modules.First(m => (int)m["Module"]["ModuleId"] == 1)["Module"]["ModuleLayouts"][0]["Tabs"][0]["GalralinModuleAttributeId"] = 0;
            // This change to the seed is undone when Stop and Start run at the end of this test.
            var host = OnRecord("North Depot");
            Tap(host, "Tab \"Work Orders\"");
            host.Run("wait");

            Assert.Contains("alert \"No Floor Selected\"", Tap(host, "Create Work Order\""));
            Tap(host, "Ok");
            // Choosing First Floor and then Ground Floor checks that the area list follows the
            // last floor chosen.
            Assert.Contains("(0 Sales Floor | 1 Stock Room)", Choose(host, "First Floor", "Ground Floor"));
            Assert.Contains("alert \"No Problem Area Selected\"", Tap(host, "Create Work Order\""));
            Tap(host, "Ok");
            Choose(host, "Sales Floor", "Electrical", "Replace light fitting");
            Type(host, "CustomEditor", "Flickering");
            Tap(host, "Create Work Order\"");
            Assert.Contains("alert \"Work Order Created\" \"Work Order # 1\"", host.Run("wait"));
            var sent = _fixture.Store.Data.GalralinWorkOrders.Last();
            // CustomerNumber is expected to be STORE-1002 even though it was never typed, so it
            // must come from the record; the other fields follow the picks and the typed text in
            // order.
            Assert.Equal(new[] { "STORE-1002", "Ground Floor", "Sales Floor", "Electrical", "Replace light fitting", "Flickering" },
                new[] { "CustomerNumber", "Floor", "Area", "POC", "Task", "Text" }.Select(f => (string)sent[f]));

            Tap(host, "Ok");
            // The menu entry opens the same form on its own page, WorkOrderTab, and the server
            // numbers that order 2.
            Tap(host, "ic_content_paste | Work Order");
            Assert.StartsWith("== WorkOrderTab", host.Run("wait"));
            Choose(host, "First Floor", "Staff Room", "Plumbing", "Fix leaking tap");
            Tap(host, "Create Work Order\"");
            Assert.Contains("alert \"Work Order Created\" \"Work Order # 2\"", host.Run("wait"));

            // The server goes down while an order is sent: the menu's order is reported not created.
            Tap(host, "Ok");
            Tap(host, "ic_content_paste | Work Order");
            host.Run("wait");
            Choose(host, "First Floor", "Staff Room", "Plumbing", "Fix leaking tap");
            _fixture.Stop();
            try
            {
                Tap(host, "Create Work Order\"");
                Assert.Contains("alert \"Work Order Not Created\"", host.Run("wait"));
            }
            finally
            {
                // Start rebuilds the server from its seed, so the next test gets fresh data.
                _fixture.Start();
            }
        }

        [Fact]
        public void SI7WorkOrderLogsInCascadesAndIsCreatedByTokenOrRest()
        {
            // This user must pick a company after signing in, so OnRecord taps Contoso Property
            // before the landing page.
            var host = OnRecord("Harbor Office", "anna@example.com", "Contoso Property");
            Tap(host, "Tab \"SI7 Work Order\"");
            host.Run("wait");

            Assert.Contains("alert \"No City Selected\"", Tap(host, "Create SI7 Work Order"));
            Tap(host, "Ok");
            Choose(host, "Redmond", "1 Contoso Way", "Building A");
            Assert.Contains("alert \"No Space Selected\"", Tap(host, "Create SI7 Work Order"));
            Tap(host, "Ok");
            // Space, equipment group, equipment and problem follow the city, address and building
            // chosen above.
            Choose(host, "Plant Room", "HVAC", "Rooftop Unit", "Noisy fan");
            // Another equipment group and back again keeps the space.
            Choose(host, "Plumbing", "HVAC", "Rooftop Unit", "Noisy fan");
            Tap(host, "Create SI7 Work Order");
            Assert.Contains("alert \"Work Order Created \" \"1\"", host.Run("wait"));
            var sent = _fixture.Store.Data.SI7WorkOrders.Last();
            // In the stored order made by the token path, levels 2 to 4 hold ids and the customer
            // and problem codes carry prefixes; its token field is expected to be null.
            Assert.Equal(new[] { "Redmond", "36111", "36121", "C-36132", "PC-36222", null },
                new[] { "L1", "L2", "L3", "L4", "ProblemCode", "token" }.Select(f => (string)sent[f]));

            // The company is configured for REST: the calls go without a token and the order carries the currency.
            var config = _fixture.Store.Data.SI7.Single();
            config["RestConfigured"] = true;
            try
            {
                Tap(host, "Ok");
                // Leaving and reopening the record makes the tab load again now that
                // RestConfigured is set.
                host.Run("back");
                host.Run("wait");
                Tap(host, "Harbor Office");
                host.Run("wait");
                Tap(host, "Tab \"SI7 Work Order\"");
                host.Run("wait");
                // This path adds one more picker, the currency, which is chosen last.
                Choose(host, "Bellevue", "20 Main Street", "Ground Floor", "Kitchen", "Plumbing", "Water Heater", "No hot water", "CAD");
                Tap(host, "Create SI7 Work Order");
                Assert.Contains("alert \"Work Order Created \" \"2\"", host.Run("wait"));
                sent = _fixture.Store.Data.SI7WorkOrders.Last();
                Assert.Equal(new[] { "Bellevue", "20 Main Street", "Ground Floor", "Kitchen", "C-36134", "S-36134", "CAD" },
                    new[] { "L1", "L2", "L3", "L4", "customerNumber", "customerSiteNumber", "CurrencyCode" }.Select(f => (string)sent[f]));
            }
            finally
            {
                // Reset in finally so that the outage check below and the other tests use the
                // token path again.
                config["RestConfigured"] = false;
            }

            // The server goes down before the next level loads: the loading ends and the page stays as it was.
            Tap(host, "Ok");
            _fixture.Stop();
            try
            {
                // Choosing a city needs the next level from the stopped server; the address picker
                // must keep its prompt and the activity indicator must stop.
                Choose(host, "Redmond");
                var screen = host.Run("wait");
                Assert.DoesNotContain("ActivityIndicator \"running\"", screen);
                Assert.Contains("Select an Address", screen);
            }
            finally
            {
                _fixture.Start();
            }
        }
    }
}
