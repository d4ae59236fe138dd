/*
 * Adjusts DateTime and DateTimeOffset values for localization, and exposes a TimeZoneInfo through
 * HoursAndMin.
 */
using System;

namespace TelviVo.DataAccess.Interfaces
{
    public interface IDateTimeLocalization
    {
        DateTime GetLocalizedDateTime(DateTime dateTime);
        TimeZoneInfo HoursAndMin();
        DateTimeOffset ConvertUTC(DateTimeOffset dateTime);
    }
}
