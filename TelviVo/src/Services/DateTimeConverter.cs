/*
 * Turns the stored "Date Format" and "Time Format" global settings into .NET format strings, read
 * through a UoW that is created lazily and shared statically. A missing or empty date setting
 * falls back to MM/dd/yyyy. The time part is 24-hour only when the setting equals "24"; otherwise
 * it is 12-hour with AM/PM.
 */
using System;
using TelviVo.SQLiteAccess.UoW;

namespace TelviVo.Services
{
    public class DateTimeConverter
    {
        private static UoW _sqlUoW;
        /// <summary>
        /// Created on first access and then reused by all three methods.
        /// </summary>
        private static UoW SqlUoW => _sqlUoW ?? (_sqlUoW = new UoW());

        public static string DateFormatConversion()
        {
            var dateFormat = SqlUoW.GlobalSettings.GetGlobalSettingByName("Date Format");
            if (!string.IsNullOrEmpty(dateFormat?.Value)) return dateFormat.Value;
            return "MM/dd/yyyy";
        }

        public static string TimeFormatConversion()
        {
            var timeFormat = SqlUoW.GlobalSettings.GetGlobalSettingByName("Time Format");
            if (!string.IsNullOrEmpty(timeFormat?.Value))

                if (String.Equals(timeFormat?.Value, "24"))
                {
                    return "HH:mm";
                }
            return "hh:mm tt";
        }
        public static string DateTimeOffSetConversion()
        {
            var dateConversion = DateFormatConversion();
            var timeFormat = SqlUoW.GlobalSettings.GetGlobalSettingByName("Time Format");
            if (!string.IsNullOrEmpty(timeFormat?.Value))

                if (String.Equals(timeFormat?.Value, "24"))
                {
                    // This adds seconds to the date pattern, so with the "24" setting and no date
                    // setting the result is MM/dd/yyyy HH:mm:ss.
                    return dateConversion + " HH:mm:ss";
                }
            return dateConversion + " hh:mm:ss tt";
        }

    }
}
