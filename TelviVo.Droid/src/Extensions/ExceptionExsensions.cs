/*
 * Follows the InnerException chain and returns the innermost exception, or the argument itself
 * when it has none.
 */
using System;

namespace TelviVo.Droid.Extensions
{
	public static class ExceptionExsensions
    {
		public static Exception GetFistException(this Exception ex)
		{
			while (ex.InnerException != null)
				ex = ex.InnerException;

			return ex;
		}
	}
}
