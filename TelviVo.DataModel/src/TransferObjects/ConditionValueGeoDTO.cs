/*
 * Describes a geographic condition value as latitude and longitude strings, a Distance and a unit
 * code, and converts that distance to whole meters. It also holds its condition values in a set
 * that starts empty.
 */
using TelviVo.DataModel.Enum;
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class ConditionValueGeoDTO
    {
        public int Meters
        {
            get
            {
                // UnitOfDistance is cast to UnitDistance. Feet, Kilometers and Miles are
                // converted; any other code returns Distance unchanged. Example: 1000 feet gives
                // 1000 / 3.28084 = 304.8, truncated to 304, and 2 miles gives 3218.68, truncated
                // to 3218.
                switch ((UnitDistance)UnitOfDistance)
                {
                    case UnitDistance.Feet:
                        return (int)(Distance / 3.28084);
                    case UnitDistance.Kilometers:
                        return Distance * 1000;
                    case UnitDistance.Miles:
                        return (int)(Distance * 1609.34);
                    default:
                        return Distance;
                }
            }
        }
        public ConditionValueGeoDTO()
        {
            this.ConditionValues = new HashSet<ConditionValueDTO>();
        }

        public int ConditionValueGeoId { get; set; }
        public Guid ConditionValueGeoGuid { get; set; }
        public string Lat { get; set; }
        public string Lon { get; set; }
        public int Distance { get; set; }
        public int UnitOfDistance { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }

        public virtual ICollection<ConditionValueDTO> ConditionValues { get; set; }
    }

}
