/*
 * Groups external links under a name and display order, creating its ExternalLinks set empty, and
 * uses the shared Guid pattern, with ExternalLinkGroupGuid filled on the first read of Guid.
 * Equality is delegated to Compare.IsEqual.
 */
namespace TelviVo.DataModel.Entities
{
    using System;
    using System.Collections.Generic;
    
    public partial class ExternalLinkGroup : IEntity, IMetaGuid
    {
        public ExternalLinkGroup()
        {
            this.ExternalLinks = new HashSet<ExternalLink>();
        }
    
        public int ExternalLinkGroupId { get; set; }
        public string Name { get; set; }
        public int DisplayOrder { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public System.Guid ExternalLinkGroupGuid { get; set; }
    
        public virtual System.Collections.Generic.ICollection<ExternalLink> ExternalLinks { get; set; }
        public Guid Guid
        {
            get
            {
                return ExternalLinkGroupGuid == Guid.Empty
                    ? ExternalLinkGroupGuid = Guid.NewGuid()
                    : ExternalLinkGroupGuid;
            }
        }
        public void SetGuid(Guid guid)
        {
            this.ExternalLinkGroupGuid = guid;
        }
        public Guid SyntheticKey { get; set; }
        public bool HasChildChanged { get; set; }
        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }
        public override int GetHashCode()
        {
            // Hashes only Name, DisplayOrder and SyntheticKey, not the links or any Guid, so
            // adding links to the group leaves its hash unchanged. Example: Name null and
            // DisplayOrder 3 give 0, then (0 ^ 3) * 9967 = 29901, which is then XORed with
            // SyntheticKey's hash.
            return
                ((((unchecked(0 * 9967)
                                ^ (Name == null ? 0 : Name.GetHashCode())) * 9967
                                ^ DisplayOrder.GetHashCode()) * 9967)
                                ^ SyntheticKey.GetHashCode());
        }
        public int Id
        {
            get { return ExternalLinkGroupId; }
        }
        public partial class ExternalLinkGroupAnnotations
        {
        }
    }
}
