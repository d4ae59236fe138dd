using System;

namespace TelviVo.DataAccess.Extensions
{
    /// <summary>
    /// Defines an extension that returns the root exception.
    /// </summary>
    public static class ExceptionExsensions
    {
        /// <summary>
        /// Gets the root exception.
        /// </summary>
        /// <param name="ex">Root Exception</param>
        /// <returns></returns>
        public static Exception GetFistException(this Exception ex)
        {
            // Walks to the innermost exception, so wrapper exceptions such as aggregate or
            // reflection wrappers are dropped. A null ex throws NullReferenceException.
            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
            }

            return ex;
        }
    }
}
