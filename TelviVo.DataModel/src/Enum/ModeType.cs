/*
 * Standard (1) or sandbox (2) operating mode.
 */
namespace TelviVo.DataModel.Enum
{
    public enum ModeType
    {
        Standard = 1,
        Sandbox = 2
    }
}
