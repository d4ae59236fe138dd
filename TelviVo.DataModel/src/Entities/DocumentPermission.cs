/*
 * Gives a user group create, read, update and delete flags on a document identified by
 * DocumentGuid rather than an int key, with its own Guid and audit columns. It has no navigation
 * to Document and no behaviour.
 */
namespace TelviVo.DataModel.Entities
{
    using System;
    
    public partial class DocumentPermission
    {
        public int DocumentPermissionId { get; set; }
        public System.Guid DocumentPermissionGuid { get; set; }
        public System.Guid DocumentGuid { get; set; }
        public int UserGroupId { get; set; }
        public bool Create { get; set; }
        public bool Read { get; set; }
        public bool Update { get; set; }
        public bool Delete { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    }
}
