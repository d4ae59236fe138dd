/*
 * Fetches a single value list by id and saves a list of value lists.
 */
using TelviVo.DataModel.TransferObjects;
using System.Collections.Generic;

namespace TelviVo.DataAccess.Interfaces
{
    public interface IValueListRepository : IRepository<ValueListDTO>
    {
        ValueListDTO GetValueListById(int valueListId);
        void SaveValueList(List<ValueListDTO> valueList);
    }
}
