/*
 * Builds the summary tab for one module content record. The constructor looks up its bookmark to
 * set the favorite state, then BuildPanels turns the visible field panels of the module's first
 * layout into PanelItem objects, keeping only panels with at least one attribute value. At the
 * same time, a background task checks whether the content belongs to the module named by the
 * "Location ModuleId" global setting. If it does, the task records the content as a recent
 * location, saves it through the SQLite repository and broadcasts a refresh message.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TelviVo.Model;
using TelviVo.SQLiteAccess.Tables;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.DataModel.Entities;
using TelviVo.DataAccess.Utilities;
using Microsoft.AppCenter.Crashes;
using TelviVo.DataModel.Enum;
using Bookmark = TelviVo.SQLiteAccess.Tables.Bookmark;
using GlobalSetting = TelviVo.SQLiteAccess.Tables.GlobalSetting;

namespace TelviVo.ViewModel
{
    public class SummaryTabVM : ViewModelBase
    {
        #region Property vars


        ModuleHydratedDTO _module { get; set; }
        ModuleContentHydratedDTO _moduleContent { get; set; }
        ObservableCollection<PanelItem> _panels;
        #endregion

        #region Configured Properties
        public ObservableCollection<PanelItem> Panels
        {
            get { return _panels; }
            set
            {
                _panels = value;
                NotifyPropertyChanged(nameof(Panels));
            }
        }

        public string Message { get; set; }

        /// <summary>
        /// Null when the content has no bookmark. The same instance is handed to every PanelItem.
        /// </summary>
        Bookmark _bookmark;

        bool _isFavorite;
        public bool IsFavorite
        {
            get { return _isFavorite; }
            set
            {
                _isFavorite = value;
                NotifyPropertyChanged(nameof(IsFavorite));
            }
        }

        bool _isTogglingFavorite;
        public bool IsTogglingFavorite
        {
            get { return _isTogglingFavorite; }
            set
            {
                _isTogglingFavorite = value;
                NotifyPropertyChanged(nameof(IsTogglingFavorite));
            }
        }
        #endregion

        public SummaryTabVM(ModuleHydratedDTO module, ModuleContentHydratedDTO moduleContent)
        {
            _module = module;
            _moduleContent = moduleContent;
            // IsFavorite must be set before BuildPanels, because CreatePanelItem copies it into
            // each panel. A soft-deleted bookmark counts as not a favorite.
            _bookmark = SqlUoW.Bookmarks.GetBookmarkByModuleContentId(_moduleContent.ModuleContentId);
            IsFavorite = _bookmark != null && !_bookmark.IsDeleted;

            BuildPanels();
        }

        void BuildPanels()
        {

            // BuildPanels does not wait for this task, so the recent-location work runs alongside
            // the panel building below.
            Task.Run(() =>
            {
                GlobalSetting LocationModuleId = SqlUoW.GlobalSettings.GetGlobalSettingByName("Location ModuleId");

                // The setting must exist and its Value must parse as an integer for the comparison
                // to run.
                if (_moduleContent.ModuleId == Int32.Parse(LocationModuleId.Value))
                {

                    UoW.ModuleContents.AddRecentLocation(_moduleContent.ModuleContentId);

                    ISqlRecentModuleContentRepository repo = SqlUoW.RecentModuleContents;

                    List<MobileRecentModuleContent> recent = new List<MobileRecentModuleContent>();
                    recent.Add(new MobileRecentModuleContent()
                    {
                        UserGroupId = SqlUoW.Sessions.UserGroupId.Value,
                        ModuleContentId = _moduleContent.ModuleContentId,
                       Created = DateTimeOffset.Now
                    });

                    // The second argument is true when the device is not connected to the network.
                    repo.SaveRecentModuleContent(recent, !UoW.Admins.ConnectedToNetwork());

                    // Sent only after the save, so subscribers refreshing recent locations see the
                    // new entry.
                    MessagingCenter.Send<SummaryTabVM>(this, "SummaryTabVM:RefreshRecentLocations");
                }
            });

            var module = _module.Module;
            // Only the first layout is used. Without one, Message explains why and Panels stays
            // unset.
            var lay = module.ModuleLayouts.FirstOrDefault();
            if (lay == null)
            {
                Message = "No layout data found, unable to display summary data.";
                return;
            }

            // Rules are applied before the query is enumerated, and that enumeration happens in
            // the ObservableCollection constructor. CreatePanelItem therefore sees the
            // rule-adjusted values, and RestoreAttributeValues afterwards undoes them.
            BusinessRuleUtility.ApplyBusinessRules(_module, _moduleContent);

            // IDs of top-level tabs, meaning tabs with no parent.
            var parentTabId = lay.Tabs.Where(x => x.ParentTabId == null).Select(x => x.TabId).ToList();
            // Keeps Module tabs that are top-level or direct children of one. For example, with
            // tabs 1 (no parent), 2 (parent 1) and 3 (parent 2), tabs 1 and 2 are kept and tab 3
            // is dropped. Visible field panels are ordered vertically, then horizontally. Null
            // panels and panels without any attribute value are discarded.
            var panels = lay.Tabs.Where(t => t.TabTypeId == (int)TabType.Module && (parentTabId.Contains(t.TabId) || parentTabId.Contains(t.ParentTabId.GetValueOrDefault())))
                             .OrderBy(t => t.DisplayOrder)
                             .SelectMany(t => t.Panels.Where(p => p.PanelTypeId.Value == (int)PanelType.Field && p.IsVisible)
                                                      .OrderBy(p => p.VerticalDisplayOrder)
                                                      .ThenBy(p => p.HorizontalDisplayOrder))
                             .Select(p => CreatePanelItem(p))
                             .Where(x => x != null && x.ModuleAttributeContents.Any(y => y.ModuleContentHasValue()));
            Panels = new ObservableCollection<PanelItem>(panels);
            BusinessRuleUtility.RestoreAttributeValues(_module);

            if (Panels.Count > 0)
            {
                // Only the first panel displays the star.
                Panels[0].DisplayStar = true;
            }
        }

        /// <summary>
        /// Left-joins the panel's attributes, in display order, to this content's values. Each
        /// visible, device-displayed attribute gets a view model, using an empty DTO when the
        /// content has no value for it.
        /// </summary>
        PanelItem CreatePanelItem(PanelDTO panel)
        {
            try
            {
                PanelItem panelItem = new PanelItem()
                {
                    Name = panel.Name,
                    IsFavorite = IsFavorite,
                    ModuleContent = _moduleContent,
                    Bookmark = _bookmark,
                    DataUoW = UoW,
                    SQLUoW = SqlUoW,
                    DisplayStar = false
                };

                panelItem.ModuleAttributeContents = new ObservableCollection<ModuleAttributeContentVM>(
                   from pma in panel.PanelModuleAttributes.OrderBy(pma => pma.DisplayOrder)
                   join ma in _module.Module.ModuleAttributes.Where(ma => ma.DisplayOnDevice)
                     on pma.ModuleAttributeId equals ma.ModuleAttributeId
                   where ma.IsVisible
                   join mac in _moduleContent.ModuleAttributeContents
                       on pma.ModuleAttributeId equals mac.ModuleAttributeId
                       into pmacList
                   from pmac in pmacList.DefaultIfEmpty()
                   select new ModuleAttributeContentVM(_moduleContent, pmac ?? new ModuleAttributeContentDTO(), ma));

                return panelItem;
            }
            catch (Exception exp)
            {

                // report in app center
                Dictionary<string, string> eventProperties = new Dictionary<string, string>
                {
                    { "Analytics Message", "Error CreatePanelItem:" }
                };
                Crashes.TrackError(exp, eventProperties);

                
                // try sqllite log
                UoW.Logs.LogMessage(new LogDTO()
                {
                    Message = "Error CreatePanelItem: ",
                    Ex = exp
                });
            }

            // Null marks a failed panel. BuildPanels filters it out.
            return null;
        }

        public override void CleanupPage()
        {
            base.CleanupPage();
        }
    }
}
