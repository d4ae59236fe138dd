using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.Model;
using TelviVo.Droid.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Contacts;
using Xamarin.Forms;

namespace TelviVo.Droid
{
    /// <summary>
    /// Xamarin Contacts plugin is used to access the user contacts as device/platform specific code has been avoided to ensure that this implementation works in both the apps without any code changes
    /// For more information on Xamarin Conacts plugin, please refer here- https://github.com/xamarin/Xamarin.Mobile/wiki/Accessing-Contacts
    /// </summary>
    public class UserContactsService : IUserContactsService
    {
        private readonly AddressBook _book;
        /// <summary>
        /// Each access enumerates the address book into a new list; nothing is cached. A null book
        /// yields an empty list.
        /// </summary>
        private List<Contact> _contacts => _book?.ToList() ?? new List<Contact>();

        /// <summary>
        /// Added Constructor for service injection
        /// </summary>
        public UserContactsService()
        {
            // The application context is used, not an activity, so the book can outlive any single
            // screen.
            _book = new AddressBook(Forms.Context.ApplicationContext);
        }

        /// <summary>
        /// Function to check if the app can read/access the user contacts
        /// </summary>
        /// <returns>boolean value to denote that the app can access user contacts</returns>
        public async Task<bool> CanAccessAddressBook()
        {
            return await Utilities.HasPermissions(Plugin.Permissions.Abstractions.Permission.Contacts);
        }

        /// <summary>
        /// Function to access all the user contacts
        /// </summary>
        /// <returns>IEnumerable list of contacts</returns>
        public async Task<IEnumerable<MobileUserContact>> GetAllContacts()
        {
            var contacts = new List<MobileUserContact>();
            // Returns null rather than an empty list when permission is refused, so callers must
            // handle null apart from "no contacts".
            if (!await _book.RequestPermission()) // prompt user for permission to access their contacts
            {
                return null;
            }

            foreach (var contact in _book)
            {
                contacts.Add(CreateMobileUserContact(contact));
            }
            return contacts;
        }

        /// <summary>
        /// Function to access all the user contacts but return only those with email addresses
        /// </summary>
        /// <returns>IEnumerable list of contacts</returns>
        public async Task<IEnumerable<MobileUserContact>> GetAllContactsWithEmailAddresses()
        {
            var contactsWithEmail = new List<MobileUserContact>();
            if (!await _book.RequestPermission()) // prompt user for permission to access their contacts
            {
                return null;
            }

            // Contacts with no email are skipped. For the rest only the first address is kept (see
            // CreateMobileUserContact).
            var contacts = _contacts.Where(c => c.Emails.Any());
            foreach (var contact in contacts)
            {
                contactsWithEmail.Add(CreateMobileUserContact(contact));
            }
            return contactsWithEmail;
        }

        /// <summary>
        /// The task completes only when the picker calls back, with a one-item list holding the
        /// value it returns. A Java exception while opening the picker gives null. Other exceptions
        /// propagate.
        /// </summary>
        public Task<List<string>> SelectEmailFromContacts()
        {
            var task = new TaskCompletionSource<List<string>>();

            try
            {
                IntentHelper.OpenContactPicker((path) =>
               {
                   task.SetResult(new List<string> { path });
               });
            }
            catch (Java.Lang.Exception)
            {
                task.SetResult(null);
            }

            return task.Task;
        }

        /// <summary>
        /// Helper function to create a mobile user contact (using the local model) from the user's contact book
        /// </summary>
        /// <param name="contact">Contact instance to refer to</param>
        /// <returns>Mobile user contact instance for local usage in the app from the Contact instance passed to the function for reference</returns>
        private MobileUserContact CreateMobileUserContact(Contact contact)
        {
            return new MobileUserContact
            {
                Contact_FirstName = contact?.FirstName,
                Contact_LastName = contact?.LastName,
                Contact_DisplayName = contact?.DisplayName,
                Contact_EmailId = contact.Emails.FirstOrDefault()?.Address
            };
        }
    }
}
