/*
 * Stores a geographic point as Lat and Lon strings with an integer Distance and UnitOfDistance,
 * and collects the condition values that point to it, starting that set empty.
 */
namespace TelviVo.DataModel.Entities
{
    using System;
    using System.Collections.Generic;
    
    public partial class ConditionValueGeo
    {
        public ConditionValueGeo()
        {
            this.ConditionValues = new HashSet<ConditionValue>();
        }
    
        public int ConditionValueGeoId { get; set; }
        public System.Guid ConditionValueGeoGuid { get; set; }
        /// <summary>
        /// Coordinates are text, so numeric use needs parsing, and "1.5" and "1.50" differ as
        /// strings though they are the same number.
        /// </summary>
        public string Lat { get; set; }
        public string Lon { get; set; }
        public int Distance { get; set; }
        public int UnitOfDistance { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    
        public virtual System.Collections.Generic.ICollection<ConditionValue> ConditionValues { get; set; }
    }
}
