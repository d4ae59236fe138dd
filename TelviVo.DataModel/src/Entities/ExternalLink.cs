/*
 * Stores one named URL with a display order, optionally inside an external link group, using the
 * shared Guid pattern: ExternalLinkGuid is the stored value and Guid fills it on first read.
 * Equality is delegated to Compare.IsEqual, and the hash covers the Guid, group, URL, name, order
 * and SyntheticKey.
 */
namespace TelviVo.DataModel.Entities
{
    using System;
    
    public partial class ExternalLink : IEntity, IMetaGuid
    {
        public int ExternalLinkId { get; set; }
        public Nullable<int> ExternalLinkGroupId { get; set; }
        public string Url { get; set; }
        public string Name { get; set; }
        public int DisplayOrder { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public System.Guid ExternalLinkGuid { get; set; }
    
        public virtual ExternalLinkGroup ExternalLinkGroup { get; set; }
        public Guid Guid
        {
            get
            {
                return ExternalLinkGuid == Guid.Empty
                    ? ExternalLinkGuid = Guid.NewGuid()
                    : ExternalLinkGuid;
            }
        }
        public void SetGuid(Guid guid)
        {
            // Replacing the Guid after the link has been hashed changes GetHashCode, so set it
            // before the link goes into a HashSet such as the one ExternalLinkGroup creates for
            // ExternalLinks.
            this.ExternalLinkGuid = guid;
        }
        public Guid SyntheticKey { get; set; }
        public int Id
        {
            get { return ExternalLinkId; }
        }
        public bool HasChildChanged { get; set; }
        public partial class ExternalLinkAnnotations
        {
        }

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }
        /// <summary>
        /// Unlike most entities here, the identifier is hashed. It is read through Guid, which
        /// assigns one first if it is empty, so the hash does not change when Guid is read later.
        /// </summary>
        public override int GetHashCode()
        {
            // Example: with a Guid whose hash is g and no group, h is g * 9967 after the Guid,
            // then ((g * 9967) ^ 0) * 9967 after the group id; a null Url or Name adds 0 at its
            // step.
            return
                (((((unchecked(0 * 9967)
                                ^ Guid.GetHashCode()) * 9967
                                ^ ExternalLinkGroupId.GetHashCode()) * 9967
                                ^ (Url == null ? 0 : Url.GetHashCode())) * 9967
                                ^ (Name == null ? 0 : Name.GetHashCode())) * 9967
                                ^ DisplayOrder.GetHashCode()) * 9967
                                ^ SyntheticKey.GetHashCode();
        }
    }
}
