/*
 * Serves value lists from the local SQLite cache, falling back to the server by id. SaveValueList
 * writes a batch into that cache. GetValueListById does not store what it fetches, so only
 * SaveValueList fills the cache.
 */
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.Properties;
using TelviVo.DataModel.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Tables;

namespace TelviVo.DataAccess.Repository
{
    public class ValueListRepository : Repository<ValueListDTO>, IValueListRepository
    {
        /// <summary>
        /// Returns an empty ValueListDTO, never null, when offline or when the server fails. Stored
        /// JSON is parsed outside the try, so malformed cached data throws to the caller.
        /// </summary>
        public ValueListDTO GetValueListById(int valueListId)
        {
            ValueListDTO valueList = new ValueListDTO() ;

            SQLiteAccess.Tables.ValueList storedValueList = SqlUoW.ValueLists.GetByValueListId(valueListId);

            if (storedValueList != null)
            {
                valueList = JsonConvert.DeserializeObject<ValueListDTO>(storedValueList.Data);
            }
            else
            {
                try
                {
                    if (UoW.Admins.ConnectedToNetwork()) //If network available then collect from server
                    {
                        string url = SqlUoW.Sessions.CompanyURL + string.Format(Resources.GetHydratedValueListURL, valueListId);
                        var response = GetClient().GetAsync(url).Result;

                        if (response.IsSuccessStatusCode && response.Content != null)
                        {
                            valueList = JsonConvert.DeserializeObject<ValueListDTO>(response.Content.ReadAsStringAsync().Result);
                        }
                        else
                        {
                            // Thrown only to be caught and logged just below, leaving the empty
                            // list as the result.
                            throw new Exception("Error in GetValueListById: " + response.StatusCode + " - " + response.ReasonPhrase);
                        }
                    }
                }
                catch (Exception e)
                {
                    UoW.Logs.LogMessage(new LogDTO { Message = "Exception in GetValueListById calling server", Ex = e });
                }
            }

            return valueList;
        }

        /// <summary>
        /// Hands the whole batch to the SQLite layer in one call.
        /// </summary>
        public void SaveValueList(List<ValueListDTO> valueList)
        {
            SqlUoW.ValueLists.AddValueList(valueList);
        }
    }
}
