/*
 * Maps a log entry made of a Data string and an ExceptionDate timestamp.
 */
using SQLite;
using System;

namespace TelviVo.SQLiteAccess.Tables
{
    public class Log
    {
        public int Id { get; set; }
        public string Data { get; set; }
        public DateTimeOffset ExceptionDate { get; set; }
    }
}
