/*
 * Follows a path of property names through an object graph by reflection and parses the final
 * value as an int, returning 0 when parsing or any step fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TelviVo.Extensions
{
    public static class IntExtensions
    {
        public static int GetIdByPropertyName(this List<string> propertyNames, object currentObject)
        {
            try
            {
                // Names match case-insensitively. For ["Customer","Id"], the first call reads
                // Customer and the recursive call parses that object's Id. If the last name
                // matches nothing, the object's own text is parsed instead.
                var prop = currentObject.GetType().GetRuntimeProperties().FirstOrDefault(p => string.Equals(p.Name, propertyNames.ElementAt(0), StringComparison.OrdinalIgnoreCase));
                if (propertyNames.Count() == 1)
                {
                    var returnValue = 0;
                    if (prop != null)
                        int.TryParse(prop.GetValue(currentObject).ToString(), out returnValue);
                    else
                        int.TryParse(currentObject.ToString(), out returnValue);
                    return returnValue;
                }
                // Removes the first name from the caller's own list before recursing, so the list
                // is consumed.
                propertyNames.RemoveAt(0);
                return GetIdByPropertyName(propertyNames, prop.GetValue(currentObject));
            }
            catch
            {
                return 0;
            }
        }
    }
}
