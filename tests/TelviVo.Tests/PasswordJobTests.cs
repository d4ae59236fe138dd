/*
 * Covers password reset and password change by typing into the host's pages, then checks the
 * accounts and reset records held by the fixture's server. SubmitForgotPassword opens the
 * forgot-password page from the login screen, submits an email and returns the screen after the
 * wait. Two tests start on a fresh data directory; the change-password test starts from a host
 * that is already signed in.
 */
using System.Linq;
using Xunit;
using static TelviVo.Tests.Jobs;

namespace TelviVo.Tests
{
    /// <summary>
    /// Job 3 (forgot password, expired-password reset, change password), typed on the app's pages through the host.
    /// </summary>
    public class PasswordJobTests : IClassFixture<ApiServerFixture>
    {
        readonly ApiServerFixture _fixture;

        public PasswordJobTests(ApiServerFixture fixture) => _fixture = fixture;

        /// <summary>
        /// First throws when no account has the email. When one email exists in several companies,
        /// it takes the first match.
        /// </summary>
        ApiServer.Account Account(string email) => _fixture.Store.Data.Accounts.First(a => a.Email == email);

        static string SubmitForgotPassword(AndroidHost.Host host, string email)
        {
            Tap(host, "Forgot Password?");
            host.Run("wait");
            Type(host, "Enter Email Address", email);
            Tap(host, "Submit");
            return host.Run("wait");
        }

        [Fact]
        public void ForgotPasswordAsksForTheCompanyAndRecordsTheReset()
        {
            var host = Start(NewDataDir());

            // An unknown email raises an alert, and Ok returns to the login page for the next try.
            Assert.Contains("\"nobody@example.com\" is not associated to any known company", SubmitForgotPassword(host, "nobody@example.com"));
            Tap(host, "Ok");
            // An email known in more than one company must ask which company first.
            Assert.StartsWith("== SelectCompany", SubmitForgotPassword(host, "anna@example.com"));
            Tap(host, "Contoso Property");
            Assert.Contains("-- alert \"Email Sent\" \"An email was sent to anna@example.com", host.Run("wait"));
            // The reset is the chosen company's sign-in only.
            var reset = Assert.Single(_fixture.Store.Data.PasswordResets, r => (string)r["Email"] == "anna@example.com");
            // The token must be the one of the account with CompanyId 2, the company picked.
            Assert.Equal(_fixture.Store.Data.Accounts.Single(a => a.Email == "anna@example.com" && a.CompanyId == 2).ResetToken, (string)reset["Token"]);
        }

        [Fact]
        public void ExpiredPasswordIsResetOnTheServerAndSignsIn()
        {
            var host = Start(NewDataDir());

            Assert.Contains("-- alert \"Password Expired\"", SignIn(host, "cleo@example.com", "OldPassw0rd"));
            Tap(host, "Change Password");
            host.Run("wait");
            // Each tuple is a bad entry and the alert text it must raise: a mismatch, empty
            // fields, then a password lacking complexity. Ok closes each alert before the fields
            // are typed again.
            foreach (var (password, confirm, message) in new[] { ("NewPassw0rd!", "Other0Pass", "must match"), ("", "", "mandatory"), ("password1", "password1", "complexity") })
            {
                Type(host, "Enter New Password", password);
                Type(host, "Enter Confirm Password", confirm);
                Assert.Contains(message, Tap(host, "Submit"));
                Tap(host, "Ok");
            }
            Type(host, "Enter New Password", "NewPassw0rd!");
            Type(host, "Enter Confirm Password", "NewPassw0rd!");
            Tap(host, "Submit");

            // Cleo has no recent locations, so her landing page has no card for them.
            Assert.StartsWith("== LandingPage", host.Run("wait"));
            // The new password must reach the server's account record.
            Assert.Equal("NewPassw0rd!", Account("cleo@example.com").Password);
        }

        [Fact]
        public void ChangePasswordChecksTheCurrentPasswordAndSignsInWithTheNewOne()
        {
            var host = SignedIn();

            // Each call taps Change Password again, types the same new password and returns the
            // screen after submitting.
            string ChangePassword(string current)
            {
                Tap(host, "Change Password");
                host.Run("wait");
                Type(host, "Enter Current Password", current);
                Type(host, "Enter New Password", "Better0Pass!");
                Type(host, "Enter Confirm Password", "Better0Pass!");
                Tap(host, "Submit");
                return host.Run("wait");
            }

            Assert.Contains("-- alert \"Change Password Failed\"", ChangePassword("Wrong0Pass"));
            Tap(host, "Ok");
            var screen = ChangePassword("Passw0rd!");
            // Success signs the user out to the login page with a confirmation alert.
            Assert.StartsWith("== LoginPage", screen);
            Assert.Contains("-- alert \"Change Password\" \"Has Succeeded", screen);
            Tap(host, "Ok");
            // Signing in with the new password shows that the server took it.
            AssertLanded(SignIn(host, "ben@example.com", "Better0Pass!"));
            Assert.Equal("Better0Pass!", Account("ben@example.com").Password);
        }
    }
}
