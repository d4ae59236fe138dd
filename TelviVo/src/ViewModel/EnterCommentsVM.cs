/*
 * Backs a modal page for editing a comment, optionally shown with an image. The Comments setter
 * tracks whether the text differs from the comment passed in. That flag decides what accept
 * returns and whether cancel asks before closing. Accept completes the modal's pending task with
 * the edited text, or with null when nothing changed.
 */
using TelviVo.Services;
using System;
using System.IO;
using Xamarin.Forms;

namespace TelviVo.ViewModel
{
    public class EnterCommentsVM : ModalViewModelBase<string>
    {
        private string _comments;
        /// <summary>
        /// Baseline for change tracking. A null existing comment is stored as an empty string, so
        /// typing and then clearing the box counts as unchanged.
        /// </summary>
        private string _originalComments;
        public string Comments
        {
            get
            {
                return _comments;
            }

            set
            {
                if (_comments == value)
                    return;

                _comments = value;
                _hasChanges = _comments != _originalComments;
                NotifyPropertyChanged(nameof(Comments));
            }
        }

        private byte[] _image;
        public ImageSource _imageSource;
        public ImageSource ImageSource
        {
            get
            {
                // With no explicit source, a source is built from the image bytes. The lambda
                // opens a fresh MemoryStream over the same array each time the source is loaded.
                return _imageSource ?? ImageSource.FromStream(() => new MemoryStream(_image));
            }
        }
        public bool HasImage { get; set; }
        private bool _hasChanges { set; get; }
        public double ImageRotation { get; set; }

        public EnterCommentsVM(string pageTitle, string okButtonText, string cancelButtonText, string existingComment)
        {
            _originalComments = existingComment ?? "";
            Comments = existingComment;

            ModalTitle = pageTitle;
            AcceptModalButtonText = okButtonText;
            CancelModalButtonText = cancelButtonText;

            _hasChanges = false;
        }

        public EnterCommentsVM(byte[] image, double imageRotation, string pageTitle, string okButtonText, string cancelButtonText, string existingComment, ImageSource imageSource = null) : this(pageTitle, okButtonText, cancelButtonText, existingComment)
        {
            if (image != null)
            {
                HasImage = true;
                _image = image;
                ImageRotation = imageRotation;
            }

            if (imageSource != null)
            {
                _imageSource = imageSource;
            }
        }

        public override void AcceptModal()
        {
            if (_taskCompletionSource != null)
            {
                ModalClosedCleanly = true;
                // Null tells the caller nothing changed. Clearing the field afterwards makes a
                // repeated accept do nothing.
                _taskCompletionSource.SetResult(_hasChanges ? Comments : null);
                _taskCompletionSource = null;
            }
        }

        public async override void CancelModal()
        {
            // Closes at once when there are no edits; otherwise it closes only if the confirmation
            // alert returns true.
            if (!_hasChanges || await NotificationService.DialogService.PresentOKCancelAlert("Confirm Cancel", "Do you want to discard your changes?", "No", "Yes"))
            {
                base.CancelModal();
            }
        }
    }
}
