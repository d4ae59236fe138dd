/*
 * Adds only a public parameterless constructor to the base feature permission fields.
 */
namespace TelviVo.DataModel.TransferObjects
{
	public class FeaturePermissionDTO : FeatrurePermissionBaseDTO
	{
		public FeaturePermissionDTO() { }
	}
}
