/*
 * Drives the search screens end to end through a host signed in against the API server fixture,
 * then tests the search request service's condition helpers directly. After each tap, type, pick
 * or wait command the test checks the screen text the host returns. In that text a page starts
 * with "== Type \"Title\"", an alert starts with "-- alert", and each element carries a bracketed
 * number. The tests use those numbers to address the fields they type into or pick from. Each host
 * test starts its own signed-in session, so no test relies on another's screens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using Xunit;
using static TelviVo.DataModel.Constants.Enums;
using static TelviVo.Tests.Jobs;

namespace TelviVo.Tests
{
    /// <summary>
    /// Job 6 (search card, barcode scan, advanced search and results), typed on the app's pages through the host.
    /// </summary>
    public class SearchJobTests : IClassFixture<ApiServerFixture>
    {
        /// <summary>
        /// The pattern needs the closing bracket of an element number right before the type name,
        /// so it counts one match per listed ViewCell element.
        /// </summary>
        static int Rows(string screen) => Regex.Matches(screen, @"\] ViewCell ").Count;

        [Fact]
        public void CardSearchListsTheMatchingRecordsAndOpensOne()
        {
            var host = SignedIn();

            // The card opens with Status set to Active. The first half switches it to Inactive to
            // check the single-match path before the list path.
            Assert.Contains("Label \"Active\"", host.Screen());
            Tap(host, "ic_add_circle");
            Assert.StartsWith("== ListItemsPage \"Status List\"", host.Run("wait"));
            Tap(host, "StackLayout \"ic_radio_button_unchecked | Inactive\"");
            Tap(host, "StackLayout \"Ok\"");
            Assert.Contains("Label \"Inactive\"", host.Run("wait"));
            // Number gives the element number of the City label, and its entry is the next
            // element, hence the +1. For example, a label at 9 means "type 10 Bellevue".
            var city = int.Parse(Number(host, "Label \"City\"")) + 1;
            host.Run($"type {city} Bellevue");
            Tap(host, "Button \"Search\"");
            // With one matching record, Search lands straight on that record's page instead of a
            // results list.
            Assert.StartsWith("== ModuleContentPage \"East Warehouse\"", host.Run("wait"));
            host.Run("back");
            host.Run("back");
            // Two backs return from the record to the card, and Reset Defaults brings Status back
            // to Active.
            Assert.Contains("Label \"Active\"", Tap(host, "Reset Defaults"));

            // The same entry number is reused after the reset, because the card keeps its element
            // order.
            host.Run($"type {city} Seattle");
            Tap(host, "Button \"Search\"");
            var screen = host.Run("wait");
            // Active and Seattle match two records, so a results page lists both and leaves out
            // the record found under Inactive and Bellevue.
            Assert.StartsWith("== SearchResults \"Location Search Results\"", screen);
            Assert.Contains("Harbor Office", screen);
            Assert.Contains("North Depot", screen);
            Assert.DoesNotContain("East Warehouse", screen);

            Tap(host, "StackLayout \"North Depot\"");
            Assert.StartsWith("== ModuleContentPage \"North Depot\"", host.Run("wait"));
            // The first back leaves the record for the results list, and the second returns to the
            // card.
            host.Run("back");
            // Back on the card, its fields are cleared for the next search.
            Assert.Contains($"[{city}] CustomKeyboardEntry \"\" = \"\"", host.Run("back"));
        }

        [Fact]
        public void CardSearchOfflineFindsTheRecordsKeptOnThePhone()
        {
            var host = SignedIn();

            // With the network off, only records already stored on the phone can match. Elm in the
            // Address entry matches one of them, so Search opens it directly.
            host.Run("network off");
            host.Run("type " + (int.Parse(Number(host, "Label \"Address\"")) + 1) + " Elm");
            Tap(host, "Button \"Search\"");
            Assert.StartsWith("== ModuleContentPage \"North Depot\"", host.Run("wait"));
        }

        [Fact]
        public void ScanSearchesTheCodeAndOpensTheOneRecord()
        {
            var host = SignedIn();
            try
            {
                // The scan step takes its code from this variable. The finally block clears it
                // even if an assertion fails, because the variable is process-wide.
                Environment.SetEnvironmentVariable("TELVIVO_SCAN_CODE", "LOC-1002");
                Tap(host, "Button \"Scan\"");
                Assert.StartsWith("== ModuleContentPage \"North Depot\"", host.Run("wait"));
                // A single-match scan still passes through a results page: the first back reaches
                // it, and the second reaches the landing screen.
                Assert.StartsWith("== SearchResults", host.Run("back"));
                AssertLanded(host.Run("back"));

                Environment.SetEnvironmentVariable("TELVIVO_SCAN_CODE", "LOC-9999");
                Tap(host, "Button \"Scan\"");
                // A code with no match shows the empty-results message and opens no page.
                Assert.Contains("No Results Found", host.Run("wait"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TELVIVO_SCAN_CODE", null);
            }
        }

        [Fact]
        public void AdvancedSearchOnAValueListPagesItsResults()
        {
            var host = SignedIn();

            Tap(host, "Advanced Search");
            Assert.StartsWith("== ModuleSearchBuilderPage", host.Run("wait"));
            // Picks option 0 on the module picker that currently shows Location. Searching with no
            // filter rows then raises the no-filters alert.
            host.Run($"pick {Number(host, "BindablePicker \"\" = \"Location\"")} 0");
            Assert.Contains("No Search Filters Found", Tap(host, "StackLayout \"Search\""));
            Tap(host, "AlertButton \"Ok\"");
            // plus_fab adds a filter row. Choosing attribute option 4, Type, and searching with no
            // value raises the missing-criteria alert.
            Tap(host, "plus_fab.png");
            host.Run($"pick {Number(host, "| 4 Type)")} 4");
            Assert.Contains("No Search Criteria Found", Tap(host, "StackLayout \"Search\""));
            Tap(host, "AlertButton \"Ok\"");
            // Each picker is found by the indexed option text it lists, and the same index is
            // picked.
            host.Run($"pick {Number(host, "| 2 Any |")} 2");

            Tap(host, "ic_add_circle");
            Assert.StartsWith("== ListItemsPage \"Type List\"", host.Run("wait"));
            // Typing p into the list filter hides Air Handler. After Pump is ticked, ic_close
            // clears the filter so Air Handler can be ticked as well.
            var screen = Type(host, "Begin typing to filter", "p");
            Assert.DoesNotContain("Air Handler", screen);
            Tap(host, "StackLayout \"ic_check_box_outline_blank | Pump\"");
            Tap(host, "ic_close");
            Tap(host, "StackLayout \"ic_check_box_outline_blank | Air Handler\"");
            Tap(host, "StackLayout \"Ok\"");
            // Both ticked values show on the filter row, Air Handler first, although Pump was
            // ticked first.
            Assert.Contains("Air Handler, Pump", host.Run("wait"));

            Tap(host, "StackLayout \"Search\"");
            Assert.StartsWith("== SearchResults \"Equipment Search Results\"", host.Run("wait"));
            // Pages of 25: the last row shown asks for the next page (7 more), then for the one after, which is empty.
            host.Run("wait");
            // After two more waits the screen holds 25 + 7 = 32 rows and the end-of-list marker,
            // and no GEN-02 row.
            screen = host.Run("wait");
            Assert.Equal(32, Rows(screen));
            Assert.DoesNotContain("GEN-02", screen);
            Assert.Contains("All Results Shown", screen);

            Tap(host, "StackLayout \"PMP-12\"");
            Assert.StartsWith("== ModuleContentPage \"PMP-12\"", host.Run("wait"));
            host.Run("back");
            host.Run("back");
            // Reset asks for confirmation, and Yes removes every filter row, leaving the builder's
            // empty message.
            Tap(host, "StackLayout \"Reset\"");
            Assert.Contains("No Filters Found", Tap(host, "AlertButton \"Yes\""));
        }

        [Fact]
        public void AdvancedSearchDoesNotContainLeavesOutTheMatches()
        {
            var host = SignedIn();

            Tap(host, "Advanced Search");
            host.Run("wait");
            Tap(host, "plus_fab.png");
            host.Run($"pick {Number(host, "| 2 City |")} 2");
            // The new row gets attribute option 2, City, and operator option 3, Does Not Contain,
            // each picked by the index shown in its picker.
            host.Run($"pick {Number(host, "| 3 Does Not Contain)")} 3");
            Type(host, "Enter a City", "Seattle");
            Tap(host, "StackLayout \"Search\"");
            // Harbor Office and North Depot are in Seattle.
            Assert.StartsWith("== ModuleContentPage \"East Warehouse\"", host.Run("wait"));
        }

        /// <summary>
        /// Builds a module-attribute condition on one attribute with a single value. valueType is
        /// an int so callers can cast from either value-type enum used below.
        /// </summary>
        static ConditionDTO Condition(int valueType, Operator op, int attributeId, ConditionValueDTO value) => new ConditionDTO
        {
            ConditionTypeId = (int)ConditionTypesEnum.ModuleAttributeCondition,
            ConditionValueTypeId = valueType,
            OperatorId = (int)op,
            ModuleAttributeConditions = new List<ModuleAttributeConditionDTO> { new ModuleAttributeConditionDTO { ModuleAttributeId = attributeId } },
            ConditionValues = new List<ConditionValueDTO> { value },
        };

        [Fact]
        public void CardRowsCountTypedTextAndTheReportsPresetStatus()
        {
            var module = new ModuleHydratedDTO();
            module.Module.ModuleAttributes.Add(new ModuleAttributeDTO { ModuleAttributeId = 1, Name = "Address", FieldTypeId = (int)FieldType.Text });
            module.Module.ModuleAttributes.Add(new ModuleAttributeDTO { ModuleAttributeId = 2, Name = "Status", FieldTypeId = (int)FieldType.Select });
            // As the report the card is built from holds them, and a related condition, which is no row.
            var conditions = new List<ConditionDTO>
            {
                Condition((int)ConditionValueTypesEnum.String, Operator.IsNullOrEmpty, 1, new ConditionValueDTO()),
                Condition((int)ConditionValueTypesEnum.Value, Operator.Equals, 2, new ConditionValueDTO { Value = 11 }),
                new ConditionDTO { ConditionTypeId = (int)ConditionType.RelatedModuleContentCondition },
            };

            // The two attribute conditions become rows in their given order, taking each
            // attribute's name and field type. The related-module condition yields no row.
            var rows = SearchRequestService.CreateAdvancedSearchConditionListItems(conditions, module);

            Assert.Equal(new[] { "Address", "Status" }, rows.Select(r => r.ModuleAttributeName));
            Assert.Equal(FieldType.Text, rows[0].FieldType);
            Assert.False(HasValue(rows[0]));
            // The row's TextValue writes through to the condition's own value object, which the
            // next assertions read back.
            rows[0].TextValue = "Pier";
            Assert.True(HasValue(rows[0]));
            Assert.Equal("Pier", conditions[0].ConditionValues.Single().String);
            // The Status row counts as filled because its preset Value is 11.
            Assert.True(HasValue(rows[1]));
        }

        /// <summary>
        /// Checks a row the same way the service does: on the first value of its condition, using
        /// that condition's value type.
        /// </summary>
        static bool HasValue(TelviVo.ViewModel.AdvancedSearchConditionListItem row) =>
            SearchRequestService.ConditionHasValue(row.Condition.ConditionValues.First(), (ConditionValueType)row.Condition.ConditionValueTypeId);

        [Fact]
        public void ValuesCountByTheirTypeAndTextIsQuotedOnce()
        {
            // Empty text counts as no value, while text that parses as a whole number counts for
            // Int.
            Assert.False(SearchRequestService.ConditionHasValue(new ConditionValueDTO { String = "" }, ConditionValueType.String));
            Assert.True(SearchRequestService.ConditionHasValue(new ConditionValueDTO { String = "12" }, ConditionValueType.Int));
            // Decimal text that does not parse is not a value, a Value-type condition ignores Int,
            // and a Geo value counts even at distance 0.
            Assert.False(SearchRequestService.ConditionHasValue(new ConditionValueDTO { Decimal = "twelve" }, ConditionValueType.Decimal));
            Assert.False(SearchRequestService.ConditionHasValue(new ConditionValueDTO { Int = 3 }, ConditionValueType.Value));
            Assert.True(SearchRequestService.ConditionHasValue(new ConditionValueDTO { ConditionValueGeo = new ConditionValueGeoDTO { Distance = 0 } }, ConditionValueType.Geo));

            // Formatting twice must still give one trimmed text with the apostrophe doubled once:
            // " O'Brien " becomes O''Brien, not O''''Brien.
            var condition = Condition((int)ConditionValueType.String, Operator.Like, 1, new ConditionValueDTO { String = " O'Brien " });
            SearchRequestService.FormatConditionValuesForSearch(condition);
            SearchRequestService.FormatConditionValuesForSearch(condition);
            Assert.Equal("O''Brien", condition.ConditionValues.Single().String);
        }
    }
}
