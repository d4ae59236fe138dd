/*
 * Exposes fixed platform name strings for Android and iOS as static properties.
 */
namespace TelviVo.DataModel.Enum
{
    public static class OperatingSystem
    {
        public static string Android { get { return "Android"; } }
        public static string iOS { get { return "iOS"; } }
    }
}
