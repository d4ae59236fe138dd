/*
 * Address and location fields a module attribute can map to, numbered 1 to 8.
 */
namespace TelviVo.DataModel.Enum
{
    public enum ModuleAttributeMappingType
    {
        LocationName = 1,
        City = 2,
        State = 3,
        Address1 = 4,
        Address2 = 5,
        LocationId = 6,
        PropertyId = 7,
        ZipCode = 8
    }
}
