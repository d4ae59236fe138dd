using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using TelviVo.AndroidHost;
using TelviVo.SQLiteAccess.Repository;
using Xunit;

namespace TelviVo.Tests
{
    /// <summary>
    /// The company server (stubs/ApiServer) on the lookup address, once for these tests.
    /// </summary>
    public class ApiServerFixture : IDisposable
    {
        readonly WebApplication _server = ApiServer.Program.Build(new string[0]);
        readonly bool _started;

        public ApiServerFixture()
        {
            try
            {
                _server.StartAsync().GetAwaiter().GetResult();
                _started = true;
            }
            catch (IOException)
            {
                // One started by hand already listens on the lookup address.
            }
        }

        public void Dispose()
        {
            if (_started)
                _server.StopAsync().GetAwaiter().GetResult();
            // The next test class opens its own database.
            if (SQLiteAndroid.Opened)
                SQLiteDatabaseBase.Database = null;
        }
    }

    /// <summary>
    /// Jobs 1 and 2 (start, sign in, change company, logout), typed on the app's pages through the host.
    /// </summary>
    public class SignInJobTests : IClassFixture<ApiServerFixture>
    {
        static string NewDataDir() => Path.Combine(Path.GetTempPath(), "telvivo-job-" + Guid.NewGuid().ToString("N"));

        static Host Start(string dataDir)
        {
            // Other test classes may have opened 004's database on their own file; the app opens its data folder's.
            try
            {
                if (Xamarin.Forms.Device.PlatformServices is TestPlatformServices)
                    SQLiteDatabaseBase.Database = null;
            }
            catch (InvalidOperationException)
            {
                // Forms not set up yet: nothing is open.
            }
            var host = Host.Start(dataDir);
            host.Screen();
            return host;
        }

        /// <summary>The number of the last element on the screen whose line holds the text.</summary>
        static string Number(Host host, string text)
        {
            var found = Regex.Match(host.Screen(), @"\[(\d+)\][^\n]*" + Regex.Escape(text), RegexOptions.RightToLeft);
            Assert.True(found.Success, "no element " + text);
            return found.Groups[1].Value;
        }

        static string Tap(Host host, string text) => host.Run("tap " + Number(host, text));

        static string SignIn(Host host, string email, string password)
        {
            host.Run($"type {Number(host, "\"Email\"")} {email}");
            host.Run($"type {Number(host, "\"Password\"")} {password}");
            Tap(host, "Button \"Login\"");
            return host.Run("wait");
        }

        static void AssertLanded(string screen)
        {
            Assert.StartsWith("== LandingPage", screen);
            Assert.Contains("Recent Locations", screen);
            Assert.Contains("-- menu", screen);
        }

        [Fact]
        public void WithoutSessionLoginShowsAndRefusesEmptyFields()
        {
            var screen = Tap(Start(NewDataDir()), "Button \"Login\"");

            Assert.StartsWith("== LoginPage", screen);
            Assert.Contains("-- alert \"Invalid Login\"", screen);
        }

        /// <summary>Each page registered in IoCService, and About and Company Admin Info, builds from its XAML.</summary>
        static void AssertEveryPageLoads(Host host)
        {
            var registered = (Dictionary<Type, Type>)typeof(TelviVo.Services.IoCService)
                .GetField("RegisteredTypes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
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
            Assert.StartsWith("== SessionTimeOutPage", host.Screen());
            Tap(host, "SIGN IN");
            Assert.StartsWith("== LoginPage", host.Run("wait"));
        }
    }
}
