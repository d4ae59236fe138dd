/*
 * Options an async job carries: the acting user id and the job's GUID.
 */
using System;

namespace TelviVo.DataModel.Interfaces.AsyncEngine
{
    public interface IJobOptions
    {
        int UserId { get; set; }
        Guid JobGuid { get; set; }
    }
}
