/*
 * Company admin contact contract. The company id and the primary and secondary contact names,
 * phones and emails are settable properties on the repository itself. Alongside them sit a by-id
 * read of the CompanyAdminInfo row, an insert from a DTO, and an existence check that takes no
 * arguments.
 */
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Tables;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISqlCompanyAdminInfoRepository : ISQLiteDatabaseBase
    {
        int CompanyId { get; set; }

        string PrimaryContactName { get; set; }

        string PrimaryContactPhone { get; set; }

        string PrimaryContactEmail { get; set; }

        string SecondaryContactName { get; set; }

        string SecondaryContactPhone { get; set; }

        string SecondaryContactEmail { get; set; }

        CompanyAdminInfo GetCompanyAdminInfoById(int id);

        void InsertCompanyAdminInfo(CompanyAdminInfoDTO result);

        bool CompanyAdminInfoExists();

    }

}
