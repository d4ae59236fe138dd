/*
 * Named module lists; Location, value 1, is the only member.
 */
namespace TelviVo.DataModel.Enum
{
    public enum ModuleList
    {
        Location = 1
    }
}
