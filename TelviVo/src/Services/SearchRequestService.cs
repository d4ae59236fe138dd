/*
 * Builds, checks and runs searches over module content, going to the remote service when the
 * network is up and to local caches when it is not. Static tables give each field type its allowed
 * operators and condition value type. BuildSearchRequest and GetRelatedModuleContentSearchRequest
 * build requests that Search then runs. FormatConditionValuesForSearch and ConditionHasValue
 * prepare and check single conditions. All state is static: the data unit of work is resolved anew
 * on each access, and the SQLite unit of work is created once and then reused.
 */
using Microsoft.AppCenter.Crashes;
using Unity;
using TelviVo.DataAccess.UoW;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.Search.TransferObjects;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Model;
using TelviVo.SQLiteAccess.UoW;
using TelviVo.UnityHelpers;
using TelviVo.ViewModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace TelviVo.Services
{
    public class SearchRequestService
    {
        private static SQLiteAccess.UoW.UoW _sqluow;
        /// <summary>
        /// Resolved from the Unity container on every access rather than cached, so each use gets
        /// whatever the container hands back at that moment.
        /// </summary>
        private static DataAccess.UoW.UoW UoW => UnityConfig.GetConfiguredContainer().Resolve<DataAccess.UoW.UoW>();
        /// <summary>
        /// Created on first access and kept for the process lifetime; the cached related-content
        /// search reads through it.
        /// </summary>
        public static SQLiteAccess.UoW.UoW SqlUoW => _sqluow ?? (_sqluow = new SQLiteAccess.UoW.UoW());
        public static List<FieldType> ValidSearchAttributeFieldTypes = new List<FieldType>
        {
            FieldType.Text,
            FieldType.LongText,
            FieldType.WholeNumber,
            FieldType.Decimal,
            FieldType.Date,
            FieldType.Time,
            FieldType.YesNo,
            FieldType.Select,
            FieldType.MultiSelect
        };

        /// <summary>
        /// The narrower operator lists below pick entries from this list by index, so inserting,
        /// removing or reordering entries here changes which operators they hold. Operator.NotLike
        /// appears twice, under "Not Like" at index 9 and "Does Not Contain" at index 11.
        /// </summary>
        public static List<OperatorListItem> Operators = new List<OperatorListItem>
        {
            new OperatorListItem {Operator = Operator.Equals, DisplayName = "Equals"},
            new OperatorListItem {Operator = Operator.NotEquals, DisplayName = "Not Equals"},
            new OperatorListItem {Operator = Operator.Any, DisplayName = "Any"},
            new OperatorListItem {Operator = Operator.NotAny, DisplayName = "Not Any"},
            new OperatorListItem {Operator = Operator.GreaterThan, DisplayName = "Greater Than"},
            new OperatorListItem {Operator = Operator.LessThan, DisplayName = "Less Than"},
            new OperatorListItem {Operator = Operator.GreaterThanEqual, DisplayName = "Greater Than Or Equal To"},
            new OperatorListItem {Operator = Operator.LessThanEqual, DisplayName = "Less Than Or Equal To"},
            new OperatorListItem {Operator = Operator.Contains, DisplayName = "Contains"},
            new OperatorListItem {Operator = Operator.NotLike, DisplayName = "Not Like"},
            new OperatorListItem {Operator = Operator.Like, DisplayName = "Like"},
            new OperatorListItem {Operator = Operator.NotLike, DisplayName = "Does Not Contain"}
        };

        /// <summary>
        /// Indices 0, 1, 4, 5, 6 and 7 give Equals, Not Equals, Greater Than, Less Than, Greater
        /// Than Or Equal To and Less Than Or Equal To.
        /// </summary>
        private static List<OperatorListItem> DateAndTimeAttributeOperators = new List<OperatorListItem>
        {
            Operators[0],
            Operators[1],
            Operators[4],
            Operators[5],
            Operators[6],
            Operators[7]
        };

        /// <summary>
        /// Indices 0 to 3 give Equals, Not Equals, Any and Not Any.
        /// </summary>
        private static List<OperatorListItem> SelectAttributeOperators = new List<OperatorListItem>
        {
            Operators[0],
            Operators[1],
            Operators[2],
            Operators[3],
        };

        private static List<OperatorListItem> MultiSelectAttributeOperators = new List<OperatorListItem>
        {
            Operators[0],
            Operators[1],
            Operators[2],
            Operators[3],
        };

        private static List<OperatorListItem> NumericAttributeOperators = new List<OperatorListItem>
        {
            Operators[0],
            Operators[1],
            Operators[4],
            Operators[5],
            Operators[6],
            Operators[7]
        };

        /// <summary>
        /// Indices 10, 8, 9 and 11 give Like, Contains, Not Like and Does Not Contain, in that
        /// display order.
        /// </summary>
        private static List<OperatorListItem> TextAttributeOperators = new List<OperatorListItem>
        {
            Operators[10],
            Operators[8],
            Operators[9],
            Operators[11]
        };

        private static List<OperatorListItem> BooleanAttributeOperators = new List<OperatorListItem>
        {
            Operators[0]
        };

        /// <summary>
        /// Unlike ValidSearchAttributeFieldTypes and ConditionValueTypeMap, this map also has an
        /// entry for FieldType.Bool, which shares the Equals-only list with YesNo.
        /// </summary>
        public static Dictionary<FieldType, List<OperatorListItem>> SearchOperatorsMap = new Dictionary<FieldType, List<OperatorListItem>>
        {
            {FieldType.Text, TextAttributeOperators },
            {FieldType.LongText, TextAttributeOperators },
            {FieldType.WholeNumber, NumericAttributeOperators },
            {FieldType.Decimal, NumericAttributeOperators },
            {FieldType.Date, DateAndTimeAttributeOperators },
            {FieldType.Time, DateAndTimeAttributeOperators },
            {FieldType.YesNo, BooleanAttributeOperators },
            {FieldType.Select, SelectAttributeOperators },
            {FieldType.MultiSelect, MultiSelectAttributeOperators },
            {FieldType.Bool, BooleanAttributeOperators }
        };

        /// <summary>
        /// Has no entry for FieldType.Bool, so an indexer lookup with that key throws
        /// KeyNotFoundException.
        /// </summary>
        public static Dictionary<FieldType, ConditionValueType> ConditionValueTypeMap = new Dictionary<FieldType, ConditionValueType>
        {
            {FieldType.Text, ConditionValueType.String},
            {FieldType.LongText, ConditionValueType.String},
            {FieldType.WholeNumber, ConditionValueType.Int},
            {FieldType.Decimal, ConditionValueType.Decimal},
            {FieldType.Date, ConditionValueType.DateTime},
            {FieldType.Time, ConditionValueType.DateTime},
            {FieldType.YesNo, ConditionValueType.Bit},
            {FieldType.Select, ConditionValueType.Value},
            {FieldType.MultiSelect, ConditionValueType.Value}
        };

        /// <summary>
        /// Wraps each module-attribute condition in a list item for the advanced search screen;
        /// other condition types are dropped. A null condition list or module gives an empty list.
        /// </summary>
        public static List<AdvancedSearchConditionListItem> CreateAdvancedSearchConditionListItems(List<ConditionDTO> conditions, ModuleHydratedDTO module)
        {
            var results = new List<AdvancedSearchConditionListItem>();
            try
            {
                if (conditions != null && module != null)
                {
                    foreach (var condition in conditions.Where(x => x.ConditionTypeId == (int)ConditionType.ModuleAttributeCondtion))
                    {
                        // The attribute is matched by the first ModuleAttributeCondition's id; if
                        // the condition has none, or no attribute matches, the item is built with
                        // a null attribute.
                        var moduleAttribute =
                            module.Module.ModuleAttributes.FirstOrDefault(
                                x => x.ModuleAttributeId == condition.ModuleAttributeConditions?.FirstOrDefault()?.ModuleAttributeId);
                        results.Add(new AdvancedSearchConditionListItem(condition, moduleAttribute, true));
                    }
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                var attributes = new Dictionary<string, string> { { "Analytics Message", "Exception in SearchRequestService:GetAdvancedSearchConditionListItems method." } };
                Crashes.TrackError(e, attributes);
                UoW.Logs.LogMessage(new LogDTO { Message = "Exception in SearchRequestService:GetAdvancedSearchConditionListItems method.", Ex = e });
            }
            return results;
        }

        /// <summary>
        /// Tells whether a condition value holds something usable for its value type; a value type
        /// not listed falls through to false.
        /// </summary>
        public static bool ConditionHasValue(ConditionValueDTO conditionValue, ConditionValueType conditionValueType)
        {
            switch (conditionValueType)
            {
                case ConditionValueType.Value:
                    return conditionValue.Value.HasValue;
                case ConditionValueType.String:
                    return !string.IsNullOrEmpty(conditionValue.String);
                case ConditionValueType.Int:
                    // An Int condition also counts as filled when only its String is set, matching
                    // the String fallback that BuildSearchRequest uses for text it cannot parse as
                    // a whole number.
                    return conditionValue.Int.HasValue ||
                           !string.IsNullOrEmpty(conditionValue.String);
                case ConditionValueType.Decimal:
                    // The decimal is stored as text and parsed with the current culture only as a
                    // check, so "12.5" counts as filled while "" or "abc" does not.
                    return double.TryParse(conditionValue.Decimal, out double result);
                case ConditionValueType.DateTime:
                    return conditionValue.DateTimeOffset.HasValue;
                case ConditionValueType.Bit:
                    return conditionValue.Bit.HasValue;
                case ConditionValueType.Geo:
                    // A zero distance still counts as filled; only a negative distance does not.
                    return conditionValue.ConditionValueGeo.Distance >= 0;
            }
            return false;
        }

        /// <summary>
        /// Edits the condition's values in place and returns the same instance. For String, Int and
        /// Decimal value types, single quotes in each value's String are doubled. Other value types
        /// pass through unchanged.
        /// </summary>
        public static ConditionDTO FormatConditionValuesForSearch(ConditionDTO condition)
        {
            ConditionValueType conditionValueType = (ConditionValueType)condition.ConditionValueTypeId;
            switch (conditionValueType)
            {
                case ConditionValueType.String:
                case ConditionValueType.Int:
                case ConditionValueType.Decimal:
                    foreach (var conditionValue in condition.ConditionValues)
                    {
                        // Values that already contain a doubled quote are skipped, so calling this
                        // twice does not double them again; the trim only happens along with the
                        // escaping.
                        if (!string.IsNullOrEmpty(conditionValue.String) && conditionValue.String.IndexOf("''") < 0)
                        {
                            // Example: " O'Brien " becomes "O''Brien". The Decimal text property
                            // is not touched here.
                            conditionValue.String = conditionValue.String.Trim().Replace("'", "''");
                        }
                    }
                    break;
            }
            return condition;
        }

        /// <summary>
        /// When connected, the request goes to the remote search regardless of searchType and
        /// results are built with the flag set to true. Offline, the search type picks a cache
        /// search whose results carry false; any other search type gives an empty list.
        /// </summary>
        public static async Task<List<ModuleContentVM>> Search(ModuleContentSearchRequest searchRequest, ModuleHydratedDTO module, SearchType searchType)
        {
            var results = new List<ModuleContentVM>();
            if (UoW.Admins.ConnectedToNetwork())
            {
                results = (await UoW.ModuleContents.SearchModuleContent(searchRequest)).Select(content =>
                  new ModuleContentVM(content, module, true)
                ).ToList();
            }
            else
            {
                switch (searchType)
                {
                    case SearchType.ModuleContent:
                        results = SearchCachedModuleContent(searchRequest, module);
                        break;
                    case SearchType.RelatedModuleContent:
                            results = SearchCachedRelatedModuleContent(searchRequest, module);
                        break;
                }
            }
            return results;
        }

        /// <summary>
        /// Expects the shape built by GetRelatedModuleContentSearchRequest: the content id is the
        /// first condition's first value Int, and the link id is its first related-content
        /// condition's ModuleModuleId.
        /// </summary>
        private static List<ModuleContentVM> SearchCachedRelatedModuleContent(ModuleContentSearchRequest searchRequest, ModuleHydratedDTO module)
        {
            var results = new List<ModuleContentVM>();
            var moduleContentId = searchRequest.Filter.Conditions.FirstOrDefault()?.ConditionValues
                .FirstOrDefault()?.Int;
            var moduleModuleId =
                searchRequest.Filter.Conditions.FirstOrDefault()?.RelatedModuleContentConditions
                    .FirstOrDefault()?.ModuleModuleId ?? 0;
            // Both ids must be positive, otherwise no lookup is made and the result is empty.
            if (moduleContentId.HasValue && moduleContentId > 0 && moduleModuleId > 0)
            {
                results = SqlUoW.ModuleContents.GetRelatedModuleContentForModuleContentId(
                    moduleContentId.Value, moduleModuleId).Select(content =>
                    new ModuleContentVM(content, module, false)).ToList();
            }
            return results;
        }

        private static List<ModuleContentVM> SearchCachedModuleContent(ModuleContentSearchRequest searchRequest, ModuleHydratedDTO module)
        {
            // Plain cached searches go through the data unit of work, while related content is
            // read through the SQLite unit of work.
            var results = UoW.ModuleContents.SearchCachedModuleContent(searchRequest).Select(content => new ModuleContentVM(content, module, false)).ToList();
            return results;
        }

        /// <summary>
        /// Builds one condition and one display field for each search attribute, joined with OR, so
        /// content matching the query on any attribute is returned. The query is read as a string
        /// and must not be null, since several branches call methods on it. Results sort ascending.
        /// </summary>
        public static ModuleContentSearchRequest BuildSearchRequest(ModuleHydratedDTO hydratedModule, string searchQuery = "", int page = 1, int pageSize = 25, bool isScanning = false)
        {
            var searchRequest = new ModuleContentSearchRequest
            {
                SortDescending = false,
                Page = page,
                PageSize = pageSize,
                Filter = new FilterDTO(),
                DisplayFields = new List<DisplayFieldDTO>(),
                SortAttributes = new List<SortAttributeDTO>()
            };
            searchRequest.Filter.LogicalOperatorId = (int)LogicalOperator.Or;
            searchRequest.Filter.ModuleId = hydratedModule.Module.ModuleId;

            // Normal search uses attributes flagged for mobile search or marked primary.
            var searchAttributes = hydratedModule.Module.ModuleAttributes.FindAll((ModuleAttributeDTO ma) => ma.IsMobileSearch || ma.IsPrimaryAttribute);
            if (isScanning)
            {
                // When scanning, the attribute choice is replaced by scannable-search attributes
                // plus the primary one.
                searchAttributes = hydratedModule.Module.ModuleAttributes.FindAll(x => x.IsScannableSearch || x.IsPrimaryAttribute).ToList();
            }
            foreach (var searchAttribute in searchAttributes)
            {
                var displayField = new DisplayFieldDTO
                {
                    ModuleAttributeId = searchAttribute.ModuleAttributeId
                };
                var condition = new ConditionDTO
                {
                  ConditionTypeId = (int)ConditionType.ModuleAttributeCondtion,
                };
                if (searchAttribute.FieldTypeId == (int)FieldType.LongText || searchAttribute.FieldTypeId == (int)FieldType.Text)
                {
                    condition.ConditionValueTypeId = (int)ConditionValueType.String;
                    // Text fields always use Like with the trimmed query, even when the query is
                    // empty.
                    condition.OperatorId = (int)Operator.Like;
                    var conditionValue = new ConditionValueDTO
                    {
                        String = searchQuery.Trim()
                    };
                    condition.ConditionValues.Add(conditionValue);
                }
                else if (searchAttribute.FieldTypeId == (int)FieldType.WholeNumber)
                {
                    var trimmedSearchQuery = searchQuery;
                    // The prefix check is made on the original query, but Replace removes every
                    // occurrence, not only the leading one.
                    if (!string.IsNullOrEmpty(searchAttribute.Prefix) && searchQuery.StartsWith(searchAttribute.Prefix))
                    {
                        trimmedSearchQuery = trimmedSearchQuery.Replace(searchAttribute.Prefix, "");
                    }
                    if (!string.IsNullOrEmpty(searchAttribute.Suffix) && searchQuery.EndsWith(searchAttribute.Suffix))
                    {
                        trimmedSearchQuery = trimmedSearchQuery.Replace(searchAttribute.Suffix, "");
                    }
                    // Currency style under the invariant culture accepts thousands separators and
                    // currency signs. Example: prefix "#" and query "#1,200" leave "1,200", which
                    // parses to 1200 and gives an Equals condition.
                    if (int.TryParse(trimmedSearchQuery, NumberStyles.Currency, NumberFormatInfo.InvariantInfo,
                        out int result))
                    {
                        condition.ConditionValueTypeId = (int)ConditionValueType.Int;
                        condition.ConditionValues.Add(new ConditionValueDTO { Int = result });
                        condition.OperatorId = (int)Operator.Equals;
                    }
                    else
                    {
                        condition.ConditionValueTypeId = (int)ConditionValueType.String;
                        // The fallback Like condition uses the original query, including any
                        // prefix or suffix, not the stripped text.
                        condition.ConditionValues.Add(new ConditionValueDTO { Int = null, String = searchQuery });
                        condition.OperatorId = (int)Operator.Like;
                    }
                }
                else if (searchAttribute.FieldTypeId == (int)FieldType.Decimal)
                {
                    var trimmedSearchQuery = searchQuery;
                    if (!string.IsNullOrEmpty(searchAttribute.Prefix) && searchQuery.StartsWith(searchAttribute.Prefix))
                    {
                        trimmedSearchQuery = trimmedSearchQuery.Replace(searchAttribute.Prefix, "");
                    }
                    if (!string.IsNullOrEmpty(searchAttribute.Suffix) && searchQuery.EndsWith(searchAttribute.Suffix))
                    {
                        trimmedSearchQuery = trimmedSearchQuery.Replace(searchAttribute.Suffix, "");
                    }
                    // The parsed number is used only as a check; the condition stores the stripped
                    // text, so "$" as prefix and "$9.50" store "9.50" with Equals.
                    if (decimal.TryParse(trimmedSearchQuery, NumberStyles.Currency, NumberFormatInfo.InvariantInfo,
                        out decimal result))
                    {
                        condition.OperatorId = (int)Operator.Equals;
                        condition.ConditionValues.Add(new ConditionValueDTO { Decimal = trimmedSearchQuery });
                        condition.ConditionValueTypeId = (int)ConditionValueType.Decimal;
                    }
                    else
                    {
                        condition.OperatorId = (int)Operator.Like;
                        // Unlike the whole-number branch, the fallback here keeps the stripped
                        // text.
                        condition.ConditionValues.Add(new ConditionValueDTO { Decimal = null, String = trimmedSearchQuery });
                        condition.ConditionValueTypeId = (int)ConditionValueType.String;
                    }
                }
                else
                {
                    // Every other field type, including dates, selects and yes/no, is searched as
                    // a Like match on the untrimmed query text.
                    condition.ConditionValueTypeId = (int)ConditionValueType.String;
                    condition.OperatorId = (int)Operator.Like;
                    condition.ConditionValues.Add(new ConditionValueDTO { String = searchQuery });
                }
                condition.ModuleAttributeConditions.Add(new ModuleAttributeConditionDTO
                {
                  ModuleAttributeId = searchAttribute.ModuleAttributeId
                });
                searchRequest.Filter.Conditions.Add(condition);
                searchRequest.DisplayFields.Add(displayField);
            }
            // Sorts by the first search attribute; with none, by the module's first attribute, and
            // by 0 when the module has no attributes.
            searchRequest.SortAttributes.Add(new SortAttributeDTO
            {
                ModuleAttributeId = searchAttributes?.FirstOrDefault()?.ModuleAttributeId ?? hydratedModule?.Module?.ModuleAttributes?.FirstOrDefault()?.ModuleAttributeId ?? 0
            });
            return searchRequest;
        }
        /// <summary>
        /// Builds a single-condition request that asks for content linked to one content item
        /// through the given module-to-module link. The id rides in the value's Int even though the
        /// value type is Value.
        /// </summary>
        public static ModuleContentSearchRequest GetRelatedModuleContentSearchRequest(int moduleModuleId, int moduleContentId, ModuleHydratedDTO module)
        {
            return new ModuleContentSearchRequest
            {
                Filter = new FilterDTO
                {
                    ModuleId = module.Module.ModuleId,
                    LogicalOperatorId = (int)LogicalOperator.Or,
                    Conditions = new List<ConditionDTO>
                    {
                        new ConditionDTO
                        {
                            // This condition shape is the one SearchCachedRelatedModuleContent
                            // takes apart when offline.
                            ConditionTypeId = (int)ConditionType.RelatedModuleContentCondition,
                            OperatorId = (int)Operator.Any,
                            ConditionValueTypeId = (int)ConditionValueType.Value,
                            RelatedModuleContentConditions = new List<RelatedModuleContentConditionDTO>
                            {
                                new RelatedModuleContentConditionDTO
                                {
                                  ModuleModuleId = moduleModuleId
                                }
                            },
                            ConditionValues = new List<ConditionValueDTO>
                            {
                                new ConditionValueDTO
                                {
                                    Int = moduleContentId
                                }
                            }
                        }
                    }
                },
                DisplayFields = ModuleService.GetSimpleSearchAttributesForModule(module).Select(x => new DisplayFieldDTO
                {
                    ModuleAttributeId = x.ModuleAttributeId
                }).ToList(),
                SortAttributes = new List<SortAttributeDTO>
                {
                  new SortAttributeDTO
                  {
                      // Sorts by the primary attribute when there is one, else by the first
                      // attribute; First() throws if the module has no attributes.
                      ModuleAttributeId = module.Module.ModuleAttributes.FirstOrDefault(x => x.IsPrimaryAttribute)?.ModuleAttributeId ?? module.Module.ModuleAttributes.First().ModuleAttributeId
                  }
                },
                PageSize = 10000,
                Page = 1,
                SortDescending = false
            };
        }
    }
}
