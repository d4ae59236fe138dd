namespace TelviVo.DataModel.TransferObjects
{
	/// <summary>
	/// Calculation Module.Attribute Dependency Dto
	/// </summary>
	public class CalculationModuleAttributeDependencyDTO
	{
		/// <summary>
		/// Gets or sets the base calculation id.
		/// </summary>
		/// <value>The base calculation id.</value>
		public int BaseCalculationId { get; set; }

		/// <summary>
		/// Gets or sets the base attribute id.
		/// </summary>
		/// <value>The base attribute id.</value>
		public int BaseModuleAttributeId { get; set; }

		/// <summary>
		/// Gets or sets the generation.
		/// </summary>
		/// <value>The generation.</value>
		public int Generation { get; set; }

		/// <summary>
		/// Gets or sets the calculation id.
		/// </summary>
		/// <value>The calculation id.</value>
		public int CalculationId { get; set; }

		/// <summary>
		/// Gets or sets the calculation attribute id.
		/// </summary>
		/// <value>The calculation attribute id.</value>
		public int CalculationModuleAttributeId { get; set; }

		/// <summary>
		/// Gets or sets the dependent attribute id.
		/// </summary>
		/// <value>The dependent attribute id.</value>
		public int DependentModuleAttributeId { get; set; }
	}
}
