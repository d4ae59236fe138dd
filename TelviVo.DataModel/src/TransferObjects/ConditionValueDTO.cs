/*
 * Copies a condition value entity into a transfer object. The nullable typed slots (Int, String,
 * DateTimeOffset, Decimal, Bit, UserGroup) are copied as they are, and the optional geographic
 * part is copied through a private helper that leaves it null when the entity has none.
 */
using System;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{
	public class ConditionValueDTO
	{
		public ConditionValueDTO()
		{
		}

		/// <summary>
		/// The geographic copy runs last and only sets ConditionValueGeo when there is something to
		/// copy.
		/// </summary>
		public ConditionValueDTO(ConditionValue cv)
		{
			ConditionValueId = cv.ConditionValueId;
			ConditionId = cv.ConditionId;
			Value = cv.Value;
			Int = cv.Int;
			String = cv.String;
			DateTimeOffset = cv.DateTimeOffset;
			Decimal = cv.Decimal;
			Bit = cv.Bit;
			UserGroup = cv.UserGroup;
			// GetValueOrDefault turns a null entity value into false, so after this constructor
			// the property is never null even though its type allows it.
			IsPrimarySubModule = cv.IsPrimarySubModule.GetValueOrDefault();
			Created = cv.Created;
			Modified = cv.Modified;
			CreatedByUserId = cv.CreatedByUserId;
			LastModifiedByUserId = cv.LastModifiedByUserId;
			CopyGeo(cv.ConditionValueGeo);
		}

		public int ConditionValueId { get; set; }
		public int ConditionId { get; set; }
		public int? Value { get; set; }
		public int? Int { get; set; }
		public string String { get; set; }
		public DateTimeOffset? DateTimeOffset { get; set; }
		/// <summary>
		/// The decimal value is held as a string.
		/// </summary>
		public string Decimal { get; set; }
		public bool? Bit { get; set; }
		public int? UserGroup { get; set; }
		public ConditionValueGeoDTO ConditionValueGeo { get; set; }
		public bool? IsPrimarySubModule { get; set; }
		public DateTimeOffset Created { get; set; }
		public DateTimeOffset Modified { get; set; }
		public int CreatedByUserId { get; set; }
		public int LastModifiedByUserId { get; set; }

		private void CopyGeo(ConditionValueGeo geo)
		{
			// No geographic part leaves ConditionValueGeo at its default of null.
			if (geo == null)
				return;

			// A new DTO is built from the geo entity's fields, so the transfer object holds no
			// reference to the entity.
			this.ConditionValueGeo = new ConditionValueGeoDTO()
			{
				ConditionValueGeoGuid = geo.ConditionValueGeoGuid,
				ConditionValueGeoId = geo.ConditionValueGeoId,
				Created = geo.Created,
				CreatedByUserId = geo.CreatedByUserId,
				Distance = geo.Distance,
				Lat = geo.Lat,
				Lon = geo.Lon,
				Modified = geo.Modified,
				LastModifiedByUserId = geo.LastModifiedByUserId,
				UnitOfDistance = geo.UnitOfDistance
			};
		}
	}
}
