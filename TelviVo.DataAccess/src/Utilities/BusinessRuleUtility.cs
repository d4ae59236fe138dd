/*
 * Applies a module's business rules to its attributes for one piece of content, hides panels left
 * without a visible attribute, and can later undo both. ApplyBusinessRules walks each rule,
 * condition and condition value. ApplyCondition looks for a matching content value, and
 * ApplyAction then switches attribute flags, recording each attribute's flags the first time it is
 * touched. SetPanelVisibility recomputes panel visibility and records the panels it hides.
 * RestoreAttributeValues puts the records back, and since they are static and keyed only by ids,
 * they are shared across every module and call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataAccess.Utilities
{
    public class BusinessRuleUtility
    {
        /// <summary>
        /// Static snapshots shared by every module and call; they are only read by RestoreAttributeValues,
        /// which drops each entry once it has been put back.
        /// </summary>
        static List<ModuleAttributeDTO> _originalValues = new List<ModuleAttributeDTO>();
        static List<PanelDTO> _originalPanelValues = new List<PanelDTO>();

        /// <summary>
        /// Synchronized on a static method locks on the class's Type, so this method and
        /// RestoreAttributeValues never run at the same time and never change the shared lists
        /// concurrently.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void ApplyBusinessRules(ModuleHydratedDTO module, ModuleContentHydratedDTO moduleContent)
        {
            // Conditions are not combined: each condition value is checked on its own, so a rule's
            // actions run once for every value that matches, and a filter with two conditions
            // fires if either one matches.
            foreach (var businessRule in module.BusinessRules)
            {
                foreach (var condition in businessRule.Filter.Conditions)
                {
                    foreach (var conditionValue in condition.ConditionValues)
                    {
                        ApplyCondition(condition, conditionValue, moduleContent, businessRule.Actions, module.Module.ModuleAttributes);
                    }
                }
            }

            // Runs after all rules so panel visibility follows the final attribute visibility.
            SetPanelVisibility(module.Module);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void RestoreAttributeValues(ModuleHydratedDTO module)
        {
            foreach (var moduleAttribute in module.Module.ModuleAttributes)
            {
                // Attributes with no recorded flags keep whatever values they have now.
                if (_originalValues.Any(x => x.ModuleAttributeId == moduleAttribute.ModuleAttributeId))
                {
                    var attribute = _originalValues.First(x => x.ModuleAttributeId == moduleAttribute.ModuleAttributeId);
                    moduleAttribute.IsActive = attribute.IsActive;
                    moduleAttribute.IsEditable = attribute.IsEditable;
                    moduleAttribute.IsVisible = attribute.IsVisible;
                    moduleAttribute.IsRequired = attribute.IsRequired;
                    // Dropping the entry lets the next ApplyBusinessRules call record fresh flags
                    // for this attribute.
                    _originalValues.Remove(attribute);
                }
            }

            foreach (var moduleLayout in module.Module.ModuleLayouts)
            {
                // Unlike SetPanelVisibility, this walks panels in tabs of every type.
                foreach (var panel in moduleLayout.Tabs.SelectMany(x => x.Panels))
                {
                    // A panel appears in the snapshot at most once.
                    var originalPanel = _originalPanelValues.FirstOrDefault(x => x.PanelId == panel.PanelId);
                    if (originalPanel != null)
                    {
                        // The snapshot entry is a copy taken before the panel was hidden.
                        panel.IsVisible = originalPanel.IsVisible;
                        _originalPanelValues.Remove(originalPanel);
                    }
                }
            }
        }

        /// <summary>
        /// A condition fires when any content value of its type, in one of the attributes the
        /// condition names, equals the condition value.
        /// </summary>
        static void ApplyCondition(ConditionDTO condition, ConditionValueDTO conditionValue, ModuleContentHydratedDTO moduleContent, List<ActionDTO> actions, List<ModuleAttributeDTO> attributes)
        {
            var contents = moduleContent.ModuleAttributeContents.Where(x => condition.ModuleAttributeConditions.Any(c => c.ModuleAttributeId == x.ModuleAttributeId));
            // A type id outside the listed cases matches nothing and applies no action.
            switch ((ConditionValueType)condition.ConditionValueTypeId)
            {
                case ConditionValueType.Bit:
                    if (contents.SelectMany(x => x.ModuleAttributeContentBits)
                        .FirstOrDefault(x => x.Value == conditionValue.Bit) != null)
                    {
                        ApplyAction(actions, condition.ModuleAttributeConditions.ToList(), attributes);
                    }
                    break;
                case ConditionValueType.DateTime:
                    if (contents.SelectMany(x => x.ModuleAttributeContentDateTimeOffsets)
                        .FirstOrDefault(x => x.Value == conditionValue.DateTimeOffset) != null)
                    {
                        ApplyAction(actions, condition.ModuleAttributeConditions.ToList(), attributes);
                    }
                    break;
                case ConditionValueType.Decimal:
                    // Decimals are compared as text from ToString under the current culture, so a
                    // stored 2.50 gives "2.50" and does not match a condition value of "2.5".
                    if (contents.SelectMany(x => x.ModuleAttributeContentDecimals)
                        .FirstOrDefault(x => x.Value.ToString() == conditionValue.Decimal) != null)
                    {
                        ApplyAction(actions, condition.ModuleAttributeConditions.ToList(), attributes);
                    }
                    break;
                case ConditionValueType.Int:
                    if (contents.SelectMany(x => x.ModuleAttributeContentInts)
                        .FirstOrDefault(x => x.Value == conditionValue.Int) != null)
                    {
                        ApplyAction(actions, condition.ModuleAttributeConditions.ToList(), attributes);
                    }
                    break;
                case ConditionValueType.String:
                    if (contents.SelectMany(x => x.ModuleAttributeContentVarchars)
                        .FirstOrDefault(x => x.Value == conditionValue.String) != null)
                    {
                        ApplyAction(actions, condition.ModuleAttributeConditions.ToList(), attributes);
                    }
                    break;
                case ConditionValueType.UserGroup:
                    if (contents.SelectMany(x => x.ModuleAttributeContentUserGroups)
                        .FirstOrDefault(x => x.Value == conditionValue.UserGroup) != null)
                    {
                        ApplyAction(actions, condition.ModuleAttributeConditions.ToList(), attributes);
                    }
                    break;
                case ConditionValueType.Value:
                    if (contents.SelectMany(x => x.ModuleAttributeContentValues)
                        .FirstOrDefault(x => x.Value == conditionValue.Value) != null)
                    {
                        ApplyAction(actions, condition.ModuleAttributeConditions.ToList(), attributes);
                    }
                    break;
            }
        }

        static void ApplyAction(List<ActionDTO> actions, List<ModuleAttributeConditionDTO> moduleAttributeConditions, List<ModuleAttributeDTO> attributes)
        {
            // Actions run in list order, so when two set the same flag the later one wins. For
            // example, Hide followed by Show leaves the attribute visible.
            foreach (var action in actions)
            {
                foreach (var actionModuleAttribute in action.ActionModuleAttributes)
                {
                    // The attributes changed are the ones the action names, not the ones the
                    // condition tests; an id not found among the module's attributes is skipped.
                    var attribute = attributes
                        .FirstOrDefault(x => x.ModuleAttributeId == actionModuleAttribute.ModuleAttributeId);
                    if (attribute != null)
                    {
                        // Flags are recorded only on first touch, so the record keeps the state
                        // from before any rule ran, even when several rules change the same
                        // attribute.
                        if (!_originalValues.Any(x => x.ModuleAttributeId == attribute.ModuleAttributeId))
                        {
                            _originalValues.Add(new ModuleAttributeDTO()
                            {
                                ModuleAttributeId = attribute.ModuleAttributeId,
                                IsActive = attribute.IsActive,
                                IsEditable = attribute.IsEditable,
                                IsVisible = attribute.IsVisible,
                                IsRequired = attribute.IsRequired
                            });
                        }

                        if (attribute != null)
                        {
                            // Action types outside the listed cases change no flag, though the
                            // attribute's flags were still recorded above.
                            switch ((ActionType)action.ActionTypeId)
                            {
                                case ActionType.Hide:
                                    attribute.IsVisible = false;
                                    break;
                                case ActionType.DoNotRequire:
                                    attribute.IsRequired = false;
                                    break;
                                case ActionType.Require:
                                    attribute.IsRequired = true;
                                    break;
                                case ActionType.Show:
                                    attribute.IsVisible = true;
                                    break;
                                case ActionType.Editable:
                                    attribute.IsEditable = true;
                                    break;
                                case ActionType.NotEditable:
                                    attribute.IsEditable = false;
                                    break;
                            }
                        }
                    }
                }
            }
        }

        static void SetPanelVisibility(ModuleDTO module)
        {
            foreach (var moduleLayout in module.ModuleLayouts)
            {
                // Only panels on Module-type tabs are recomputed; panels on other tabs keep their
                // current visibility.
                foreach (var panel in moduleLayout.Tabs.Where(x => x.TabTypeId == (int)TabType.Module).SelectMany(x => x.Panels))
                {
                    // Each panel starts visible and is hidden only when none of its linked
                    // attributes is visible. A panel with no linked attributes therefore ends
                    // hidden.
                    panel.IsVisible = true;
                    var panelAttributeIds = panel.PanelModuleAttributes.Select(x => x.ModuleAttributeId).ToList();
                    if (!module.ModuleAttributes.Any(x => panelAttributeIds.Contains(x.ModuleAttributeId) && x.IsVisible))
                    {
                        // The value recorded is the one set just above, so a later restore leaves
                        // the panel visible.
                        if (!_originalPanelValues.Any(x => x.PanelId == panel.PanelId))
                        {
                            _originalPanelValues.Add(new PanelDTO() { PanelId = panel.PanelId, IsVisible = panel.IsVisible });
                        }
                        panel.IsVisible = false;
                    }
                }
            }
        }
    }
}
