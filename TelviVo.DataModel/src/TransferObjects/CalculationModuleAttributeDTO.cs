using System;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{
	/// <summary>
	/// Calculation Module.Attribute Dto
	/// </summary>
	public class CalculationModuleAttributeDTO
	{
		/// <summary>
		/// default ctor
		/// </summary>
		public CalculationModuleAttributeDTO()
		{
		}

		/// <summary>
		/// Constructs a DTO from the entity
		/// </summary>
		/// <param name="entity">The incoming <seealso cref="CalculationModuleAttribute"/>.</param>
		public CalculationModuleAttributeDTO(CalculationModuleAttribute entity)
		{
			// Field-by-field copy. The entity must not be null.
			this.CalculationModuleAttributeId = entity.CalculationModuleAttributeId;
			this.CalculationModuleAttributeGuid = entity.CalculationModuleAttributeGuid;
			this.CalculationId = entity.CalculationId;
			this.DependentModuleAttributeId = entity.DependentModuleAttributeId;
			this.Created = entity.Created;
			this.Modified = entity.Modified;
			this.CreatedByUserId = entity.CreatedByUserId;
			this.LastModifiedByUserId = entity.LastModifiedByUserId;
		}

		/// <summary>
		/// Unique ID of the Calculation Module.Attribute.
		/// </summary>
		/// <value>The calculation Module.Attribute id.</value>
		public int CalculationModuleAttributeId { get; set; }

		/// <summary>
		/// Unique ID (GUID) of the calculation.
		/// </summary>
		/// <value>The calculation Module.Attribute unique id.</value>
		public Guid CalculationModuleAttributeGuid { get; set; }

		/// <summary>
		/// Gets or sets the calculation id.
		/// </summary>
		/// <value>The calculation id.</value>
		public int CalculationId { get; set; }

		/// <summary>
		/// Gets or sets the module.Attribute id.
		/// </summary>
		/// <value>The Module.Attribute id.</value>
		public int DependentModuleAttributeId { get; set; }

		/// <summary>
		/// Time of creation of the module.Attribute to calculation link.
		/// </summary>
		/// <value>The created.</value>
		public DateTimeOffset Created { get; set; }

		/// <summary>
		/// Time of last modification to the module.Attribute to calculation link.
		/// </summary>
		/// <value>The modified.</value>
		public DateTimeOffset Modified { get; set; }

		/// <summary>
		/// Identify the user how created the Module.Attribute to calculation link.
		/// </summary>
		/// <value>The created by user id.</value>
		public int CreatedByUserId { get; set; }

		/// <summary>
		/// Identify the user that last modified the module.Attribute to calculation link.
		/// </summary>
		/// <value>The last modified by user id.</value>
		public int LastModifiedByUserId { get; set; }
	}
}
