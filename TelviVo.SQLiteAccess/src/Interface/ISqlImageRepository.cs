/*
 * Image contract that adds a read of Image rows by local survey instance id and an update of a
 * whole list.
 */
using System.Collections.Generic;
using TelviVo.SQLiteAccess.Tables;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlImageRepository : ISQLiteDatabaseBase
    {
        List<Image> GetByLocalSurveyInstanceId(int LocalSurveyInstanceId);

        void UpdateImages(List<Image> images);

    }

}
