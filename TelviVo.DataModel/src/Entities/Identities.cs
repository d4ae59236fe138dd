/*
 * Declares the contracts that entities share: admin flags a database context exposes, content
 * records that carry a boxed value and compare by value, audit stamps with a child-change flag,
 * and a GUID identity with a synthetic key.
 */
using System;

namespace TelviVo.DataModel.Entities
{
    public interface IAdminDbContext
    {
        bool IsSuperAdmin { get; }
        bool IsAdmin { get; }
    }
    
    public interface IContent
    {
        int Id { get; }
        int ContentId { get; set; }
        object value { get; }

        bool ValueEquals(object entity);
    }

    public interface IEntity
    {
        int Id { get; }

        int CreatedByUserId { get; set; }
        int LastModifiedByUserId { get; set; }
        DateTimeOffset Created { get; set; }
        DateTimeOffset Modified { get; set; }

        bool HasChildChanged { get; set; }
        
    }

    public interface IMetaGuid
    {
        Guid Guid { get; }

        void SetGuid(Guid guid);

        Guid SyntheticKey { get; set; }
    }

}
