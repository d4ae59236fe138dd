/*
 * Holds Compare.IsEqual, which the entity Equals overrides call, and ExportSettingAnnotations, a
 * one-property holder.
 */
using Newtonsoft.Json;

namespace TelviVo.DataModel.Entities
{
    public class Compare
    {
        public static bool IsEqual(object parent, object obj)
        {
            if (obj == null || parent.GetType() != obj.GetType())
            {
                return false;
            }
            else
            {
                // Matching hash codes alone decide equality; no field is compared directly.
                if (parent.GetHashCode() == obj.GetHashCode())
                    return true;
                else
                    return false;
            }
        }
    }
	public class ExportSettingAnnotations
    {
        public int ExportSettingId { get; set; }
    }
}
