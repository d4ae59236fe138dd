/*
 * View model for one image thumbnail in a list. It displays the stored thumbnail bytes and lets
 * the user edit a comment through a modal that shows the image at its rotation. It can also remove
 * the image. Comment edits and removal go through the unit-of-work stores keyed by DocumentId.
 * Removal broadcasts that id through MessagingCenter.
 */
using System;
using System.IO;
using System.Windows.Input;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.ViewModel;
using Xamarin.Forms;

namespace TelviVo.Model
{
    public class ImageSourceListItem : ViewModelBase
    {
        private bool _showHideImageContainer = true;
        private ImageSource _imageSource;
        private string _comment;

        public ImageSource ImageSource
        {
            // Caches a source whose stream factory wraps ThumbnailImage. The bytes are read when
            // the stream is opened, so ThumbnailImage must be non-null by then.
            get => _imageSource ?? (_imageSource = ImageSource.FromStream(() => new MemoryStream(ThumbnailImage)));
            // The assigned value is discarded. Setting only clears the cache, so the next read
            // rebuilds from ThumbnailImage.
            set { _imageSource = null; NotifyPropertyChanged(nameof(ImageSource)); }
        }

        public byte[] ThumbnailImage { get; set; }

        public int DocumentId { get; set; }

        public double ImageRotation { get; set; }

        public bool HasComments { get; set; }

        public string Comment
        {
            get => _comment;
            set
            {
                _comment = value;
                HasComments = !string.IsNullOrWhiteSpace(value);
                NotifyPropertyChanged(nameof(Comment));
                NotifyPropertyChanged(nameof(HasComments));
            }
        }

        public ICommand AddImageCommentCommand => new Command(GetCommentsFromModal);
        public ICommand RemoveImageCommand => new Command(RemoveImage);

        public bool ShowHideImageContainer
        {
            get => _showHideImageContainer;
            set { _showHideImageContainer = value; NotifyPropertyChanged(nameof(ShowHideImageContainer)); }
        }

        private void RemoveImage(object obj)
        {
            try
            {
                // The cache is cleared before the bytes are nulled. The item is hidden before the
                // delete, so a failing delete leaves it hidden and sends no message.
                ImageSource = null;
                ThumbnailImage = null;
                ShowHideImageContainer = false;
                SqlUoW.Images.Delete<SQLiteAccess.Tables.Image>(DocumentId);
                MessagingCenter.Send(this, "ImageSourceListItem:UpdateImageCount", DocumentId);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>() { { "Analytics Message", "Exception in SurveyInstanceQuestionVM method RemoveImage." } });
                UoW.Logs.LogMessage(new LogDTO() { Message = "Exception in SurveyInstanceQuestionVM method RemoveImage.", Ex = ex });
            }
        }

        private async void GetCommentsFromModal()
        {
            // Passes the raw bytes and rotation so the modal can show the image. Only a non-null
            // result is saved and persisted.
            string comments = await ModalService.GetImageCommentsFromModal(ThumbnailImage, ImageRotation, HasComments ? "Modify Comments for Image" : "Enter Comments for Image", "Ok", "Cancel", Comment);

            if (comments != null)
            {
                Comment = comments;
                UoW.Images.UpdateImageComment(DocumentId, Comment);
            }
        }
    }
}
