/*
 * Wraps one hydrated module content record for display, exposing its attribute values, primary
 * attribute, map position and bookmark state. The constructor builds the attribute view models,
 * derives the primary attribute and position from them, reads the local bookmark row, and writes
 * the content id into the session. Tapping the favorite toggles the bookmark and broadcasts
 * ModuleContent:BookmarkedContentChanged, which the landing page queues for refresh. Navigation
 * syncs the content in the background while it pushes the detail page.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System;
using System.Windows.Input;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using Xamarin.Forms;
using TelviVo.DataModel.Entities;
using TelviVo.ViewModel;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.MobileEntities;
using TelviVo.ViewModel.Interfaces;
using TelviVo.DataAccess.Model;

namespace TelviVo.ViewModel
{
    public class ModuleContentVM : ViewModelBase, IModuleContent
    {
        public int ModuleContentId { get; set; }
        /// <summary>
        /// True when the passed content holds only some columns; NavigateToModuleDetails then
        /// fetches the full record before navigating.
        /// </summary>
        private bool _needToHydrateModuleContent;
        /// <summary>
        /// Local bookmark row, re-read after each toggle so a later delete has the current row to
        /// remove.
        /// </summary>
        private TelviVo.SQLiteAccess.Tables.Bookmark _bookmark;

        public ModuleHydratedDTO HydratedModule { get; set; }
        public ModuleContentHydratedDTO HydratedModuleContent { get; set; }
        private IList<ModuleAttributeContentVM> _moduleAttributeContent;


        public ModuleAttributeContentVM PrimaryModuleAttributeContent { get; set; }
        public Position ModuleAttributeContentPosition { get; set; }


        public IList<ModuleAttributeContentVM> ModuleAttributeContent
        {
            get { return _moduleAttributeContent; }
            set
            {
                _moduleAttributeContent = value;
                NotifyPropertyChanged("ModuleAttributeContent");
            }
        }

        private bool _isFavorite;
        public bool IsFavorite
        {
            get { return _isFavorite; }
            set
            {
                _isFavorite = value;
                NotifyPropertyChanged("IsFavorite");
            }
        }

       
        /// <summary>
        /// Guards ToggleFavorite against re-entry while a toggle is in progress.
        /// </summary>
        private bool _isTogglingFavorite;
        public bool IsTogglingFavorite
        {
            get { return _isTogglingFavorite; }
            set
            {
                _isTogglingFavorite = value;
                NotifyPropertyChanged("IsTogglingFavorite");
            }
        }
        /// <summary>
        /// A new Command is created each time this property is read.
        /// </summary>
        public ICommand FavoriteTappedCommand
        {
            get
            {
                return new Command(this.ToggleFavorite);
            }

        }

        /// <summary>
        /// Static, so only one navigation runs at a time across all instances; it is cleared only
        /// when the page-pushing task finishes.
        /// </summary>
        private static bool isNavigating = false;
        public ICommand NavigateToModuleDetailsCommand { get => new Command(this.NavigateToModuleDetails); }

        /// <summary>
        /// Picks the first attribute whose DTO is marked primary; when there is none, it returns a
        /// placeholder built from "Unknown", so callers never get null.
        /// </summary>
        public ModuleAttributeContentVM GetPrimaryAttributeContent()
        {
            var content = (from mac in ModuleAttributeContent where mac.ModuleAttributeDto != null && mac.ModuleAttributeDto.IsPrimaryAttribute select mac).FirstOrDefault();
            return content ?? new ModuleAttributeContentVM("Unknown");
        }

        /// <summary>
        /// Leaves every property unset; the landing page creates instances this way only to send
        /// messages.
        /// </summary>
        public ModuleContentVM()
        {

        }

        public ModuleContentVM(ModuleContentHydratedDTO hydratedModuleContent, ModuleHydratedDTO hydratedModule, bool needToHydrateModuleContent = false)
        {
            HydratedModuleContent = hydratedModuleContent;
            HydratedModule = hydratedModule;
            _needToHydrateModuleContent = needToHydrateModuleContent;
            ModuleContentId = hydratedModuleContent.ModuleContentId;
            // Overwrites the session's current module content id every time an instance is built.
            SqlUoW.Sessions.ModuleContentId = HydratedModuleContent?.ModuleContentId ?? 0;

            // Any failure below leaves the remaining properties at their defaults (IsFavorite
            // stays false) instead of failing construction.
            try
            {
                ModuleAttributeContent = new ObservableCollection<ModuleAttributeContentVM>(ModuleContentService.CreateModuleAttributeContentViewModels(HydratedModuleContent, hydratedModule.Module.ModuleAttributes));
                PrimaryModuleAttributeContent = GetPrimaryAttributeContent();
                ModuleAttributeContentPosition = GetModuleContentPosition();
                _bookmark = SqlUoW.Bookmarks.GetBookmarkByModuleContentId(ModuleContentId);
                // A bookmark row marked deleted counts as not favorite.
                IsFavorite = _bookmark != null && !_bookmark.IsDeleted;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Sends the sidebar message without a payload before the base cleanup.
        /// </summary>
        public override void CleanupPage()
        {
            MessagingCenter.Send(this, "ModuleContentVM:ToggleWorkOrderSidebar");
            base.CleanupPage();
        }
        /// <summary>
        /// Uses the first Geography attribute. It returns null when there is none, and a missing
        /// GeoValue gives coordinates 0, 0.
        /// </summary>
        private Position GetModuleContentPosition()
        {
            var latLongMac = ModuleAttributeContent.FirstOrDefault(x => x.ModuleAttributeDto.FieldTypeId == (int)FieldType.Geography);
            if (latLongMac == null) return null;
            return new Position()
            {
                Latitude = latLongMac.GeoValue?.Latitude ?? 0,
                Longitude = latLongMac.GeoValue?.Longitude ?? 0
            };
        }
        /// <summary>
        /// Starts two independent, unordered tasks. One syncs this content. The other hydrates the
        /// content if needed, announces it to the sidebar and pushes the detail page titled with
        /// the primary attribute value, or a single space when there is none. Each task logs its
        /// own failure and hides the loading dialog; only the second clears isNavigating.
        /// </summary>
        public void NavigateToModuleDetails()
        {
            if (isNavigating) return;
            isNavigating = true;

            NotificationService.DialogService.ShowLoading("Loading...", "Please Wait");
            Task.Run(() => {
                try
                {
                    UoW.Synchronizes.SyncByModuleContentId(ModuleContentId);  
                }
                catch (Exception ex1)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex1, new Dictionary<string, string> { { "Analytics Message", "Error in ModuleContentVM.NavigateToModuleDetails." } });
                    UoW.Logs.LogMessage(new LogDTO { Message = "Error in ModuleContentVM.NavigateToModuleDetails", Ex = ex1 });
                    NotificationService.DialogService.HideLoading();
                }
            });
            Task.Run(async () =>
            {
                try
                {
                    //If we only used some columns from ModuleContent to create this object we will need to hydrate passed in module content again.
                    if (_needToHydrateModuleContent)
                    {
                        var module = UoW.ModuleContents.GetModuleContents(new List<int> { HydratedModuleContent.ModuleContentId }).ToList();
                        // With no match, the partial content is kept and the flag stays set, so
                        // the next navigation tries again.
                        if (module.Count > 0)
                        {
                            HydratedModuleContent = module.First();
                            _needToHydrateModuleContent = false;
                        }
                    }

                    MessagingCenter.Send(this, "ModuleContentVM:ToggleWorkOrderSidebar", new WorkOrderSidebarDTO() { Module = HydratedModule, ModuleContent = HydratedModuleContent });

                    await NavigationService.PushAsync(new ModuleContentPageViewModel(HydratedModule, HydratedModuleContent), PrimaryModuleAttributeContent?.Value ?? " ");
                }
                catch (Exception ex2)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex2, new Dictionary<string, string> { { "Analytics Message", "Enter NavigateToModuleDetails second Task.Run exception." } });
                    UoW.Logs.LogMessage(new LogDTO { Message = "Enter NavigateToModuleDetails second Task.Run exception", Ex = ex2 });
                    NotificationService.DialogService.HideLoading();
                }
                finally
                {
                    isNavigating = false;
                }
            });
        }

        /// <summary>
        /// Adding sends the bookmark through UoW, re-reads the local row and starts a sync without
        /// waiting for it. Removing deletes the stored row and re-reads it. Either way the change
        /// is broadcast, and a 250 ms pause keeps the guard raised before the flags change.
        /// </summary>
        private async void ToggleFavorite()
        {
            if (IsTogglingFavorite)
            {
                return;
            }

            try
            {
                IsTogglingFavorite = true;

                if (!IsFavorite)
                {
                    await Task.Run(() =>
                    {
                        UoW.Bookmarks.AddBookmark(new TelviVo.DataModel.Entities.Bookmark { ModuleContentId = ModuleContentId });
                        _bookmark = SqlUoW.Bookmarks.GetBookmarkByModuleContentId(ModuleContentId);
                        Task.Run(() => {
                            try
                            {
                                UoW.Synchronizes.SyncByModuleContentId(ModuleContentId);
                            }
                            catch (Exception ex1) { }
                        });
                    });
                }
                else
                {
                    await Task.Run(() =>
                    {
                        UoW.Bookmarks.DeleteBookmark(_bookmark);
                        _bookmark = SqlUoW.Bookmarks.GetBookmarkByModuleContentId(ModuleContentId);
                    });
                }

                MessagingCenter.Send(this, "ModuleContent:BookmarkedContentChanged");

                await Task.Delay(250);
            }
            catch (Exception ex2)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex2, new Dictionary<string, string> { { "Analytics Message", "Exception in ModuleContentVM:ToggleFavorite method." } });
                UoW.Logs.LogMessage(new LogDTO { Message = "Exception in ModuleContentVM:ToggleFavorite method.", Ex = ex2 });
            }
            finally
            {
                IsTogglingFavorite = false;
                // IsFavorite is flipped here rather than read back from _bookmark.
                IsFavorite = !IsFavorite;
            }
        }
    }
}
