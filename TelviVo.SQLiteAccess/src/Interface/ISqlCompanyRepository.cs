/*
 * Company contract with reads by user credentials (which return a list), by name and url, and by
 * id. AddCompany returns the Company rather than an id.
 */
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Tables;
using System.Collections.Generic;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlCompanyRepository : ISQLiteDatabaseBase
    {
        List<Company> GetByUser(string email, string password);

        Company GetByName(string name, string url);

        Company GetById(int companyId);

        Company AddCompany(string name, string url);

    }

}
