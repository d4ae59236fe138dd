using System;
using Android.Content;
using Android.Provider;
using Plugin.CurrentActivity;

namespace TelviVo.Droid
{
    /// <summary>
    /// Starts the activities whose results the app waits for, and hands each result that
    /// MainActivity.OnActivityResult passes on to the callback waiting for it.
    /// </summary>
    public static class IntentHelper
    {
        const int ContactPickerRequestCode = 102;

        static Action<string> _contactPicked;

        /// <summary>
        /// True for the request codes this helper started, so MainActivity passes only those on.
        /// </summary>
        public static bool IsMobileIntent(int requestCode)
        {
            return requestCode == ContactPickerRequestCode;
        }

        /// <summary>
        /// Opens the phone's picker on the contacts' e-mail addresses. The callback gets the address
        /// picked, or null when the picker was left without one.
        /// </summary>
        public static void OpenContactPicker(Action<string> callback)
        {
            _contactPicked = callback;
            var intent = new Intent(Intent.ActionPick, ContactsContract.CommonDataKinds.Email.ContentUri);
            CrossCurrentActivity.Current.Activity.StartActivityForResult(intent, ContactPickerRequestCode);
        }

        public static void ActivityResult(int requestCode, Intent data)
        {
            if (requestCode == ContactPickerRequestCode)
            {
                var callback = _contactPicked;
                _contactPicked = null;
                callback?.Invoke(PickedEmail(data?.Data));
            }
        }

        /// <summary>
        /// Reads the address from the e-mail row the picker returned (no row when cancelled).
        /// </summary>
        static string PickedEmail(Android.Net.Uri row)
        {
            if (row == null)
            {
                return null;
            }

            using (var cursor = CrossCurrentActivity.Current.Activity.ContentResolver.Query(row, new[] { ContactsContract.CommonDataKinds.Email.Address }, null, null, null))
            {
                return cursor != null && cursor.MoveToFirst() ? cursor.GetString(0) : null;
            }
        }
    }
}
