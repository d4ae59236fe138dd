/*
 * Wraps each modal dialog in a single awaitable call. Each helper builds the dialog's view model
 * from its arguments, pushes it with NavigationService.PushModalAsync and awaits the view model's
 * GetResult task. It then pops the modal and returns that result, so callers get the user's answer
 * as a plain return value. The push, await and pop order keeps the modal on screen until GetResult
 * completes. ModalPopping is a separate handler that lets a popped page's view model run its
 * cleanup. The class keeps no state of its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using TelviVo.DataAccess.Enums;
using TelviVo.DataAccess.Helpers;
using System.Diagnostics;
using TelviVo.DataAccess.Model;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Model;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.ViewModel;
using TelviVo.ViewModel.Interfaces;
using Xamarin.Forms;

namespace TelviVo.Services
{
    public class ModalService
    {
        /// <summary>
        /// Has the signature of a handler for Xamarin.Forms ModalPoppingEventArgs and calls
        /// CleanupPage on the view model behind the popped modal.
        /// </summary>
        public static void ModalPopping(object sender, ModalPoppingEventArgs e)
        {
            Debug.WriteLine("Entering method ModalPopping");
            try
            {
                var page = e.Modal?? null;
                // The popped page's own binding context is used when it implements IViewModelBase.
                // Only otherwise is a NavigationPage wrapper examined.
                var viewModel = page?.BindingContext as IViewModelBase;
                if (viewModel != null)
                {
                    viewModel.CleanupPage();
                }
                else
                {
                    // When the modal is a NavigationPage, the view model sits on its CurrentPage,
                    // so that page's binding context is cleaned up instead. A modal that matches
                    // neither case yields null, and nothing runs.
                    var nav = (e.Modal as NavigationPage)?.CurrentPage?.BindingContext as IViewModelBase;
                    nav?.CleanupPage();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from cleanup go to ManageException and do not propagate out of the
                // handler.
                ex.ManageException();
            }
        }
    
        /// <summary>
        /// The default texts apply when the caller passes none. existingComment is handed to
        /// EnterCommentsVM, and the returned string is whatever its GetResult yields.
        /// </summary>
        public static async Task<string> GetCommentsFromModal(string pageTitle = "Enter Comments",
          string okButtonText = "Ok", string cancelButtonText = "Cancel", string existingComment = null)
        {
            var viewModel = new EnterCommentsVM(pageTitle, okButtonText, cancelButtonText, existingComment);
            await NavigationService.PushModalAsync(viewModel);
            // Awaiting GetResult before PopModalAsync keeps the dialog open while the user works.
            // Popping first would dismiss it before any answer exists.
            var result = await viewModel.GetResult();
            await NavigationService.PopModalAsync();
            return result;
        }

        /// <summary>
        /// Passes the image bytes, the rotation (default 0.0) and an optional ImageSource to the
        /// image-taking EnterCommentsVM constructor. The flow and the string result match
        /// GetCommentsFromModal.
        /// </summary>
        public static async Task<string> GetImageCommentsFromModal(byte[] image, double imageRotation = 0.0, string pageTitle = "Enter Comments",
            string okButtonText = "Ok", string cancelButtonText = "Cancel", string existingComment = null, ImageSource imageSource = null)
        {
            var viewModel = new EnterCommentsVM(image, imageRotation, pageTitle, okButtonText, cancelButtonText, existingComment, imageSource);
            await NavigationService.PushModalAsync(viewModel);
            var result = await viewModel.GetResult();
            await NavigationService.PopModalAsync();
            return result;
        }

        /// <summary>
        /// The result is the Stream produced by CreateSignatureVM, and the caller receives it only
        /// after the modal has been popped.
        /// </summary>
        public static async Task<Stream> GetSignatureFromModal(string pageTitle = "Create Signature")
        {
            var viewModel = new CreateSignatureVM(pageTitle);
            await NavigationService.PushModalAsync(viewModel);
            var result = await viewModel.GetResult();
            await NavigationService.PopModalAsync();
            return result;
        }

        /// <summary>
        /// Unlike the comment helpers, the title and both button texts have no defaults here.
        /// config is passed straight to EnterEmailAddressVM.
        /// </summary>
        public static async Task<EmailInstanceDTO> GetEmailParametersFromModal(ShareInstanceConfig config, string pageTitle,
            string okButtonText, string cancelButtonText)
        {
            var viewModel = new EnterEmailAddressVM(config, pageTitle, okButtonText, cancelButtonText);
            await NavigationService.PushModalAsync(viewModel);
            var result = await viewModel.GetResult();
            await NavigationService.PopModalAsync();
            return result;
        }

        public static async Task<ModuleContentVM> GetSelectedModuleContentForMapModal(List<ModuleContentVM> contentList, Position currentPosition)
        {
            var viewModel = new DisplayPlacesNearMePageVM(contentList, currentPosition);
            // Passes false as the second argument to PushModalAsync, as the password, company and
            // session helpers below also do. The other helpers leave that argument at its default.
            await NavigationService.PushModalAsync(viewModel, false);
            var result = await viewModel.GetResult();
            await NavigationService.PopModalAsync();
            return result;
        }

        /// <summary>
        /// Hands the current conditions and the module to SearchConditionsVM and returns the
        /// conditions list that its GetResult yields.
        /// </summary>
        public static async Task<List<ConditionDTO>> GetSearchConditionsFromModal(List<ConditionDTO> conditions, ModuleHydratedDTO module)
        {
            var viewModel = new SearchConditionsVM(conditions, module);
            await NavigationService.PushModalAsync(viewModel);
            var result = await viewModel.GetResult();
            await NavigationService.PopModalAsync();
            return result;
        }

        /// <summary>
        /// Twin of GetSI7WorkOrderNumberFromModal. The two differ only in which work-order view
        /// model is built, and each receives the module, the content item and true.
        /// </summary>
        public static async Task<string> GetWorkOrderNumberFromModal(ModuleHydratedDTO module, ModuleContentHydratedDTO moduleContent)
        {
            var viewModel = new CreateWorkOrdersModalVM(module, moduleContent, true);
            await NavigationService.PushModalAsync(viewModel);
            var result = await viewModel.GetResult();
            await NavigationService.PopModalAsync();
            return result;
        }


        public static async Task<string> GetSI7WorkOrderNumberFromModal(ModuleHydratedDTO module, ModuleContentHydratedDTO moduleContent)
        {
            var viewModel = new CreateSI7WorkOrdersModalVM(module, moduleContent, true);
            await NavigationService.PushModalAsync(viewModel);
            var result = await viewModel.GetResult();
            await NavigationService.PopModalAsync();
            return result;
        }

        /// <summary>
        /// Every list option is forwarded unchanged, in the same order, to the generic ListItemsVM.
        /// The result is the list of ValueListValueDTO items that GetResult yields.
        /// </summary>
        public static async Task<List<ValueListValueDTO>> GetSelectedValueListValuesFromModal(List<ValueListValueDTO> listItems,
            string displayValuePropertyName, string idValuePropertyName, List<int> selectedItemIds = null, bool enableMultiSelect = false, bool enableFiltering = false, int pageSize = 0, string pageTitle = "", string headerText = "")
        {
            var viewModel = new ListItemsVM<ValueListValueDTO>(listItems, displayValuePropertyName, idValuePropertyName, selectedItemIds, enableMultiSelect, enableFiltering, pageSize, pageTitle, headerText);
            await NavigationService.PushModalAsync(viewModel);
            var results = await viewModel.GetResult();
            await NavigationService.PopModalAsync();
            return results;
        }
        
        /// <summary>
        /// Follows the same ListItemsVM flow as the value-list helper but is typed for User, so the
        /// result is a List&lt;User&gt;.
        /// </summary>
        public static async Task<List<User>> GetSelectedUserGroupsFromModal(List<User> listItems,
            string displayValuePropertyName, string idValuePropertyName, List<int> selectedItemIds = null, bool enableMultiSelect = false, bool enableFiltering = false, int pageSize = 0, string pageTitle = "", string headerText = "")
        {
            var viewModel = new ListItemsVM<User>(listItems, displayValuePropertyName, idValuePropertyName, selectedItemIds, enableMultiSelect, enableFiltering, pageSize, pageTitle, headerText);
            await NavigationService.PushModalAsync(viewModel);
            var results = await viewModel.GetResult();
            await NavigationService.PopModalAsync();
            return results;
        }

        /// <summary>
        /// Takes no input and returns only a ModalResultStatus from SendFeedbackVM.
        /// </summary>
        public static async Task<ModalResultStatus> SendFeedbackFromModal()
        {
            var viewModel = new SendFeedbackVM();
            await NavigationService.PushModalAsync(viewModel);
            var results = await viewModel.GetResult();
            await NavigationService.PopModalAsync();
            return results;
        }

        /// <summary>
        /// pageTitle defaults to an empty string. The result is the SurveyMapQuestionListItem that
        /// SurveyMapVM yields for the given question groups.
        /// </summary>
        public static async Task<SurveyMapQuestionListItem> DisplaySurveyMapModal(List<RootQuestionGroupItem> questionGroups, string pageTitle = "")
        {
            var viewModel = new SurveyMapVM(questionGroups,pageTitle);
            await NavigationService.PushModalAsync(viewModel);
            var results = await viewModel.GetResult();
            await NavigationService.PopModalAsync();
            return results;
        }

        /// <summary>
        /// ResetPassword, ForgotPassword, SelectCompany, SessionTimeOut and ChangePassword all push
        /// with false and otherwise follow the same push, await and pop sequence.
        /// </summary>
        public static async Task<string> ResetPassword()
        {
            var viewModel = new ResetPasswordVM();
            await NavigationService.PushModalAsync(viewModel, false);
            var results = await viewModel.GetResult();
            await NavigationService.PopModalAsync();
            return results;
        }

        public static async Task<string> ForgotPassword()
        {
            var viewModel = new ForgotPasswordVM();
            await NavigationService.PushModalAsync(viewModel, false);
            var results = await viewModel.GetResult();
            await NavigationService.PopModalAsync();
            return results;
        }

        /// <summary>
        /// Returns the AvailableInstance that SelectCompanyVM yields for the list it was given.
        /// </summary>
        public static async Task<AvailableInstance> SelectCompany(List<AvailableInstance> companies)
        {
            var viewModel = new SelectCompanyVM(companies);
            await NavigationService.PushModalAsync(viewModel, false);
            var results = await viewModel.GetResult();
            await NavigationService.PopModalAsync();
            return results;
        }

        public static async Task<string> SessionTimeOut()
        {
            var viewModel = new SessionTimeOutPageVM();
            await NavigationService.PushModalAsync(viewModel, false);
            var result = await viewModel.GetResult();
            await NavigationService.PopModalAsync();
            return result;
        }

        public static async Task<string> ChangePassword()
        {
            var viewModel = new ChangePasswordVM();
            await NavigationService.PushModalAsync(viewModel, false);
            var results = await viewModel.GetResult();
            await NavigationService.PopModalAsync();
            return results;
        }
    }
}
