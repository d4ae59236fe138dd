/*
 * String helpers. One inserts spaces into camel-case text. The other follows a path of property
 * names by reflection and returns the final value as text, or an empty string if any step fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace TelviVo.Extensions
{
    public static class StringExtensions
    {
        public static string SplitCamelCase(this string str)
        {
            // The inner pass splits before a capital that starts a word after another capital, so
            // "XMLFile" becomes "XML File". The outer pass splits a lowercase letter from a
            // following non-lowercase one, so "myValue" becomes "my Value".
            return System.Text.RegularExpressions.Regex.Replace(
                System.Text.RegularExpressions.Regex.Replace(
                    str,
                    @"(\P{Ll})(\P{Ll}\p{Ll})",
                    "$1 $2"
                ),
                @"(\p{Ll})(\P{Ll})",
                "$1 $2"
            );
        }

        public static string GetPropertyName(this List<string> propNames, object currentObject)
        {
            try
            {
                var prop = currentObject.GetType().GetRuntimeProperties().FirstOrDefault(p => string.Equals(p.Name, propNames.ElementAt(0), StringComparison.OrdinalIgnoreCase));
                if (propNames.Count() == 1)
                {
                    if (prop != null)
                        return prop.GetValue(currentObject).ToString();

                    return currentObject.ToString();
                }
                // Removes the first name from the caller's list before recursing, so the list is
                // shorter afterwards.
                propNames.RemoveAt(0);
                return GetPropertyName(propNames, prop.GetValue(currentObject));
            }
            catch
            {
                return "";
            }
        }
    }
}
