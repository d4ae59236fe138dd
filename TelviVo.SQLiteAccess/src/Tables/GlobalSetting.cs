/*
 * Maps a company's global setting to a table row and converts it to and from GlobalSettingDTO. The
 * DTO constructor and UpdateGlobalSetting copy the same fields, except that only the constructor
 * sets CompanyId. GetGlobalSettingDTO copies them back without Id or CompanyId. Nullable DTO
 * numbers are copied only when they have a value.
 */
using System;
using TelviVo.DataModel.TransferObjects;
using SQLite;

namespace TelviVo.SQLiteAccess.Tables
{
    public class GlobalSetting
    {
        #region public Properties

        /// <summary>
        /// Not set by any code here and not carried to or from the DTO, unlike GlobalSettingId.
        /// </summary>
        public int Id { get; set; }

        public int GlobalSettingId { get; set; }

        public int GlobalSettingCategoryId { get; set; }

        public Guid GlobalSettingGuid { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// On an int, NotNull marks the column NOT NULL in the table schema; the C# value itself
        /// can never be null.
        /// </summary>
        [NotNull]
        public int CompanyId { get; set; }

        public string Value { get; set; }

        public int OrderBy { get; set; }

        public DateTimeOffset Created { get; set; }

        public DateTimeOffset Modified { get; set; }

        public int CreatedByUserId { get; set; }

        public int LastModifiedByUserId { get; set; }

        [NotNull]
        public bool HasChildChanged { get; set; }

        #endregion

        #region Constructor

        public GlobalSetting()
        {
        }

        public GlobalSetting(GlobalSettingDTO globalSettingDto, int companyId)
            : this()
        {
            GlobalSettingId = globalSettingDto.GlobalSettingId;
            GlobalSettingCategoryId = globalSettingDto.GlobalSettingCategoryId;
            GlobalSettingGuid = globalSettingDto.GlobalSettingGuid;
            Name = globalSettingDto.Name;
            CompanyId = companyId;
            Value = globalSettingDto.Value;
            // A null OrderBy leaves the field unchanged, so here it stays 0. The same check in
            // UpdateGlobalSetting keeps the stored value, so a stored 5 stays 5.
            if (globalSettingDto.OrderBy != null)
                OrderBy = globalSettingDto.OrderBy.Value;
            Created = globalSettingDto.Created;
            Modified = globalSettingDto.Modified;
            if (globalSettingDto.CreatedByUserId != null)
                CreatedByUserId = globalSettingDto.CreatedByUserId.Value;
            if (globalSettingDto.LastModifiedByUserId != null)
                LastModifiedByUserId = globalSettingDto.LastModifiedByUserId.Value;
            HasChildChanged = globalSettingDto.HasChildChanged;
        }

        #endregion

        /// <summary>
        /// Returns the same object, not a copy, and Id and CompanyId keep their values.
        /// </summary>
        public GlobalSetting UpdateGlobalSetting(GlobalSettingDTO globalSetting)
        {
            GlobalSettingId = globalSetting.GlobalSettingId;
            GlobalSettingCategoryId = globalSetting.GlobalSettingCategoryId;
            GlobalSettingGuid = globalSetting.GlobalSettingGuid;
            Name = globalSetting.Name;
            Value = globalSetting.Value;
            if (globalSetting.OrderBy != null)
                OrderBy = globalSetting.OrderBy.Value;
            Created = globalSetting.Created;
            Modified = globalSetting.Modified;
            if (globalSetting.CreatedByUserId != null)
                CreatedByUserId = globalSetting.CreatedByUserId.Value;
            if (globalSetting.LastModifiedByUserId != null)
                LastModifiedByUserId = globalSetting.LastModifiedByUserId.Value;
            HasChildChanged = globalSetting.HasChildChanged;
            return this;
        }

        /// <summary>
        /// Every DTO number gets a value, so nulls do not survive a round trip. A DTO with
        /// CreatedByUserId null is stored as 0 and comes back as 0.
        /// </summary>
        public GlobalSettingDTO GetGlobalSettingDTO()
        {
            return new GlobalSettingDTO
            {
                GlobalSettingId = GlobalSettingId,
                GlobalSettingCategoryId = GlobalSettingCategoryId,
                GlobalSettingGuid = GlobalSettingGuid,
                Name = Name,
                Value = Value,
                OrderBy = OrderBy,
                Created = Created,
                Modified = Modified,
                CreatedByUserId = CreatedByUserId,
                LastModifiedByUserId = LastModifiedByUserId,
                HasChildChanged = HasChildChanged
            };
        }
    }
}
