using System;

namespace TelviVo.DataAccess.Interfaces
{
    /// <summary>
    /// A unit of work over the web service repositories.
    /// </summary>
    public interface IUoW : IDisposable
    {
    }
}
