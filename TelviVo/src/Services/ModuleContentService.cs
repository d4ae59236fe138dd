/*
 * Static helpers over hydrated module DTOs. They delegate the primary attribute lookup to a fresh
 * UoW and pair each attribute-content entry with its attribute definition to build view models.
 * They also read an identifier value from the content linked to the module's work-order tab,
 * falling back to the user group id.
 */
using System.Collections.Generic;
using System.Linq;
using TelviVo.DataAccess.UoW;
using TelviVo.DataModel.TransferObjects;
using TelviVo.ViewModel;

namespace TelviVo.Services
{
    public class ModuleContentService
    {

		public static string GetPrimaryModuleAttributeContentValue(ModuleHydratedDTO module, ModuleContentHydratedDTO content)
		{

            // Creates a new UoW for each call.
            return new UoW().ModuleContents.GetPrimaryModuleAttributeContentValue(module, content);
		}

		public static List<ModuleAttributeContentVM> CreateModuleAttributeContentViewModels(ModuleContentHydratedDTO hydratedModuleContent, IEnumerable<ModuleAttributeDTO> moduleAttributes)
		{
    		// Null content, a null content list or null attributes produce an empty list instead
    		// of an exception.
    		if (hydratedModuleContent?.ModuleAttributeContents == null
                || moduleAttributes == null)
                return new List<ModuleAttributeContentVM>();

            // GroupJoin followed by SelectMany with DefaultIfEmpty is a left outer join. Each
            // content entry yields one view model per matching attribute, or one with a null
            // attribute when nothing matches. If two attributes share an id, that content entry
            // yields two view models.
            return new List<ModuleAttributeContentVM>(hydratedModuleContent.ModuleAttributeContents
				.GroupJoin(moduleAttributes, mac => mac.ModuleAttributeId, attr => attr.ModuleAttributeId,
					(mac, macList) => new { mac, macList }).SelectMany(a => a.macList.DefaultIfEmpty(), 
						(a, ma) => new ModuleAttributeContentVM(hydratedModuleContent, a.mac, ma)));
		}

        public static string GetGalralinNumber(ModuleHydratedDTO module, ModuleContentHydratedDTO moduleContent, int userGroupId)
        {
            // Takes the first WorkOrders-type tab found across all layouts, in layout order.
            var actionTab = module.Module.ModuleLayouts.SelectMany(x => x.Tabs).Where(x=>x.TabTypeId == (int)DataModel.Enum.TabType.WorkOrders).FirstOrDefault();
            if (actionTab != null)
            {
                // Finds the content entry whose attribute id equals the tab's
                // GalralinModuleAttributeId.
                ModuleAttributeContentDTO GalralinNumberContent = moduleContent.ModuleAttributeContents.FirstOrDefault(x => x.ModuleAttributeId == actionTab.GalralinModuleAttributeId);
                if(GalralinNumberContent != null)
                {
                    // Tries the typed value collections in a fixed order and returns the first
                    // value of the first non-empty one. For example, with no bits or dates and
                    // Decimals holding 12.5, the result is "12.5". Numbers and dates are formatted
                    // with the current culture.
                    if (GalralinNumberContent.ModuleAttributeContentBits.Count > 0)
                        return GalralinNumberContent.ModuleAttributeContentBits.First().Value.ToString();
                    else if (GalralinNumberContent.ModuleAttributeContentDateTimeOffsets.Count > 0)
                        return GalralinNumberContent.ModuleAttributeContentDateTimeOffsets.First().Value.ToString();
                    else if (GalralinNumberContent.ModuleAttributeContentDecimals.Count > 0)
                        return GalralinNumberContent.ModuleAttributeContentDecimals.First().Value.ToString();
                    else if (GalralinNumberContent.ModuleAttributeContentInts.Count > 0)
                        return GalralinNumberContent.ModuleAttributeContentInts.First().Value.ToString();
                    else if (GalralinNumberContent.ModuleAttributeContentTexts.Count > 0)
                        return GalralinNumberContent.ModuleAttributeContentTexts.First().Value;
                    else if (GalralinNumberContent.ModuleAttributeContentUserGroups.Count > 0)
                        return GalralinNumberContent.ModuleAttributeContentUserGroups.First().Value.ToString();
                    else if (GalralinNumberContent.ModuleAttributeContentValues.Count > 0)
                        return GalralinNumberContent.ModuleAttributeContentValues.First().Value.ToString();
                    else if (GalralinNumberContent.ModuleAttributeContentVarchars.Count > 0)
                        return GalralinNumberContent.ModuleAttributeContentVarchars.First().Value;
                }
            }

            // Reached when there is no work-order tab, no matching content, or every value
            // collection is empty; for example, userGroupId 7 gives "7".
            return userGroupId.ToString();
        }

	}
}
