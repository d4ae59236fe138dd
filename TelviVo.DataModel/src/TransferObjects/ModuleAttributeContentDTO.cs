/*
 * Converts a module attribute content between its entity form and a transfer object, and makes a
 * fresh copy of one. The two constructors and ToEntity map every scalar field and all nine typed
 * value collections in both directions, building new lists each time.
 * CloneModuleAttributeContentFromDTO instead builds a new undeleted entity stamped with the
 * current time that leaves ModuleAttributeContentId at its default. SetModuleAttributeValues then
 * copies just the one value collection picked by DataTypeId, through private Get helpers that each
 * keep only the child id and Value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{
	public class ModuleAttributeContentDTO
	{
		/// <summary>
		/// Starts every value collection empty rather than null, so ToEntity and the clone helpers
		/// can enumerate them without a null check; Bits alone is a List, the others are
		/// Collection.
		/// </summary>
		public ModuleAttributeContentDTO()
		{
			ModuleAttributeContentBits = new List<ModuleAttributeContentBitDTO>();
			ModuleAttributeContentDateTimeOffsets = new Collection<ModuleAttributeContentDateTimeOffsetDTO>();
			ModuleAttributeContentDecimals = new Collection<ModuleAttributeContentDecimalDTO>();
			ModuleAttributeContentInts = new Collection<ModuleAttributeContentIntDTO>();
			ModuleAttributeContentTexts = new Collection<ModuleAttributeContentTextDTO>();
			ModuleAttributeContentValues = new Collection<ModuleAttributeContentValueDTO>();
			ModuleAttributeContentVarchars = new Collection<ModuleAttributeContentVarcharDTO>();
			ModuleAttributeContentUserGroups = new Collection<ModuleAttributeContentUserGroupDTO>();
			ModuleAttributeContentGeographies = new Collection<ModuleAttributeContentGeographyDTO>();
		}

		/// <summary>
		/// Copies the scalar fields, then wraps each child entity in its own DTO; the lists are
		/// new, so adding to or removing from them does not touch the entity's collections. A null
		/// child collection on the entity makes Select throw ArgumentNullException.
		/// </summary>
		public ModuleAttributeContentDTO(ModuleAttributeContent entity)
		{
			ModuleAttributeContentId = entity.ModuleAttributeContentId;
			ModuleContentId = entity.ModuleContentId;
			ModuleAttributeId = entity.ModuleAttributeId;
			DataTypeId = entity.DataTypeId;
			IsDeleted = entity.IsDeleted;
			CalculationStatusTypeId = entity.CalculationStatusTypeId;
			CreatedByUserId = entity.CreatedByUserId;
			LastModifiedByUserId = entity.LastModifiedByUserId;
			Created = entity.Created;
			Modified = entity.Modified;

			ModuleAttributeContentBits = entity.ModuleAttributeContentBits.Select(e => new ModuleAttributeContentBitDTO(e)).ToList();
			ModuleAttributeContentInts = entity.ModuleAttributeContentInts.Select(e => new ModuleAttributeContentIntDTO(e)).ToList();
			ModuleAttributeContentDecimals = entity.ModuleAttributeContentDecimals.Select(e => new ModuleAttributeContentDecimalDTO(e)).ToList();
			ModuleAttributeContentDateTimeOffsets = entity.ModuleAttributeContentDateTimeOffsets.Select(e => new ModuleAttributeContentDateTimeOffsetDTO(e)).ToList();
			ModuleAttributeContentVarchars = entity.ModuleAttributeContentVarchars.Select(e => new ModuleAttributeContentVarcharDTO(e)).ToList();
			ModuleAttributeContentTexts = entity.ModuleAttributeContentTexts.Select(e => new ModuleAttributeContentTextDTO(e)).ToList();
			ModuleAttributeContentValues = entity.ModuleAttributeContentValues.Select(e => new ModuleAttributeContentValueDTO(e)).ToList();
			ModuleAttributeContentUserGroups = entity.ModuleAttributeContentUserGroups.Select(e => new ModuleAttributeContentUserGroupDTO(e)).ToList();
			ModuleAttributeContentGeographies = entity.ModuleAttributeContentGeographies.Select(e => new ModuleAttributeContentGeographyDTO(e)).ToList();
		}

		/// <summary>
		/// Turns the DTO back into an entity, keeping ModuleAttributeContentId and every child
		/// collection, geographies included, so the result carries the same ids as the source;
		/// CloneModuleAttributeContentFromDTO is the path that drops the id.
		/// </summary>
		public ModuleAttributeContent ToEntity()
		{
			return new ModuleAttributeContent
			{
				ModuleAttributeContentId = ModuleAttributeContentId,
				ModuleContentId = ModuleContentId,
				ModuleAttributeId = ModuleAttributeId,
				DataTypeId = DataTypeId,
				IsDeleted = IsDeleted,
				CalculationStatusTypeId = CalculationStatusTypeId,
				CreatedByUserId = CreatedByUserId,
				LastModifiedByUserId = LastModifiedByUserId,
				Created = Created,
				Modified = Modified,

				ModuleAttributeContentBits = ModuleAttributeContentBits.Select(d => d.ToEntity()).ToList(),
				ModuleAttributeContentInts = ModuleAttributeContentInts.Select(d => d.ToEntity()).ToList(),
				ModuleAttributeContentDecimals = ModuleAttributeContentDecimals.Select(d => d.ToEntity()).ToList(),
				ModuleAttributeContentDateTimeOffsets = ModuleAttributeContentDateTimeOffsets.Select(d => d.ToEntity()).ToList(),
				ModuleAttributeContentVarchars = ModuleAttributeContentVarchars.Select(d => d.ToEntity()).ToList(),
				ModuleAttributeContentTexts = ModuleAttributeContentTexts.Select(d => d.ToEntity()).ToList(),
				ModuleAttributeContentValues = ModuleAttributeContentValues.Select(d => d.ToEntity()).ToList(),
				ModuleAttributeContentUserGroups = ModuleAttributeContentUserGroups.Select(d => d.ToEntity()).ToList(),
				ModuleAttributeContentGeographies = ModuleAttributeContentGeographies.Select(d => d.ToEntity()).ToList()
			};
		}

		/// <summary>
		/// Copied by ToEntity but left out of the clone, whose entity keeps the default of 0.
		/// </summary>
		public int ModuleAttributeContentId { get; set; }
		public int ModuleContentId { get; set; }
		public int ModuleAttributeId { get; set; }
		/// <summary>
		/// Besides being copied, it decides in SetModuleAttributeValues the single value collection
		/// a clone receives.
		/// </summary>
		public int DataTypeId { get; set; }
		public bool IsDeleted { get; set; }
		/// <summary>
		/// Null passes through unchanged in both conversions and in the clone.
		/// </summary>
		public int? CalculationStatusTypeId { get; set; }
		public int CreatedByUserId { get; set; }
		public int LastModifiedByUserId { get; set; }
		public DateTimeOffset Created { get; set; }
		public DateTimeOffset Modified { get; set; }

		/// <summary>
		/// Set by both constructors; replacing one with null makes ToEntity and the clone helpers
		/// throw when they enumerate it.
		/// </summary>
		public IList<ModuleAttributeContentBitDTO> ModuleAttributeContentBits { get; set; }
		public IList<ModuleAttributeContentDateTimeOffsetDTO> ModuleAttributeContentDateTimeOffsets { get; set; }
		public IList<ModuleAttributeContentDecimalDTO> ModuleAttributeContentDecimals { get; set; }
		public IList<ModuleAttributeContentIntDTO> ModuleAttributeContentInts { get; set; }
		public IList<ModuleAttributeContentTextDTO> ModuleAttributeContentTexts { get; set; }
		public IList<ModuleAttributeContentValueDTO> ModuleAttributeContentValues { get; set; }
		public IList<ModuleAttributeContentVarcharDTO> ModuleAttributeContentVarchars { get; set; }
		public IList<ModuleAttributeContentUserGroupDTO> ModuleAttributeContentUserGroups { get; set; }
		public IList<ModuleAttributeContentGeographyDTO> ModuleAttributeContentGeographies { get; set; }

		/// <summary>
		/// Returns the new ModuleAttributeContent typed as object, so callers must cast it. Module,
		/// attribute, data type and calculation status come from the DTO; IsDeleted is forced to
		/// false, both user ids are set to 1, and Created and Modified take the local current time
		/// from two separate reads.
		/// </summary>
		public object CloneModuleAttributeContentFromDTO()
		{
			var newContent = new ModuleAttributeContent
			{
				ModuleContentId = ModuleContentId,
				ModuleAttributeId = ModuleAttributeId,
				DataTypeId = DataTypeId,
				IsDeleted = false,
				CalculationStatusTypeId = CalculationStatusTypeId,
				CreatedByUserId = 1,
				LastModifiedByUserId = 1,
				Created = DateTimeOffset.Now,
				Modified = DateTimeOffset.Now
			};

			// Must run after DataTypeId is set on newContent, because the switch reads it from the
			// entity, not from the DTO.
			newContent = SetModuleAttributeValues(newContent);

			return newContent;
		}

		/// <summary>
		/// Assigns at most one child collection, matching DataTypeId; the DTO's other collections
		/// are ignored even if filled. For example, with DataTypeId equal to DataType.Int and Ints
		/// holding {Id 5, Value 10} and {Id 6, Value 20}, the clone gets two new int rows with
		/// those ids and values and nothing else. There is no case for geographies, and an
		/// unmatched DataTypeId means this method assigns no value collection.
		/// </summary>
		private ModuleAttributeContent SetModuleAttributeValues(ModuleAttributeContent newContent)
		{
			switch (newContent.DataTypeId)
			{
				case (int)DataModel.Enum.DataType.Int:
					newContent.ModuleAttributeContentInts = GetMacInts(ModuleAttributeContentInts);
					break;
				case (int)DataModel.Enum.DataType.Bit:
					newContent.ModuleAttributeContentBits = GetMACBits(ModuleAttributeContentBits);
					break;
				case (int)DataModel.Enum.DataType.DateTimeOffset:
					newContent.ModuleAttributeContentDateTimeOffsets = GetMACDates(ModuleAttributeContentDateTimeOffsets);
					break;
				case (int)DataModel.Enum.DataType.Decimal:
					newContent.ModuleAttributeContentDecimals = GetMacDecimals(ModuleAttributeContentDecimals);
					break;
				case (int)DataModel.Enum.DataType.Varchar:
					newContent.ModuleAttributeContentVarchars = GetMacVarChars(ModuleAttributeContentVarchars);
					break;
				case (int)DataModel.Enum.DataType.Text:
					newContent.ModuleAttributeContentTexts = GetMacTexts(ModuleAttributeContentTexts);
					break;
				case (int)DataModel.Enum.DataType.Value:
					newContent.ModuleAttributeContentValues = GetMacVals(ModuleAttributeContentValues);
					break;
				case (int)DataModel.Enum.DataType.UserGroup:
					newContent.ModuleAttributeContentUserGroups = GetMacUGs(ModuleAttributeContentUserGroups);
					break;
			}

			return newContent;
		}

		/// <summary>
		/// Each Get helper works the same way: it creates one new entity per DTO in input order,
		/// copying only the child id and Value, so every other property of the child entity keeps
		/// its default. An empty input gives an empty list; a null one throws when enumerated.
		/// </summary>
		private IList<ModuleAttributeContentBit> GetMACBits(IList<ModuleAttributeContentBitDTO> dtoBits)
		{
			var entityBits = new List<ModuleAttributeContentBit>();

			foreach (var bit in dtoBits)
			{
				entityBits.Add(new ModuleAttributeContentBit
				{
					ModuleAttributeContentBitId = bit.ModuleAttributeContentBitId,
					Value = bit.Value
				});
			}

			return entityBits;
		}

		private List<ModuleAttributeContentDateTimeOffset> GetMACDates(IList<ModuleAttributeContentDateTimeOffsetDTO> dtoDates)
		{
			var EntityDates = new List<ModuleAttributeContentDateTimeOffset>();

			foreach (var date in dtoDates)
			{
				EntityDates.Add(new ModuleAttributeContentDateTimeOffset
				{
					ModuleAttributeContentDateTimeOffsetId = date.ModuleAttributeContentDateTimeOffsetId,
					Value = date.Value
				});
			}

			return EntityDates;
		}

		private List<ModuleAttributeContentDecimal> GetMacDecimals(IList<ModuleAttributeContentDecimalDTO> dtoDecimals)
		{
			var EntityDecimals = new List<ModuleAttributeContentDecimal>();

			foreach (var dec in dtoDecimals)
			{
				EntityDecimals.Add(new ModuleAttributeContentDecimal
				{
					ModuleAttributeContentDecimalId = dec.ModuleAttributeContentDecimalId,
					Value = dec.Value
				});
			}

			return EntityDecimals;
		}

		private List<ModuleAttributeContentInt> GetMacInts(IList<ModuleAttributeContentIntDTO> dtoInts)
		{
			var EntityInts = new List<ModuleAttributeContentInt>();

			foreach (var dec in dtoInts)
			{
				EntityInts.Add(new ModuleAttributeContentInt
				{
					ModuleAttributeContentIntId = dec.ModuleAttributeContentIntId,
					Value = dec.Value
				});
			}

			return EntityInts;
		}

		/// <summary>
		/// The text, user group, value and varchar helpers return ICollection, the date, decimal
		/// and int helpers return List and Bits returns IList, yet all build a List underneath.
		/// </summary>
		private ICollection<ModuleAttributeContentText> GetMacTexts(IList<ModuleAttributeContentTextDTO> dtoTexts)
		{
			var EntityTexts = new List<ModuleAttributeContentText>();

			foreach (var txt in dtoTexts)
			{
				EntityTexts.Add(new ModuleAttributeContentText
				{
					ModuleAttributeContentTextId = txt.ModuleAttributeContentTextId,
					Value = txt.Value
				});
			}

			return EntityTexts;
		}

		private ICollection<ModuleAttributeContentUserGroup> GetMacUGs(IList<ModuleAttributeContentUserGroupDTO> dtoUGs)
		{
			var EntityUGs = new List<ModuleAttributeContentUserGroup>();

			foreach (var ug in dtoUGs)
			{
				EntityUGs.Add(new ModuleAttributeContentUserGroup
				{
					ModuleAttributeContentUserGroupId = ug.ModuleAttributeContentUserGroupId,
					Value = ug.Value
				});
			}

			return EntityUGs;
		}

		private ICollection<ModuleAttributeContentValue> GetMacVals(IList<ModuleAttributeContentValueDTO> dtoVals)
		{
			var EntityVals = new List<ModuleAttributeContentValue>();

			foreach (var val in dtoVals)
			{
				EntityVals.Add(new ModuleAttributeContentValue
				{
					ModuleAttributeContentValueId = val.ModuleAttributeContentValueId,
					Value = val.Value
				});
			}

			return EntityVals;
		}

		private ICollection<ModuleAttributeContentVarchar> GetMacVarChars(IList<ModuleAttributeContentVarcharDTO> dtoVarChars)
		{
			var EntityVarChars = new List<ModuleAttributeContentVarchar>();

			foreach (var vc in dtoVarChars)
			{
				EntityVarChars.Add(new ModuleAttributeContentVarchar
				{
					ModuleAttributeContentVarcharId = vc.ModuleAttributeContentVarcharId,
					Value = vc.Value
				});
			}

			return EntityVarChars;
		}
	}
}
