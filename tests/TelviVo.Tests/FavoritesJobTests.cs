/*
 * Checks the landing page's favourite, recent and near-me cards by driving the host and reading
 * its text screens, and Card cuts out one card's rows. A favourite change is confirmed on both
 * sides: in the fixture store's Bookmarks and in the local Bookmarks repository. The near-me test
 * gives the host a position through the TELVIVO_LAT and TELVIVO_LON environment variables. It
 * clears them in a finally block, because they are process-wide and would otherwise leak into
 * later tests.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using TelviVo.AndroidHost;
using Xunit;
using static ApiServer.Store;
using static TelviVo.Tests.Jobs;

namespace TelviVo.Tests
{
    /// <summary>
    /// Job 7 (favourites, recent locations, places near me), typed on the landing page's cards through the host.
    /// </summary>
    public class FavoritesJobTests : IClassFixture<ApiServerFixture>
    {
        readonly ApiServerFixture _fixture;

        public FavoritesJobTests(ApiServerFixture fixture) => _fixture = fixture;

        /// <summary>The rows of a landing page card: the screen from its title to the next card's.</summary>
        static string Card(string screen, string title, string next) =>
            Regex.Match(screen, Regex.Escape(title) + "(.*?)" + Regex.Escape(next), RegexOptions.Singleline).Groups[1].Value;

        /// <summary>Lets a star's toggle finish: Harbor Office is then ben's favourite on the server and in SQLite, or in neither.</summary>
        void AssertFavourite(Host host, bool favourite)
        {
            host.Run("wait");
            // The wait lets the toggle's server call and local write finish before both sides are
            // checked for ModuleContentId 1001 and UserGroupId 12.
            Assert.Equal(favourite, _fixture.Store.Data.Bookmarks.Any(b => IntOf(b, "ModuleContentId") == 1001 && IntOf(b, "UserGroupId") == 12));
            Assert.Equal(favourite, new SQLiteAccess.UoW.UoW().Bookmarks.GetBookmarkByModuleContentId(1001) != null);
        }

        [Fact]
        public void StarOnARowAddsAFavouriteTheCardListsAndTheSummaryStarRemoves()
        {
            var host = SignedIn();
            Tap(host, "\"LIST\"");
            Assert.StartsWith("== FavoritesListPage \"Location Near Me\"", host.Run("wait"));
            // the row's star is the line after the row's own
            host.Run("tap " + (int.Parse(Number(host, "ic_star_border | Harbor Office")) + 1));
            AssertFavourite(host, true);

            host.Run("back");
            Assert.Contains("ic_star | Harbor Office", Card(host.Run("wait"), "\"My Location\"", "\"Recent Locations\""));
            // Regex.Match takes the first SEE MORE on the screen, and the assertion that follows
            // requires it to open the favourites list.
            host.Run("tap " + Regex.Match(host.Screen(), @"\[(\d+)\] StackLayout ""SEE MORE""").Groups[1].Value);
            Assert.StartsWith("== FavoritesListPage \"Favorite Location\"", host.Run("wait"));
            Tap(host, "StackLayout \"Harbor Office");
            Assert.StartsWith("== ModuleContentPage \"Harbor Office\"", host.Run("wait"));
            // BoxView on the record page is the summary star, and tapping it removes the
            // favourite.
            Tap(host, "BoxView");
            AssertFavourite(host, false);

            host.Run("back");
            host.Run("back");
            // Two backs return to the landing page, where the card must have dropped the removed
            // row and kept the other favourite.
            var card = Card(host.Run("wait"), "\"My Location\"", "\"Recent Locations\"");
            Assert.Contains("North Depot", card);
            Assert.DoesNotContain("Harbor Office", card);
        }

        [Fact]
        public void OpenedRecordsLeadTheRecentLocationsNewestFirst()
        {
            var host = SignedIn();
            // Opening each record and going back records a visit; the loop order makes North Depot
            // the newest.
            foreach (var place in new[] { "East Warehouse", "North Depot" })
            {
                Tap(host, "\"" + place + "\"");
                Assert.StartsWith("== ModuleContentPage \"" + place + "\"", host.Run("wait"));
                host.Run("back");
                host.Run("wait");
            }

            // Takes the quoted StackLayout texts between the recent card's title and the near-me
            // card. The leading \w skips rows whose text is empty or starts with a non-word
            // character.
            var rows = Regex.Matches(Card(host.Screen(), "\"Recent Locations\"", "Near Me\""), "StackLayout \"(\\w[^\"]*)\"").Select(m => m.Groups[1].Value);
            // Icon rows starting with ic_ are dropped, leaving the names newest first, then the
            // SEE MORE link.
            Assert.Equal(new[] { "North Depot", "East Warehouse", "Harbor Office", "SEE MORE" }, rows.Where(r => !r.StartsWith("ic_")));
            // The visit is also stored on the server.
            Assert.Contains(_fixture.Store.Data.RecentModuleContents, r => IntOf(r, "UserGroupId") == 12 && IntOf(r, "ModuleContentId") == 1003);
            Tap(host, "SEE MORE");
            Assert.StartsWith("== FavoritesListPage \"Recent Locations\"", host.Run("wait"));
        }

        [Fact]
        public void PlacesNearTheHostAreListedNearestFirstFilteredMappedAndNeedAPosition()
        {
            // At North Depot: Harbor Office is 5 km away, East Warehouse 11 km.
            Environment.SetEnvironmentVariable("TELVIVO_LAT", "47.65");
            Environment.SetEnvironmentVariable("TELVIVO_LON", "-122.33");
            // The finally block clears the variables even when an assertion fails.
            try
            {
                var host = SignedIn();
                var rows = Regex.Matches(Card(host.Screen(), "Near Me\"", "ic_settings"), "StackLayout \"([^\"]*)\"").Select(m => m.Groups[1].Value);
                // Nearest first: the place at the host's own position leads.
                Assert.Equal(new[] { "North Depot", "Harbor Office", "East Warehouse" }, rows);

                Tap(host, "\"MAP\"");
                var map = host.Run("wait");
                Assert.StartsWith("== DisplayPlacesNearMePage", map);
                // There must be one pin per listed place.
                Assert.Equal(3, Regex.Matches(map, "\\] Pin \"").Count);
                Tap(host, "Pin \"East Warehouse\"");
                Assert.StartsWith("== ModuleContentPage \"East Warehouse\"", host.Run("wait"));
                host.Run("back");
                host.Run("wait");

                // 4 km keeps North Depot alone (4 miles would keep Harbor Office too).
                Tap(host, "ic_filter_list");
                Assert.StartsWith("== SearchConditionsPage \"Filter Location Near Me\"", host.Run("wait"));
                // Picks option 1 of the unit picker at the element number Number finds for the
                // Kilometers line.
                host.Run($"pick {Number(host, "Kilometers")} 1");
                Type(host, "Enter a Distance", "4");
                Tap(host, "Update Search");
                // Only the first row is compared here; the next line checks that the whole card
                // lacks the farther place.
                Assert.Equal("North Depot", Regex.Match(Card(host.Run("wait"), "Near Me\"", "ic_settings"), "StackLayout \"([^\"]*)\"").Groups[1].Value);
                Assert.DoesNotContain("Harbor Office", Card(host.Screen(), "Near Me\"", "ic_settings"));

                // No fix: the phone's position service answers 0,0.
                Environment.SetEnvironmentVariable("TELVIVO_LAT", "0");
                Environment.SetEnvironmentVariable("TELVIVO_LON", "0");
                // The host reads the position again when MAP is tapped, so zero coordinates give
                // the no-location alert without a restart.
                Tap(host, "\"MAP\"");
                Assert.Contains("-- alert \"Unable to Display\" \"The device's location could not be obtained.", host.Run("wait"));
            }
            finally
            {
                // Setting null removes the variables.
                Environment.SetEnvironmentVariable("TELVIVO_LAT", null);
                Environment.SetEnvironmentVariable("TELVIVO_LON", null);
            }
        }
    }
}
