/*
 * Site contract keyed two ways. Floors are read by an int site id, while lookup, add and delete
 * use a customer number string. AddSite returns an int.
 */
using System.Collections.Generic;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlGalralinSiteRepository : ISQLiteDatabaseBase
    {
        List<Tables.GalralinFloor> GetFloors(int siteId);

        Tables.GalralinSite GetByCustumerNumber(string customerNumber);

        int AddSite(string customerNumber);

        void Delete(string customerNumber);

        void SetDoSync();
    }
}
