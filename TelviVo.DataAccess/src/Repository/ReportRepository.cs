/*
 * Builds and stores the saved search requests that the report screens use. LoadSearchRequest first
 * builds one ModuleContentSearchRequest for each of the user's modules that has surveys, and hands
 * the whole list to the local Reports store. It then fetches a hydrated geo report from the
 * company server and stores that too. Each request starts on page 1 with 25 rows, takes its
 * display fields from the location module's attributes, sorts on a primary attribute and uses an
 * AND filter. The filter's conditions depend on whether the module is the location module or
 * another survey module. UoW and SqlUoW supply the modules, settings, value lists and session
 * data.
 */
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataModel.Search.TransferObjects;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Tables;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;
using static TelviVo.DataModel.Constants.Enums;
using TelviVo.DataAccess.Properties;

namespace TelviVo.DataAccess.Repository
{
    /// <summary>
    /// Report repository that prepares the search data for reports and geo reports and saves it
    /// through SqlUoW.Reports.
    /// </summary>
    public class ReportRepository : Repository<ReportDTO>, IReportRepository
    {

        #region Methods

        /// <summary>
        /// Runs the two loading steps in a fixed order. The module search requests are handed to
        /// the local store before any network call is made for the geo report.
        /// </summary>
        public void LoadSearchRequest()
        {
            //Save the informaiton in the local Report Request Section;
            SqlUoW.Reports.AddModuleContentRequest(GetModuleContentSearchRequest());

            // Stores something only when the setting exists, the device is online, the setting
            // value is not blank and the server answers with a success status.
            LoadGeoSearch();

        }

        /// <summary>
        /// Returns one request for each of the user's modules that has at least one survey, so no
        /// such modules gives an empty list. A module whose name equals the location module's name
        /// gets the location filters. Every other module gets a single status filter.
        /// </summary>
        private List<ModuleContentSearchRequest> GetModuleContentSearchRequest()
        {
            //Get the Location Module. It is usually 1 but companies do change it
            int moduleId = int.Parse(SqlUoW.GlobalSettings.GetGlobalSettingByName("Location ModuleId")?.Value ?? "1");
            List<ModuleContentSearchRequest> requests = new List<ModuleContentSearchRequest>();

            // Only modules with at least one ModuleSurveys entry are kept. This collection is only
            // iterated below.
            ObservableCollection<ModuleHydratedDTO> modules = new ObservableCollection<ModuleHydratedDTO>(UoW.Modules.GetModulesForUser().Where(x => x.Module.ModuleSurveys.Any()));

            //Get the Module Request for every survey (usually 1)
            foreach (var survey in modules)
            {
                // Every request starts ascending, on page 1 with 25 rows, and with an empty
                // filter. One of the two branches below fills in the filter.
                ModuleContentSearchRequest moduleContentRequest = new ModuleContentSearchRequest();
                moduleContentRequest.SortDescending = false;
                moduleContentRequest.Page = 1;
                moduleContentRequest.PageSize = 25;
                moduleContentRequest.Filter = new FilterDTO();

                // Display fields come from the location module (moduleId), not from the current
                // module, so every request lists the same columns. These are the attributes
                // flagged for mobile search, as primary, or for record permission.
                moduleContentRequest.DisplayFields = new List<DisplayFieldDTO>();
                //Get all Attribtues 
                foreach (var attribute in SqlUoW.Modules.GetAllModuleAttributes(moduleId).Where(x => x.IsMobileSearch || x.IsPrimaryAttribute || x.IsRecordPermission))
                {
                    moduleContentRequest.DisplayFields.Add(new DisplayFieldDTO()
                    {
                        ModuleAttributeId = attribute.ModuleAttributeId
                    });
                }

                // Each branch adds exactly one sort attribute: the primary attribute's id, or 0
                // when no attribute is flagged primary.
                moduleContentRequest.SortAttributes = new List<SortAttributeDTO>();

                // Reused for each address-type condition. Each condition is added to the filter as
                // soon as it is built, so this variable only ever holds the latest one.
                ConditionDTO filterpropcond = null;
                ModuleAttributeDTO moduleAttribute;
                
                // Reloaded on each loop pass. The location branch runs only when this is non-null
                // and its module name exactly equals the current module's name (a case-sensitive
                // Equals).
                ModuleHydratedDTO hydratedLocationModule = SqlUoW.Modules.GetHydratedModule(moduleId);

                //Set up the sort for each survey to be based off the LOCATION Module. Also check to see that the module is a location module
                if (hydratedLocationModule != null && survey.Module.Name.Equals(hydratedLocationModule.Module.Name))
                {
                    //Building ID
                    moduleContentRequest.SortAttributes.Add(new SortAttributeDTO()
                    {
                        ModuleAttributeId = hydratedLocationModule.Module.ModuleAttributes.Where(x => x.IsPrimaryAttribute)
                            .FirstOrDefault()?.ModuleAttributeId ?? 0,
                    });

                    // Conditions added below are combined with AND, so a row must satisfy every
                    // one of them. The filter targets the location module's id.
                    moduleContentRequest.Filter.LogicalOperatorId = (int)LogicalOperatorsEnum.AND;
                    moduleContentRequest.Filter.ModuleId = hydratedLocationModule.Module.ModuleId;

                    //Building Id is Null/Empty
                    moduleAttribute = hydratedLocationModule.Module.ModuleAttributes
                        .FirstOrDefault(x =>
                        (x.Name.Equals("Building Id", StringComparison.OrdinalIgnoreCase) ||
                        x.Name.Equals("BuildingId", StringComparison.OrdinalIgnoreCase) ||
                        x.ModuleAttributeId == 327) &&
                        x.ModuleId == moduleId);
                    // Each attribute below is found either by one of several spellings of its
                    // name, compared case-insensitively, or by a fixed attribute id, and it must
                    // belong to moduleId. When nothing matches, that condition is left out and the
                    // other conditions are still built.
                    if (moduleAttribute != null)
                    {
                        // Each address-type condition is IsNullOrEmpty with an empty value and the
                        // module attribute condition type. The filter-level operator is AND.
                        filterpropcond = new ConditionDTO()
                        {
                            ConditionValueTypeId = (int)ConditionValueTypesEnum.String,
                            OperatorId = (int)OperatorsEnum.IsNullOrEmpty,
                            ConditionTypeId = (int)ConditionTypesEnum.ModuleAttributeCondition,
                            ModuleAttributeConditions = new List<ModuleAttributeConditionDTO>()
                            {
                                new ModuleAttributeConditionDTO()
                                {
                                    ModuleAttributeId = moduleAttribute.ModuleAttributeId
                                }
                            },
                            ConditionValues = new List<ConditionValueDTO>() { new ConditionValueDTO() }
                        };
                        // Added straight to Filter.Conditions, which the new FilterDTO created
                        // earlier has to provide as a list.
                        moduleContentRequest.Filter.Conditions.Add(filterpropcond);
                    }

                    //Address1
                    moduleAttribute = hydratedLocationModule.Module.ModuleAttributes
                        .FirstOrDefault(x =>
                        (x.Name.Equals("Address1", StringComparison.OrdinalIgnoreCase) ||
                        x.Name.Equals("Address", StringComparison.OrdinalIgnoreCase) ||
                        x.Name.Equals("Address 1", StringComparison.OrdinalIgnoreCase) ||
                        x.ModuleAttributeId == 316) &&
                        x.ModuleId == moduleId);
                    // Same IsNullOrEmpty pattern as the building condition, applied to the first
                    // address line attribute.
                    if (moduleAttribute != null)
                    {
                        filterpropcond = new ConditionDTO()
                        {
                            ConditionValueTypeId = (int)ConditionValueTypesEnum.String,
                            OperatorId = (int)OperatorsEnum.IsNullOrEmpty,
                            ConditionTypeId = (int)ConditionTypesEnum.ModuleAttributeCondition,
                            ModuleAttributeConditions = new List<ModuleAttributeConditionDTO>()
                            {
                                new ModuleAttributeConditionDTO()
                                {
                                    ModuleAttributeId = moduleAttribute.ModuleAttributeId
                                }
                            },
                            ConditionValues = new List<ConditionValueDTO>() { new ConditionValueDTO() }
                        };
                        moduleContentRequest.Filter.Conditions.Add(filterpropcond);
                    }

                    //City
                    moduleAttribute = hydratedLocationModule.Module.ModuleAttributes
                        .FirstOrDefault(x =>
                        (x.Name.Equals("City", StringComparison.OrdinalIgnoreCase) ||
                        x.ModuleAttributeId == 318) &&
                        x.ModuleId == moduleId);
                    // Same IsNullOrEmpty pattern, applied to the city attribute. Only one name
                    // spelling is checked besides the fixed id.
                    if (moduleAttribute != null)
                    {
                        filterpropcond = new ConditionDTO()
                        {
                            ConditionValueTypeId = (int)ConditionValueTypesEnum.String,
                            OperatorId = (int)OperatorsEnum.IsNullOrEmpty,
                            ConditionTypeId = (int)ConditionTypesEnum.ModuleAttributeCondition,
                            ModuleAttributeConditions = new List<ModuleAttributeConditionDTO>()
                            {
                                new ModuleAttributeConditionDTO()
                                {
                                    ModuleAttributeId = moduleAttribute.ModuleAttributeId
                                }
                            },
                            ConditionValues = new List<ConditionValueDTO>() { new ConditionValueDTO() }
                        };
                        moduleContentRequest.Filter.Conditions.Add(filterpropcond);
                    }

                    //PropertyId
                    moduleAttribute = hydratedLocationModule.Module.ModuleAttributes
                        .FirstOrDefault(x =>
                        (x.Name.Equals("PropertyId", StringComparison.OrdinalIgnoreCase) ||
                        x.Name.Equals("Property Id", StringComparison.OrdinalIgnoreCase) ||
                        x.ModuleAttributeId == 383) &&
                        x.ModuleId == moduleId);
                    // Same IsNullOrEmpty pattern, applied to the property id attribute.
                    if (moduleAttribute != null)
                    {
                        filterpropcond = new ConditionDTO()
                        {
                            ConditionValueTypeId = (int)ConditionValueTypesEnum.String,
                            OperatorId = (int)OperatorsEnum.IsNullOrEmpty,
                            ConditionTypeId = (int)ConditionTypesEnum.ModuleAttributeCondition,
                            ModuleAttributeConditions = new List<ModuleAttributeConditionDTO>()
                            {
                                new ModuleAttributeConditionDTO()
                                {
                                    ModuleAttributeId = moduleAttribute.ModuleAttributeId
                                }
                            },
                            ConditionValues = new List<ConditionValueDTO>() { new ConditionValueDTO() }
                        };
                        moduleContentRequest.Filter.Conditions.Add(filterpropcond);
                    }

                    //Status Condition
                    bool isBeta = SqlUoW.Companies.GetById<Company>(SqlUoW.Sessions.CompanyId).Name != "Xamarin";
                    // isBeta is true whenever the session company's name differs from one fixed
                    // name. It picks the fallback attribute id used to find the status attribute
                    // and the fallback value id for Active, and it decides whether the code filter
                    // further down is added.
                    moduleAttribute = hydratedLocationModule.Module.ModuleAttributes
                    .FirstOrDefault(x =>
                        (x.Name.Equals("Status", StringComparison.OrdinalIgnoreCase) ||
                        x.Name.Equals("Location Status", StringComparison.OrdinalIgnoreCase) ||
                        x.Name.Equals("LocationStatus", StringComparison.OrdinalIgnoreCase) ||
                        x.ModuleAttributeId == (isBeta ? 314 : 42)
                        )
                        && x.ModuleId == moduleId);

                    // Unlike the address checks, the status condition is an IsEqualTo match
                    // against a value-list entry id, so its value type is Value rather than
                    // String.
                    if (moduleAttribute != null)
                    {
                        // An attribute without a value list falls back to list 1. If no row is
                        // found, valueListDTO stays null and the fallback id further down is used.
                        var valueList = SqlUoW.ValueLists.GetByValueListId(moduleAttribute.ValueListId ?? 1);
                        ValueListDTO valueListDTO = null;
                        if(valueList != null)
                        {
                            // The row's Data column holds the value list as JSON, which is parsed
                            // into its entries here.
                            valueListDTO = JsonConvert.DeserializeObject<ValueListDTO>(valueList.Data);
                        }

                        moduleContentRequest.Filter.Conditions.Add(new ConditionDTO()
                        {
                            ConditionValueTypeId = (int)ConditionValueTypesEnum.Value,
                            OperatorId = (int)OperatorsEnum.IsEqualTo,
                            ConditionTypeId = (int)ConditionTypesEnum.ModuleAttributeCondition,
                            ModuleAttributeConditions = new List<ModuleAttributeConditionDTO>()
                            {
                                new ModuleAttributeConditionDTO()
                                {
                                    ModuleAttributeId = moduleAttribute.ModuleAttributeId
                                }
                            },
                            ConditionValues = new List<ConditionValueDTO>()
                            {
                          /*Check act_ValueList table for Status where Value = "Active"
                          If Beta use - 371
                          If NOT Beta use - 1*/
                                new ConditionValueDTO()
                                {
                                    // Uses the id of the entry whose Value is exactly "Active",
                                    // compared case-sensitively. If the list, its values or that
                                    // entry is missing, it falls back to 371 when isBeta and to 1
                                    // otherwise. For example, a list whose Active entry has id 55
                                    // gives 55 whatever isBeta is.
                                    Value = valueListDTO?.ValueListValues?.FirstOrDefault(x => x.Value == "Active")?.ValueListValueId ?? (isBeta ? 371 : 1)
                                }
                            }
                        });
                    }

                    // Only when isBeta is true does the location filter get one more condition, on
                    // attribute 326, matching sixteen fixed value ids.
                    if (isBeta)
                    {
                        //Get Codes with the ID's 41249,	41255,	41259,	41261,	41274,	41276,	41277,	41285,	41297,	41298,	41299,	41302,	41304,	41312,	41322,	41323
                        moduleAttribute = hydratedLocationModule.Module.ModuleAttributes.FirstOrDefault(x => x.ModuleAttributeId == 326 && x.ModuleId == moduleId);

                        // This lookup uses the id only, with no name fallback. The condition is
                        // omitted when attribute 326 is not found in moduleId.
                        if (moduleAttribute != null)
                        {
                            // One IsEqualTo condition that carries several ConditionValues.
                            // Whatever evaluates the request decides how these values are
                            // combined.
                            moduleContentRequest.Filter.Conditions.Add(new ConditionDTO()
                            {
                                ConditionValueTypeId = (int)ConditionValueTypesEnum.Value,
                                OperatorId = (int)OperatorsEnum.IsEqualTo,
                                ConditionTypeId = (int)ConditionTypesEnum.ModuleAttributeCondition,
                                ModuleAttributeConditions = new List<ModuleAttributeConditionDTO>()
                                {
                                    new ModuleAttributeConditionDTO()
                                    {
                                        ModuleAttributeId = moduleAttribute.ModuleAttributeId
                                    }
                                },
                                ConditionValues = new List<ConditionValueDTO>()
                                {
                                    new ConditionValueDTO()
                                    {
                                        Value = 41249
                                    },
                                    new ConditionValueDTO()
                                    {
                                        Value = 41255
                                    },
                                    new ConditionValueDTO()
                                    {
                                        Value = 41259
                                    },
                                    new ConditionValueDTO()
                                    {
                                        Value = 41261
                                    },
                                    new ConditionValueDTO()
                                    {
                                        Value = 41274
                                    },
                                    new ConditionValueDTO()
                                    {
                                        Value = 41276
                                    },
                                    new ConditionValueDTO()
                                    {
                                        Value = 41277
                                    },
                                    new ConditionValueDTO()
                                    {
                                        Value = 41285
                                    },
                                    new ConditionValueDTO()
                                    {
                                        Value = 41297
                                    },
                                    new ConditionValueDTO()
                                    {
                                        Value = 41298
                                    },
                                    new ConditionValueDTO()
                                    {
                                        Value = 41299
                                    },
                                    new ConditionValueDTO()
                                    {
                                        Value = 41302
                                    },
                                    new ConditionValueDTO()
                                    {
                                        Value = 41304
                                    },
                                    new ConditionValueDTO()
                                    {
                                        Value = 41312
                                    },
                                    new ConditionValueDTO()
                                    {
                                        Value = 41322
                                    },
                                    new ConditionValueDTO()
                                    {
                                        Value = 41323
                                    }
                                }
                            });
                        }
                    }

                    // The location request is added only after all of its conditions are in place,
                    // so the stored request is complete.
                    requests.Add(moduleContentRequest);
                } //Inspection Module
                else
                {
                    //Inspection ID
                    moduleContentRequest.SortAttributes.Add(new SortAttributeDTO()
                    {
                        ModuleAttributeId = survey.Module.ModuleAttributes.Where(x => x.IsPrimaryAttribute)
                            .FirstOrDefault()?.ModuleAttributeId ?? 0,
                    });

                    // Non-location modules filter on their own module id, and they sort on their
                    // own primary attribute rather than on the location module's.
                    moduleContentRequest.Filter.LogicalOperatorId = (int)LogicalOperatorsEnum.AND;
                    moduleContentRequest.Filter.ModuleId = survey.Module.ModuleId;

                    //Inspection Status Condition
                    moduleAttribute = survey.Module.ModuleAttributes.FirstOrDefault(x => x.Name.Equals("Status", StringComparison.OrdinalIgnoreCase));
                    // Here the status attribute is found by the name Status alone, with no id
                    // fallback and no module id check. Without it, this request's filter has no
                    // conditions.
                    if (moduleAttribute != null)
                    {
                        // Same value-list fallback as in the location branch: list 1 when the
                        // attribute has none, and a null valueListDTO when no row exists.
                        var valueList = SqlUoW.ValueLists.GetByValueListId(moduleAttribute.ValueListId ?? 1);
                        ValueListDTO valueListDTO = null;
                        if (valueList != null)
                        {
                            valueListDTO = JsonConvert.DeserializeObject<ValueListDTO>(valueList.Data);
                        }

                        moduleContentRequest.Filter.Conditions.Add(new ConditionDTO()
                        {
                            ConditionValueTypeId = (int)ConditionValueTypesEnum.Value,
                            OperatorId = (int)OperatorsEnum.IsEqualTo,
                            ConditionTypeId = (int)ConditionTypesEnum.ModuleAttributeCondition,
                            ModuleAttributeConditions = new List<ModuleAttributeConditionDTO>()
                            {
                                new ModuleAttributeConditionDTO()
                                {
                                    ModuleAttributeId = moduleAttribute.ModuleAttributeId
                                }
                            },
                            ConditionValues = new List<ConditionValueDTO>()
                            {
                                //Active
                                new ConditionValueDTO()
                                {
                                    // When the Active entry is missing, the fallback here is
                                    // always 1, whatever isBeta would be.
                                    Value = valueListDTO?.ValueListValues?.FirstOrDefault(x => x.Value == "Active")?.ValueListValueId ?? 1
                                }
                            }
                        });
                    }
                    //Add to Requests
                    requests.Add(moduleContentRequest);
                }
            }


            // The list order follows the order of modules returned by GetModulesForUser, with one
            // entry per module that has surveys.
            return requests;
        }

        /// <summary>
        /// Fetches the report named by the Places Near Me Report setting and stores it through
        /// AddGeoRequest as a one-item list. A missing setting, no network connection, a blank
        /// setting value or a non-success response ends the method without storing anything.
        /// </summary>
        private void LoadGeoSearch()
        {

            var report = SqlUoW.GlobalSettings.GetGlobalSettingByName("Places Near Me Report");

            if (report != null)
            {
                // Connectivity is checked before the URL is built, so no HTTP request is attempted
                // while offline.
                if (UoW.Admins.ConnectedToNetwork())
                {
                    if (!string.IsNullOrWhiteSpace(report.Value))
                    {
                        //Hit the API to get the report back
                        string URI = SqlUoW.Sessions.CompanyURL + string.Format(Resources.GetHydratedReportURL, report.Value);
                        // The URL is the session company's base URL followed by the
                        // GetHydratedReportURL resource, formatted with the setting value as its
                        // only argument.
                        Task<HttpResponseMessage> builderSummaryResult = GetClient().GetAsync(URI);
                        // Reading Result waits synchronously for the response, so
                        // LoadSearchRequest returns only after this request completes.
                        HttpResponseMessage message = builderSummaryResult.Result;

                        // A non-success status or a missing body leaves the store unchanged and
                        // raises no error.
                        if (message.IsSuccessStatusCode && message.Content != null)
                        {
                            // The body is read synchronously and parsed as a single ReportDTO.
                            var result = JsonConvert.DeserializeObject<ReportDTO>(message.Content.ReadAsStringAsync().Result);
                            // AddGeoRequest takes a list, so the single report is wrapped in a new
                            // one-item list.
                            List<ReportDTO> list = new List<ReportDTO>();
                            list.Add(result);
                            SqlUoW.Reports.AddGeoRequest(list);
                        }

                    }
                }

            }

        }

        #endregion
    }
}
