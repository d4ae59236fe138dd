/*
 * Records a named version by integer id, with creation and modification audit stamps.
 */
using System;

namespace TelviVo.DataModel.Entities
{
    public class STIVersion
    {
        public int VersionId { get; set; }
        public string Name { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    }
}
