/*
 * Links a module content row to a user group, optionally inside a bookmark group, with a lazily
 * assigned Guid. Guid and SyntheticKey are kept out of Newtonsoft.Json output, so serialized
 * bookmarks carry BookmarkGuid but not those two.
 */
namespace TelviVo.DataModel.Entities
{
    using System;
    using Newtonsoft.Json;

    
    public partial class Bookmark : IEntity, IMetaGuid
    {
        public int BookmarkId { get; set; }
        public Nullable<int> BookmarkGroupId { get; set; }
        public int ModuleContentId { get; set; }
        public int UserGroupId { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public System.Guid BookmarkGuid { get; set; }

        public virtual ModuleContent ModuleContent { get; set; }

        /// <summary>
        /// Without JsonIgnore, serializing would read this getter and could assign BookmarkGuid as
        /// a side effect; BookmarkGuid is serialized on its own.
        /// </summary>
        [JsonIgnore]
        public Guid Guid
        {
            get
            {
                return BookmarkGuid == Guid.Empty
                    ? BookmarkGuid = Guid.NewGuid()
                    : BookmarkGuid;
            }
        }
        public void SetGuid(Guid guid)
        {
            this.BookmarkGuid = guid;
        }
        [JsonIgnore]
        public Guid SyntheticKey { get; set; }
        public int Id
        {
            get { return BookmarkId; }
        }
        public bool HasChildChanged { get; set; }
        
        public partial class BookmarkAnnotations
        {
            public int BookmarkId { get; set; }
        }

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }
        public override int GetHashCode()
        {
            // Hashes BookmarkGroupId (0 when null), ModuleContentId, UserGroupId and SyntheticKey;
            // BookmarkId and BookmarkGuid do not count. Example: with no group and ModuleContentId
            // 5, the result is (0 ^ 0) * 9967 = 0, then (0 ^ 5) * 9967 = 49835 before UserGroupId.
            return
                (((((unchecked(0 * 9967)
                                ^ BookmarkGroupId.GetHashCode()) * 9967
                                ^ ModuleContentId.GetHashCode()) * 9967
                                ^ UserGroupId.GetHashCode()) * 9967)
                                ^ SyntheticKey.GetHashCode());
        }
    }
}
