/*
 * Standard module (1) or sub-module (2).
 */
namespace TelviVo.DataModel.Enum
{
	public enum ModuleType
	{
		Standard = 1,
		Sub = 2
	}
}
