/*
 * Extends the hydrated module content with a generic attribute content List that starts empty
 * instead of null.
 */
namespace TelviVo.DataModel.TransferObjects
{
	using System.Collections.Generic;
	using Entities;

	public class ModuleContentSearchDTO : ModuleContentHydratedDTO
	{
		public ModuleContentSearchDTO()
		{
			GenericAttributeContents = new List<GenericAttributeContentDTO>();
		}

		public List<GenericAttributeContentDTO> GenericAttributeContents { get; set; }
	}
}
