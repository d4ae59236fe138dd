/*
 * Carries a log message, an optional exception, and event and category ids.
 */
using System;

namespace TelviVo.DataModel.TransferObjects
{
    public class LogDTO
    {
        public string Message { get; set; }
        public Exception Ex { get; set; }
        public int EventId { get; set; }
        public int CategoryId { get; set; }
    }
}
