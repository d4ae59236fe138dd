/*
 * View model for one attached document in a list. It shows a file-type icon chosen from the path's
 * extension, lets the user edit a comment through a modal, and removes the document. Comment edits
 * and removal are written through the unit-of-work stores, keyed by DocumentId. Removal also hides
 * the container and broadcasts the id through MessagingCenter so a listener can update its count.
 * The icon is computed lazily and cached in a backing field.
 */
using System;
using System.Windows.Input;
using TelviVo.ViewModel;
using Xamarin.Forms;
using System.IO;
using TelviVo.Services;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.Model
{
    public class DocumentSourceListItem : ViewModelBase
    {
        private bool _showHideDocumentContainer = true;
        private ImageSource _documentSource;
        private string _comment;

        public ImageSource DocumentSource
        {
            // Builds the icon on first read and caches it, so FilePath should be set before then
            // because the icon depends on its extension.
            get => _documentSource ?? (_documentSource = GetFileIcon());
            // The assigned value is discarded. Setting only clears the cache and raises the
            // change, so the next read rebuilds the icon from FilePath.
            set { _documentSource = null; NotifyPropertyChanged(nameof(DocumentSource)); }
        }

        public string FilePath { get; set; }

        public int DocumentId { get; set; }

        public bool HasComments { get; set; }

        public string Comment
        {
            get => _comment;
            set
            {
                _comment = value;
                // HasComments is derived here, so a whitespace-only comment counts as none. Both
                // names are raised because HasComments has no notifying setter of its own.
                HasComments = !string.IsNullOrWhiteSpace(value);
                NotifyPropertyChanged(nameof(Comment));
                NotifyPropertyChanged(nameof(HasComments));
            }
        }

        /// <summary>
        /// Each read of these command properties creates a new Command.
        /// </summary>
        public ICommand AddDocumentCommentCommand => new Command(GetCommentsFromModal);

        public ICommand RemoveDocumentCommand => new Command(RemoveImage);

        public bool ShowHideDocumentContainer
        {
            get => _showHideDocumentContainer;
            set { _showHideDocumentContainer = value; NotifyPropertyChanged(nameof(ShowHideDocumentContainer)); }
        }

        private void RemoveImage(object obj)
        {
            try
            {
                // Visuals are cleared before the stored record is deleted and before the message
                // is sent. If the delete throws, the item is already hidden and no message goes
                // out.
                DocumentSource = null;
                FilePath = string.Empty;
                ShowHideDocumentContainer = false;
                SqlUoW.Images.Delete<SQLiteAccess.Tables.Image>(DocumentId);
                // Raises a change notification named HasDocumentsToDisplay, which this class does
                // not declare itself.
                NotifyPropertyChanged("HasDocumentsToDisplay");

                MessagingCenter.Send(this, "DocumentSourceListItem:UpdateDocumentCount", DocumentId);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>() { { "Analytics Message", "Exception in SurveyInstanceQuestionVM method RemoveImage." } });
                UoW.Logs.LogMessage(new LogDTO() { Message = "Exception in SurveyInstanceQuestionVM method RemoveImage.", Ex = ex });
            }
        }

        private async void GetCommentsFromModal()
        {
            // The modal title switches between adding and modifying by HasComments. Only a
            // non-null result is stored, so null leaves the comment and the record unchanged.
            string comments = await ModalService.GetImageCommentsFromModal(null, 0, HasComments ? "Modify Comments for Document" : "Enter Comments for Document", "Ok", "Cancel", Comment, DocumentSource);

            if (comments != null)
            {
                Comment = comments;
                UoW.Images.UpdateImageComment(DocumentId, Comment);
            }
        }

        private ImageSource GetFileIcon()
        {
            var icon = "";
            // ToLower makes the match case-insensitive, so "Report.PDF" gives ".pdf" and the PDF
            // icon. Any extension not listed falls back to the text icon.
            var ext = Path.GetExtension(FilePath).ToLower();
            switch (ext)
            {
                case ".pdf":
                    icon = "fa_file_pdf.png";
                    break;
                case ".xls":
                case ".xlsx":
                    icon = "fa_file_excel.png";
                    break;
                case ".ppt":
                case ".pptx":
                    icon = "fa_file_powerpoint.png";
                    break;
                case ".doc":
                case ".docx":
                    icon = "fa_file_word.png";
                    break;
                case ".html":
                case ".htm":
                    icon = "fa_file_code.png";
                    break;
                case ".tiff":
                case ".tif":
                    icon = "fa_image.png";
                    break;
                default:
                    icon = "fa_file_text.png";
                    break;
            }
            var imageSource = ImageSource.FromFile(icon);

            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order.
            // Only the third looks the file up under Assets/.
            return Device.OnPlatform<ImageSource>
            (
                ImageSource.FromFile(icon),
                imageSource,
                ImageSource.FromFile("Assets/" + icon)
            );
        }
    }
}
