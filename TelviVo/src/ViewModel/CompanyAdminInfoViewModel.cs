/*
 * Builds a fixed list of six label/value rows for the current company's primary and secondary
 * contacts. The constructor reads the session's company id from SqlUoW and fetches that company's
 * admin record once. It then turns each contact field into a row in a set order: primary name,
 * phone and email, followed by the secondary ones. Null fields become empty strings, so all six
 * rows are present whenever the record exists.
 */
using System.Collections.Generic;

namespace TelviVo.ViewModel
{
    public class CompanyAdminInfoItem
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class CompanyAdminInfoViewModel : ViewModelBase
    {
        public List<CompanyAdminInfoItem> CompanyAdminInfoProperties { get; set; }
        public CompanyAdminInfoViewModel()
        {
            CompanyAdminInfoProperties = new List<CompanyAdminInfoItem>();
            // The record is dereferenced below without a check, so the constructor requires a
            // record to exist for SqlUoW.Sessions.CompanyId.
            var companyAdminInfo = SqlUoW.CompanyAdminInfo.GetCompanyAdminInfoById(SqlUoW.Sessions.CompanyId);
            CompanyAdminInfoProperties.Add(new CompanyAdminInfoItem
            {
                Key = "Primary Contact Name",
                Value = companyAdminInfo.PrimaryContactName ?? string.Empty
            });
            // Phone fields are converted with ?.ToString(), so a null phone yields an empty string
            // instead of throwing.
            CompanyAdminInfoProperties.Add(new CompanyAdminInfoItem
            {
                Key = "Primary Contact Phone",
                Value = companyAdminInfo.PrimaryContactPhone?.ToString() ?? string.Empty
            });
            CompanyAdminInfoProperties.Add(new CompanyAdminInfoItem
            {
                Key = "Primary Contact Email",
                Value = companyAdminInfo.PrimaryContactEmail ?? string.Empty
            });
            CompanyAdminInfoProperties.Add(new CompanyAdminInfoItem
            {
                Key = "Secondary Contact Name",
                Value = companyAdminInfo.SecondaryContactName ?? string.Empty
            });
            CompanyAdminInfoProperties.Add(new CompanyAdminInfoItem
            {
                Key = "Secondary Contact Phone",
                Value = companyAdminInfo.SecondaryContactPhone?.ToString() ?? string.Empty
            });
            CompanyAdminInfoProperties.Add(new CompanyAdminInfoItem
            {
                Key = "Secondary Contact Email",
                Value = companyAdminInfo.SecondaryContactEmail ?? string.Empty
            });
        }
    }
}
