using System.Linq;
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
        readonly ApiServerFixture _fixture;

        public RecordDetailJobTests(ApiServerFixture fixture) => _fixture = fixture;

        /// <summary>Picks an item of the picker whose first item is given.</summary>
        static string Pick(Host host, string firstItem, int index) => host.Run($"pick {Number(host, "(0 " + firstItem)} {index}");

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
            var host = OnRecord("North Depot");

            var screen = host.Screen();
            Assert.Contains("Tab \"Summary\" *\n[2] Tab \"Related\"\n[3] Tab \"Surveys\"\n[4] Tab \"Work Orders\"", screen.Replace("\r", ""));
            Assert.Contains("Status | Active", screen);
            Assert.Contains("-- opened https://plans.example.org/northwind/locations", Tap(host, "Open site plan"));

            Tap(host, "Tab \"Related\"");
            host.Run("wait");
            // Equipment has no Status, so it shows with the inactive records.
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
            var host = OnRecord("North Depot");
            Tap(host, "Tab \"Work Orders\"");
            host.Run("wait");

            Assert.Contains("alert \"No Floor Selected\"", Tap(host, "Create Work Order\""));
            Tap(host, "Ok");
            Pick(host, "Ground Floor", 1);
            Assert.Contains("(0 Sales Floor | 1 Stock Room)", Pick(host, "Ground Floor", 0));
            Assert.Contains("alert \"No Problem Area Selected\"", Tap(host, "Create Work Order\""));
            Tap(host, "Ok");
            Pick(host, "Sales Floor", 0);
            Pick(host, "Plumbing", 1);
            Pick(host, "Replace light fitting", 0);
            Type(host, "CustomEditor", "Flickering");
            Tap(host, "Create Work Order\"");
            Assert.Contains("alert \"Work Order Created\" \"Work Order # 1\"", host.Run("wait"));
            var sent = _fixture.Store.Data.GalralinWorkOrders.Last();
            Assert.Equal(new[] { "STORE-1002", "Ground Floor", "Sales Floor", "Electrical", "Replace light fitting", "Flickering" },
                new[] { "CustomerNumber", "Floor", "Area", "POC", "Task", "Text" }.Select(f => (string)sent[f]));

            Tap(host, "Ok");
            host.Run("back");
            Tap(host, "Work Order\"");
            Assert.StartsWith("== WorkOrderTab", host.Run("wait"));
            Pick(host, "Ground Floor", 1);
            Pick(host, "Staff Room", 0);
            Pick(host, "Plumbing", 0);
            Pick(host, "Fix leaking tap", 0);
            Tap(host, "Create Work Order\"");
            Assert.Contains("alert \"Work Order Created\" \"Work Order # 2\"", host.Run("wait"));
        }

        [Fact]
        public void SI7WorkOrderLogsInCascadesAndIsCreatedByTokenOrRest()
        {
            var host = OnRecord("Harbor Office", "anna@example.com", "Contoso Property");
            Tap(host, "Tab \"SI7 Work Order\"");
            host.Run("wait");

            Assert.Contains("alert \"No City Selected\"", Tap(host, "Create SI7 Work Order"));
            Tap(host, "Ok");
            Pick(host, "Redmond", 0);
            Pick(host, "1 Contoso Way", 0);
            Pick(host, "Building A", 0);
            Assert.Contains("alert \"No Space Selected\"", Tap(host, "Create SI7 Work Order"));
            Tap(host, "Ok");
            Pick(host, "Room 101", 1);
            Pick(host, "HVAC", 0);
            Pick(host, "Rooftop Unit", 0);
            Pick(host, "Not cooling", 1);
            Tap(host, "Create SI7 Work Order");
            Assert.Contains("alert \"Work Order Created \" \"1\"", host.Run("wait"));
            var sent = _fixture.Store.Data.SI7WorkOrders.Last();
            Assert.Equal(new[] { "Redmond", "36111", "36121", "C-36132", "PC-36222", null },
                new[] { "L1", "L2", "L3", "L4", "ProblemCode", "token" }.Select(f => (string)sent[f]));

            // The company is configured for REST: the calls go without a token and the order carries the currency.
            var config = _fixture.Store.Data.SI7.Single();
            config["RestConfigured"] = true;
            try
            {
                Tap(host, "Ok");
                host.Run("back");
                host.Run("wait");
                Tap(host, "Harbor Office");
                host.Run("wait");
                Tap(host, "Tab \"SI7 Work Order\"");
                host.Run("wait");
                Pick(host, "Redmond", 1);
                Pick(host, "20 Main Street", 0);
                Pick(host, "Ground Floor", 0);
                Pick(host, "Kitchen", 0);
                Pick(host, "HVAC", 1);
                Pick(host, "Water Heater", 0);
                Pick(host, "No hot water", 0);
                Pick(host, "USD", 1);
                Tap(host, "Create SI7 Work Order");
                Assert.Contains("alert \"Work Order Created \" \"2\"", host.Run("wait"));
                sent = _fixture.Store.Data.SI7WorkOrders.Last();
                Assert.Equal(new[] { "Bellevue", "20 Main Street", "Ground Floor", "Kitchen", "C-36134", "S-36134", "CAD" },
                    new[] { "L1", "L2", "L3", "L4", "customerNumber", "customerSiteNumber", "CurrencyCode" }.Select(f => (string)sent[f]));
            }
            finally
            {
                config["RestConfigured"] = false;
            }
        }
    }
}
