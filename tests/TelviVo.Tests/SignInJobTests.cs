/*
 * Covers sign-in through the host: an empty login refused, wrong and right passwords, and a
 * restart on the same data folder signing the user in again. It also covers logout, picking and
 * changing a company, and the session time-out page. Each test makes its own data folder, and
 * starting a new host on that folder is what carries the stored session over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TelviVo.AndroidHost;
using Xunit;
using static TelviVo.Tests.Jobs;

namespace TelviVo.Tests
{
    /// <summary>
    /// Jobs 1 and 2 (start, sign in, change company, logout), typed on the app's pages through the host.
    /// </summary>
    public class SignInJobTests : IClassFixture<ApiServerFixture>
    {
        [Fact]
        public void WithoutSessionLoginShowsAndRefusesEmptyFields()
        {
            // Pressing Login with both fields empty keeps the login page and raises an alert.
            var screen = Tap(Start(NewDataDir()), "Button \"Login\"");

            Assert.StartsWith("== LoginPage", screen);
            Assert.Contains("-- alert \"Invalid Login\"", screen);
        }

        /// <summary>Each page registered in IoCService, and About and Company Admin Info, builds from its XAML.</summary>
        static void AssertEveryPageLoads(Host host)
        {
            // Reads IoCService's non-public static registry by reflection and keeps only the
            // registered types that are Forms pages.
            var registered = (Dictionary<Type, Type>)typeof(TelviVo.Services.IoCService)
                .GetField("RegisteredTypes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // About and Company Admin Info are added by hand, and Distinct stops any page from
            // being built twice.
            var pages = registered.Values.Where(t => typeof(Xamarin.Forms.Page).IsAssignableFrom(t))
                .Concat(new[] { typeof(TelviVo.View.AboutPage), typeof(TelviVo.View.CompanyAdminInfo) }).Distinct();

            foreach (var page in pages)
                host.Platform.Invoke(() => Activator.CreateInstance(page));
        }

        [Fact]
        public void OneCompanyUserSignsInIsSignedInAgainOnRestartAndLogsOut()
        {
            var dataDir = NewDataDir();
            var host = Start(dataDir);

            Assert.Contains("-- alert \"Invalid Login\"", SignIn(host, "ben@example.com", "wrong"));
            Tap(host, "Ok");
            AssertLanded(SignIn(host, "ben@example.com", "Passw0rd!"));
            host.Close();

            // A new host on the same data folder finds the stored session, so it lands without
            // signing in.
            host = Start(dataDir);
            AssertLanded(host.Run("wait"));
            AssertEveryPageLoads(host);
            Assert.Contains("Are you sure you want to logout", Tap(host, "Logout"));
            Tap(host, "Yes");
            Assert.StartsWith("== LoginPage", host.Run("wait"));
        }

        [Fact]
        public void TwoCompanyUserPicksACompanyChangesItAndTimesOut()
        {
            var dataDir = NewDataDir();
            var host = Start(dataDir);

            var screen = SignIn(host, "anna@example.com", "Passw0rd!");
            Assert.StartsWith("== AvailableCompanies", screen);
            Assert.Contains("Contoso Property", screen);
            Tap(host, "Northwind Facilities");
            AssertLanded(host.Run("wait"));
            Tap(host, "Change Company");
            Tap(host, "Yes");
            Assert.StartsWith("== AvailableCompanies", host.Run("wait"));

            // The stored session was signed in over 5 hours ago.
            host.Platform.Invoke(() => Xamarin.Forms.Application.Current.Properties["LastLoginTime"] = DateTime.Now.AddHours(-6));
            host.Close();
            host = Start(dataDir);
            // On restart the old login time sends the app to the time-out page, whose SIGN IN
            // leads back to login.
            Assert.StartsWith("== SessionTimeOutPage", host.Screen());
            Tap(host, "SIGN IN");
            Assert.StartsWith("== LoginPage", host.Run("wait"));
        }
    }
}
