using System;

namespace TelviVo.SQLiteAccess.Interface
{
    /// <summary>
    /// A unit of work over the local database; disposing it ends the unit of work.
    /// </summary>
    public interface IUoW : IDisposable
    {
    }
}
