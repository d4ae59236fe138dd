/*
 * SI7 contract that exposes the SI7_L1Basic rows and a SetDoSync call taking no arguments.
 */
using System.Collections.Generic;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlSI7Repository : ISQLiteDatabaseBase
    {
        List<Tables.SI7_L1Basic> SI7_GetL1Basics();

        void SetDoSync();
    }


}
