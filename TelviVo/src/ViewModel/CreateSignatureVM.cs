/*
 * Collects a signature in a modal and hands it back as a PNG stream through the modal base's task
 * completion source. Construction sets a default title and starts a storage permission check on a
 * background task without awaiting it. Accept refuses a blank pad, then renders the image off the
 * calling thread and completes the pending task. Cancel asks for confirmation only when something
 * has been drawn.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using SignaturePad.Forms;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class CreateSignatureVM : ModalViewModelBase<Stream>
    {
        public CreateSignatureVM()
        {
            //Set default values.
            if(string.IsNullOrWhiteSpace(ModalTitle))
                ModalTitle = "Please Sign";

            //Check for file write permision.
            Task.Run(async () => await CheckForStoragePermissions());
        }

        /// <summary>
        /// Chains to the default constructor, so the default title and permission check run first
        /// and the given title then overwrites the default.
        /// </summary>
        public CreateSignatureVM(string pageTitle) : this()
        {
            //Specific values passed in.
            ModalTitle = pageTitle;
        }

        #region Command methods.

        public override void AcceptModal()
        {
            // A null completion source means no caller is waiting for a result, so accepting does
            // nothing.
            if (_taskCompletionSource == null) return;

            // A blank pad shows an alert and leaves the modal open so the user can sign.
            if (CustomControls.BindableSignaturePadView.SignaturePad.IsBlank)
            {
                DialogService.PresentOKAlert("No Signature Found", "The signature pad is empty, please sign and try again.", "Ok");
                return;
            }

            Task.Run(async () =>
            {
                // Renders black strokes on a white background as PNG.
                Stream imageStream = await CustomControls.BindableSignaturePadView.SignaturePad.GetImageStreamAsync(SignatureImageFormat.Png, Color.Black, Color.White, 100);
                ModalClosedCleanly = true;
                // Clearing the source after setting the result makes a second accept stop at the
                // null check instead of completing the task twice.
                _taskCompletionSource.SetResult(imageStream);
                _taskCompletionSource = null;
            });
        }

        public override async void CancelModal()
        {
            // A blank pad has nothing to discard, so it cancels without prompting.
            bool cancel = CustomControls.BindableSignaturePadView.SignaturePad.IsBlank; 

            if (!cancel)
                cancel = await DialogService.PresentOKCancelAlert("Confirm Cancel", "Do you want to discard your signature?", "No", "Yes"); 

            if (cancel) 
                base.CancelModal(); 
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Reads the current storage status and, if it is not granted, requests the permission. The
        /// status from the request result is used only when the result contains the storage key;
        /// otherwise the first status stands. Returns true only for Granted.
        /// </summary>
        private async Task<bool> CheckForStoragePermissions()
        {
            //Check to see if the app has the right to write files.
            PermissionStatus storagePermissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

            if (storagePermissionStatus != PermissionStatus.Granted)
            {
                //Request the permission.
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);

                //Action the result.
                if (results.ContainsKey(Permission.Storage))
                    storagePermissionStatus = results[Permission.Storage];
            }

            return storagePermissionStatus == PermissionStatus.Granted;
        }

        #endregion
    }
}
