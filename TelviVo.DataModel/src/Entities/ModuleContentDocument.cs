/*
 * Defines a link from one ModuleContent to a document identified by DocumentGuid, with created and
 * modified fields and no Guid of its own. Its hash is built from ModuleContentId and DocumentGuid.
 */
using System;

namespace TelviVo.DataModel.Entities
{
    public class ModuleContentDocument: IEntity
    {
        public int ModuleContentDocumentId { get; set; }
        public int ModuleContentId { get; set; }
        public Guid DocumentGuid { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public virtual ModuleContent ModuleContent { get; set; }
        public int Id => ModuleContentDocumentId;
        public bool HasChildChanged { get; set; }

        public override bool Equals(object obj) => Compare.IsEqual(this, obj);

        public override int GetHashCode()
        {
            const int hash = 0, prime = 9967;

            unchecked
            {
                // Only two inputs, with prime 9967. Example: ModuleContentId 2 gives 2*9967 =
                // 19934, which is then XORed with DocumentGuid's hash.
                return (((hash*prime) ^ ModuleContentId.GetHashCode())*prime ^ DocumentGuid.GetHashCode());
            }
        }

        /// <summary>
        /// Has an int DocumentId, whereas the entity itself stores DocumentGuid.
        /// </summary>
        public class ModuleContentDocumentAnnotations
        {
            public int ModuleContentId { get; set; }

            public int DocumentId { get; set; }
        }
    }
}
