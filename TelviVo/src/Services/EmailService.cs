/*
 * Checks whether a string looks like an email address using one case-insensitive regular
 * expression with a time limit.
 */
using System.Text.RegularExpressions;
using System;

namespace TelviVo.Services
{
    public class EmailService
    {
		const string emailRegex = @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";
        public static bool EmailAddressIsValid(string address)
        {
			// Null and blank input return false before the regex runs.
			if (string.IsNullOrWhiteSpace(address))
				return false;

			// If matching takes longer than 250 ms, Regex throws RegexMatchTimeoutException
			// instead of returning a result.
			return Regex.IsMatch(address, emailRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
        }
	}
}
