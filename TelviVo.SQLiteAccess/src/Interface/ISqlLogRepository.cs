/*
 * Log contract whose AddLog pairs a message string with an Exception.
 */
using System;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlLogRepository: ISQLiteDatabaseBase
    {
        void AddLog(string message, Exception ex);
    }
}
