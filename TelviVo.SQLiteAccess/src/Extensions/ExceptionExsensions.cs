/*
 * Follows an exception's InnerException chain down to the innermost exception; an exception with
 * no inner exception comes back unchanged.
 */
using System;

namespace TelviVo.SQLiteAccess.Extensions
{
    public static class ExceptionExsensions
    {

        public static Exception GetFistException(this Exception ex)
        {
            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
            }
            return ex;
        }



    }
}
