/*
 * View model for one panel row that can be bookmarked with a star. Tapping the star toggles a
 * bookmark. Adding writes through the data unit of work, reloads the local bookmark record and
 * starts a background sync of that content. Removing deletes the held Bookmark and reloads it. A
 * re-entry flag drops taps while a toggle runs, and other views learn of the change through
 * MessagingCenter.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using TelviVo.DataAccess.UoW;
using TelviVo.DataModel.Entities;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.SQLiteAccess.UoW;
using TelviVo.ViewModel;
using Xamarin.Forms;

namespace TelviVo.Model
{
    public class PanelItem : ViewModelBase
    {
        private bool _isFavorite;
        /// <summary>
        /// Record used by the remove branch, which passes it to DeleteBookmark and then reloads it
        /// by content id.
        /// </summary>
        public SQLiteAccess.Tables.Bookmark Bookmark;
        /// <summary>
        /// DataUoW writes bookmarks and runs syncs, and SQLUoW reads the local bookmark table. Both
        /// must be assigned before the star is tapped.
        /// </summary>
        public DataAccess.UoW.UoW DataUoW;
        public SQLiteAccess.UoW.UoW SQLUoW;
        private bool _displayStar;
        private bool _isTogglingFavorite;

        public string Name { get; set; }

        public int PanelId { get; set; }

        public ObservableCollection<ModuleAttributeContentVM> ModuleAttributeContents { get; set; }

        public bool IsFavorite
        {
            get => _isFavorite;
            set { _isFavorite = value; NotifyPropertyChanged(nameof(IsFavorite)); }
        }

        public ModuleContentHydratedDTO ModuleContent { get; set; }

        public bool DisplayStar
        {
            get => _displayStar;
            set { _displayStar = value; NotifyPropertyChanged(nameof(DisplayStar)); }
        }

        public bool IsTogglingFavorite
        {
            get => _isTogglingFavorite;
            set { _isTogglingFavorite = value; NotifyPropertyChanged(nameof(IsTogglingFavorite)); }
        }

        public ICommand FavoriteTappedCommand => new Command(ToggleFavorite);

        async void ToggleFavorite()
        {
            // Drops taps that arrive while a toggle is still running.
            if (IsTogglingFavorite)
                return;

            try
            {
                var id = ModuleContent.ModuleContentId;
                IsTogglingFavorite = true;
                if (!IsFavorite)
                {
                    await Task.Run(() =>
                     {
                         DataUoW.Bookmarks.AddBookmark(new DataModel.Entities.Bookmark { ModuleContentId = id });
                         Bookmark = SQLUoW.Bookmarks.GetBookmarkByModuleContentId(id);
                         // This task is not awaited and its errors are swallowed, so adding a
                         // bookmark neither waits for the sync nor fails because of it.
                         Task.Run(() =>
                         {
                             try
                             {
                                 DataUoW.Synchronizes.SyncByModuleContentId(id);
                             }
                             catch
                             {
                                 // Ignored, already logged and this is just trying to get the bookmarked object sync'd
                             }
                         });
                     });
                }
                else
                {
                    await Task.Run(() =>
                    {
                        DataUoW.Bookmarks.DeleteBookmark(Bookmark);
                        Bookmark = SQLUoW.Bookmarks.GetBookmarkByModuleContentId(ModuleContent.ModuleContentId);
                    });
                }

                MessagingCenter.Send(this, "PanelItem:BookmarkedContentChanged");
                // Keeps IsTogglingFavorite true 250 ms longer before the finally block resets it,
                // so quick repeat taps are dropped.
                await Task.Delay(250);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>() { { "Analytics Message", "Exception in PanelItem:ToggleFavorite method." } });
                DataUoW.Logs.LogMessage(new LogDTO() { Message = "Exception in PanelItem:ToggleFavorite method.", Ex = ex });
            }
            finally
            {
                IsTogglingFavorite = false;
                // Runs in finally, so the star flips even when the catch block handled an
                // exception.
                IsFavorite = !IsFavorite;
            }
        }
    }
}
