/*
 * Reads device contacts, either all of them or only those with email addresses, checks address
 * book access and selects email addresses from contacts.
 */
using TelviVo.DataAccess.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviVo.DataAccess.Interfaces
{
    public interface IUserContactsService
    {
        Task<IEnumerable<MobileUserContact>> GetAllContacts();

        Task<IEnumerable<MobileUserContact>> GetAllContactsWithEmailAddresses();

        Task<bool> CanAccessAddressBook();

        Task<List<string>> SelectEmailFromContacts();
    }
}
