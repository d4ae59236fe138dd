/*
 * Walks InnerException links and returns the innermost exception in the chain.
 */
using System;

namespace TelviVo.Extensions
{
    public static class ExceptionExtensions
    {
		public static Exception GetFistException(this Exception ex)
		{
			while (ex.InnerException != null)
				ex = ex.InnerException;

			return ex;
		}
    }
}
