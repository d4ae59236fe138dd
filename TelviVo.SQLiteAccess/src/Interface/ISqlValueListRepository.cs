/*
 * Declares the contract for the local value list table, extending ISQLiteDatabaseBase: fetch one
 * list by id, or bulk-add lists from transfer objects.
 */
using TelviVo.DataModel.TransferObjects;
using System.Collections.Generic;
using TelviVo.SQLiteAccess.Tables;
namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlValueListRepository : ISQLiteDatabaseBase
    {
        ValueList GetByValueListId(int valueListId);

        void AddValueList(List<ValueListDTO> valueLists);
    }
}
