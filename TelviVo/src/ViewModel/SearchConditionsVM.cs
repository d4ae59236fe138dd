/*
 * Shows a module's advanced search conditions as list items built by SearchRequestService, and
 * completes with the same conditions list that was passed to the constructor. An empty state
 * message is shown when no items are produced.
 */
using System.Collections.Generic;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;

namespace TelviVo.ViewModel
{
    public class SearchConditionsVM : ModalViewModelBase<List<ConditionDTO>>
    {
        private ModuleHydratedDTO _module;
        private List<ConditionDTO> _conditions;
        
        public List<AdvancedSearchConditionListItem> SearchConditions { get; set; }
        
        public SearchConditionsVM(List<ConditionDTO> conditions, ModuleHydratedDTO module) : base()
        {
            _module = module;
            _conditions = conditions;
            // The title uses "Places" when the module, or its Module, is null.
            ModalTitle = $"Filter {_module?.Module?.Name ?? "Places"} Near Me";
            CancelModalButtonText = "Cancel";
            AcceptModalButtonText = "Update Search";
            
            SearchConditions = SearchRequestService.CreateAdvancedSearchConditionListItems(conditions, module);

            // Both a null result and an empty result trigger the empty state.
            if (SearchConditions == null || SearchConditions.Count == 0)
            {
                SetEmptyState();
            }
        }
        
        private void SetEmptyState()
        {
            ShowEmptyState = true;
            ModalEmptyStateMessage = "No Search Conditions Found.";
        }
        
        public override void CancelModal()
        {
            base.CancelModal();
        }

        public override void AcceptModal()
        {
            if (_taskCompletionSource != null)
            {
                ModalClosedCleanly = true;
                
                // The list reference given to the constructor is returned as it stands; no new
                // list is built here.
                _taskCompletionSource.SetResult(_conditions);  
                _taskCompletionSource = null; 
            }  
        }
    }
}
