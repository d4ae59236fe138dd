/*
 * Converts times using the zone named by the stored "Time Zone" global setting, or the device zone
 * when that setting is empty or missing, resolved through TZConvert. The SQLite unit of work is
 * created once and shared by every instance through a static field. Only GetLocalizedDateTime
 * catches errors. The other two methods let a lookup or zone failure reach the caller.
 */
using System;
using System.Collections.Generic;
using TelviVo.DataAccess.Interfaces;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.SQLiteAccess.UoW;
using TimeZoneConverter;

using Microsoft.AppCenter.Crashes;

namespace TelviVo.Droid
{
    public class DateTimeLocalization : IDateTimeLocalization
    {
        static UoW _sqlUoW;
        static UoW SqlUoW
        {
            get { return _sqlUoW ?? (_sqlUoW = new UoW()); }
        }
        public DateTime GetLocalizedDateTime(DateTime dateTime )
        {
            try
            {
                var globalSetting = SqlUoW.GlobalSettings.GetGlobalSettingByName("Time Zone");
                // An empty or missing setting falls back to the device zone id, which TZConvert
                // accepts in either IANA or Windows form.
                var timezone = string.IsNullOrEmpty(globalSetting?.Value) ? TimeZoneInfo.Local.Id : globalSetting?.Value;

                var zone = TZConvert.GetTimeZoneInfo(timezone);
                // The input is treated as UTC: 12:00 converted to a zone at UTC+7 gives 19:00. A
                // value whose Kind is Local makes this throw, which the catch turns into returning
                // the input unchanged.
                return TimeZoneInfo.ConvertTimeFromUtc(dateTime, zone);

            }
            catch (Exception ex)
            {
                Dictionary<string, string> analyticsDict = new Dictionary<string, string> { { "Analytics Message", "Exception in DateTimeLocalization:GetLocalizedDateTime method." } };
                Crashes.TrackError(ex, analyticsDict);
                return dateTime;
            }
           
        }

        public TimeZoneInfo HoursAndMin()
        {
            var globalSetting = SqlUoW.GlobalSettings.GetGlobalSettingByName("Time Zone");
            var timezone = string.IsNullOrEmpty(globalSetting?.Value) ? TimeZoneInfo.Local.Id : globalSetting?.Value;
            // Same zone choice as GetLocalizedDateTime, with no error handling.
            return TZConvert.GetTimeZoneInfo(timezone);
        }

        public DateTimeOffset ConvertUTC(DateTimeOffset dateTime)
        {
            var globalSetting = SqlUoW.GlobalSettings.GetGlobalSettingByName("Time Zone");
            var timezone = string.IsNullOrEmpty(globalSetting?.Value) ? TZConvert.GetTimeZoneInfo( TimeZoneInfo.Local.Id): TZConvert.GetTimeZoneInfo(globalSetting?.Value);
            // Normalized to offset zero before the daylight check, which tests only the date part
            // of that UTC value.
            var dateTimeOffset = dateTime.ToUniversalTime();

            if (timezone.IsDaylightSavingTime(dateTimeOffset.Date))
            {
                dateTimeOffset = dateTimeOffset.AddHours(-1);
            }
            return dateTimeOffset;
        }
    }
}
