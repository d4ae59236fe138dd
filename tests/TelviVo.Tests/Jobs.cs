using System;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using TelviVo.AndroidHost;
using TelviVo.SQLiteAccess.Repository;
using Xunit;

namespace TelviVo.Tests
{
    /// <summary>
    /// The company server (stubs/ApiServer) on the lookup address, once for a test class.
    /// </summary>
    public class ApiServerFixture : IDisposable
    {
        WebApplication _server = ApiServer.Program.Build(new string[0]);
        readonly bool _started;

        /// <summary>What the server holds (what the app sent it).</summary>
        public ApiServer.Store Store => _server.Services.GetRequiredService<ApiServer.Store>();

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

        /// <summary>The server goes down: calls to it fail until Start.</summary>
        public void Stop() => _server.StopAsync().GetAwaiter().GetResult();

        /// <summary>The server comes back, holding its seed again (the stand-in keeps its data in memory).</summary>
        public void Start() => (_server = ApiServer.Program.Build(new string[0])).StartAsync().GetAwaiter().GetResult();

        public void Dispose()
        {
            if (_started)
                _server.StopAsync().GetAwaiter().GetResult();
            // The next test class opens its own database.
            if (SQLiteAndroid.IsOpen)
                SQLiteDatabaseBase.Database = null;
        }
    }

    /// <summary>
    /// The app run from the start through the host, and typed on as a user would.
    /// </summary>
    public static class Jobs
    {
        public static string NewDataDir() => Path.Combine(Path.GetTempPath(), "telvivo-job-" + Guid.NewGuid().ToString("N"));

        public static Host Start(string dataDir)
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
        public static string Number(Host host, string text)
        {
            var found = Regex.Match(host.Screen(), @"\[(\d+)\][^\n]*" + Regex.Escape(text), RegexOptions.RightToLeft);
            Assert.True(found.Success, "no element " + text);
            return found.Groups[1].Value;
        }

        public static string Tap(Host host, string text) => host.Run("tap " + Number(host, text));

        public static string Type(Host host, string text, string value) => host.Run($"type {Number(host, text)} {value}");

        public static string SignIn(Host host, string email, string password)
        {
            Type(host, "\"Email\"", email);
            Type(host, "\"Password\"", password);
            Tap(host, "Button \"Login\"");
            return host.Run("wait");
        }

        /// <summary>A new data folder, signed in as a one-company user, on the landing page.</summary>
        public static Host SignedIn(string email = "ben@example.com", string password = "Passw0rd!")
        {
            var host = Start(NewDataDir());
            AssertLanded(SignIn(host, email, password));
            return host;
        }

        /// <summary>
        /// On an assessment's page: a row's survey opened, a text answer given in one of its question groups, and the
        /// survey left open (leaving it with its required answers in offers to complete it).
        /// </summary>
        public static string AnswerInAssessment(Host host, string survey, string group, string text)
        {
            Tap(host, survey);
            host.Run("wait");
            Tap(host, $"ViewCell \"{group}\"");
            host.Run("wait");
            Type(host, "Answer Here Text", text);
            Tap(host, "Button \"Done\"");
            host.Run("wait");
            Assert.Contains("-- alert \"Complete Survey\"", host.Run("back"));
            Tap(host, "AlertButton \"Cancel\"");
            return host.Run("wait");
        }

        public static void AssertLanded(string screen)
        {
            Assert.StartsWith("== LandingPage", screen);
            Assert.Contains("Recent Locations", screen);
            Assert.Contains("-- menu", screen);
        }
    }
}
