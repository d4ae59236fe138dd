/*
 * Builds the key/value rows an about page shows: username and email from the current session, the
 * name of the company found by the session's company id, then version and build number from string
 * resources. The list is filled once, in this order, in the constructor.
 */
using TelviVo.Properties;
using TelviVo.SQLiteAccess.Tables;
using System.Collections.Generic;

namespace TelviVo.ViewModel
{
    public class AboutListItem
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class AboutPageViewModel : ViewModelBase
    {
        public List<AboutListItem> AboutProperties { get; set; }

        public AboutPageViewModel()
        {
            AboutProperties = new List<AboutListItem>();
            // Null session fields become empty strings.
            AboutProperties.Add(new AboutListItem() { Key = "Username", Value = SqlUoW.Sessions.Username ?? string.Empty });
            AboutProperties.Add(new AboutListItem() { Key = "Email", Value = SqlUoW.Sessions.Email ?? string.Empty });
            // The company row is added between Email and Version only when this lookup finds a
            // record.
            Company company = SqlUoW.Companies.GetById(SqlUoW.Sessions.CompanyId);
            // With no matching company the row is omitted rather than shown blank.
            if (company != null)
            {
                // Unlike the session fields, a null company name is kept as null.
                AboutProperties.Add(new AboutListItem() { Key = "Company", Value = company.Name });
            }
            // GetString returns null when the resource is absent.
            AboutProperties.Add(new AboutListItem() { Key = "Version", Value = Resources.ResourceManager.GetString("Version") });
            AboutProperties.Add(new AboutListItem() { Key = "Build Number", Value = Resources.ResourceManager.GetString("BuildNumber") });
        }
    }
}
