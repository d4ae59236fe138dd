/*
 * Standard attribute (1) or one common to sub-modules (2).
 */
namespace TelviVo.DataModel.Enum
{
	public enum ModuleAttributeType
	{
		Standard = 1,
		SubModuleCommon = 2
	}
}
