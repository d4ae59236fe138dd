/*
 * Copies a calculation entity into a transfer object, turning each linked module attribute into a
 * CalculationModuleAttributeDTO so the result holds no entity references.
 */
using System;
using System.Collections.Generic;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{
		/// <summary>
		/// Calculation DTO
		/// </summary>
		public class CalculationDTO
		{
			/// <summary>
			/// defualt ctor
			/// </summary>
			public CalculationDTO()
			{
				// Starts with an empty list so callers can add attributes without a null check.
				CalculationModuleAttributes = new List<CalculationModuleAttributeDTO>();
			}

			/// <summary>
			/// adding for convineince to convert calculation to DTO
			/// </summary>
			/// <param name="entity"></param>
			public CalculationDTO(Calculation entity)
			{
				// Scalar fields are copied one by one; ModuleAttributeId is not among them, so it
				// stays 0 unless a caller sets it.
				this.CalculationId = entity.CalculationId;
				this.CalculationGuid = entity.CalculationGuid;
				this.CalculationTypeId = entity.CalculationTypeId;
				this.Expression = entity.Expression;
				this.EvaluationOrder = entity.EvaluationOrder;
				this.Created = entity.Created;
				this.Modified = entity.Modified;
				this.CreatedByUserId = entity.CreatedByUserId;
				this.LastModifiedByUserId = entity.LastModifiedByUserId;
				//CalculationModuleAttributes

				this.CalculationModuleAttributes = new List<CalculationModuleAttributeDTO>();
				// A null entity collection gives an empty list here rather than a null one,
				// matching the default constructor.
				if (entity.CalculationModuleAttributes != null)
				{
					// Each link becomes its own DTO in entity order, so two links give a list of
					// two.
					foreach (CalculationModuleAttribute cma in entity.CalculationModuleAttributes)
					{
						this.CalculationModuleAttributes.Add(new CalculationModuleAttributeDTO(cma));
					}
				}
			}

			public int CalculationId { get; set; }
			public Guid CalculationGuid { get; set; }
			public int CalculationTypeId { get; set; }
			/// <summary>
			/// Only the default value or a caller's assignment reaches this property, since the
			/// entity constructor never writes it.
			/// </summary>
			public int ModuleAttributeId { get; set; }
			public string Expression { get; set; }
			public int EvaluationOrder { get; set; }
			public DateTimeOffset Created { get; set; }
			public DateTimeOffset Modified { get; set; }
			public int CreatedByUserId { get; set; }
			public int LastModifiedByUserId { get; set; }

			public ICollection<CalculationModuleAttributeDTO> CalculationModuleAttributes { get; set; }
		}
	}
