/*
 * Tests how AdminRepository.Login handles error answers from the token endpoint, using a local
 * HTTP listener that answers one request with a 400 and a JSON error. The static constructor sets
 * up Forms platform services and the dependency services before any test in the class runs. Each
 * test gets its own listener and free port from AnswerToken, calls Login with that address, and
 * then checks the status it returns, the stored session and, where needed, the form body that was
 * posted.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using TelviVo.DataAccess.Enums;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.Repository;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Repository;
using Xunit;

// 002 and 004 keep their session, database and HTTP client in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelviVo.Tests
{
    /// <summary>
    /// Network check that always reports a connection; it is registered for INetworkConnection in
    /// the static constructor below.
    /// </summary>
    public class Online : INetworkConnection
    {
        public bool IsConnected => true;
    }

    /// <summary>
    /// 002's handling of the token answers (server-api.md E2): the request body the password grant
    /// sends, an expired password, a wrong password. A local listener plays the company's /token.
    /// </summary>
    public class LoginAnswerTests
    {
        static LoginAnswerTests()
        {
            // Set in the static constructor, so they are in place before either test creates an
            // AdminRepository; calls to IPlatformServices go through a DispatchProxy to
            // TestPlatformServices.
            Xamarin.Forms.Device.PlatformServices = DispatchProxy.Create<Xamarin.Forms.Internals.IPlatformServices, TestPlatformServices>();
            // The database comes from TempFileSQLite and the network check from Online, so the
            // tests need no device.
            Xamarin.Forms.DependencyService.Register<ISQLite, TempFileSQLite>();
            Xamarin.Forms.DependencyService.Register<INetworkConnection, Online>();
        }

        /// <summary>
        /// Answers one POST {url}/token with 400 and the given error, and hands back the body posted.
        /// </summary>
        static (string url, Task<string> body) AnswerToken(string error, string description)
        {
            // Binding to port 0 lets the operating system choose a free port, and stopping the
            // listener at once leaves that port for the HttpListener.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var http = new HttpListener();
            http.Prefixes.Add($"http://localhost:{port}/");
            http.Start();
            // The task serves one request and then stops the listener, so each listener answers
            // exactly one Login call; a failed assertion inside it faults the task and shows only
            // where body is awaited.
            var body = Task.Run(async () =>
            {
                var context = await http.GetContextAsync();
                Assert.Equal("/token", context.Request.Url.AbsolutePath);
                var posted = new StreamReader(context.Request.InputStream).ReadToEnd();
                // The error and description are put into the JSON without escaping, so they must
                // not contain quotes or backslashes.
                var answer = Encoding.UTF8.GetBytes($"{{\"error\":\"{error}\",\"error_description\":\"{description}\"}}");
                context.Response.StatusCode = 400;
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
                http.Stop();
                return posted;
            });
            return ($"http://localhost:{port}", body);
        }

        [Fact]
        public async Task ExpiredPasswordGivesResetPasswordWithTheResetToken()
        {
            // With the description "x/reset-token/12", the asserts below expect "reset-token" as
            // the session's reset token and 12 as its user group id.
            var (url, body) = AnswerToken("Password Reset", "x/reset-token/12");

            var status = new AdminRepository().Login("ann", url, 1, "ann@acme.test", "p%40ss", false);

            Assert.Equal(LoginStatus.ResetPassword, status);
            // The password arrives as given: "p%40ss" appears unchanged in the posted form body.
            Assert.Equal("grant_type=password&username=ann&password=p%40ss", await body);
            Assert.Equal("reset-token", SQLiteDatabaseBase.SqlUoW.Sessions.ResetToken);
            Assert.Equal(12, SQLiteDatabaseBase.SqlUoW.Sessions.UserGroupId);
        }

        [Fact]
        public void WrongPasswordGivesInvalidCredentialsAndNoSession()
        {
            // The posted body is not awaited here; this test checks only the status and that no
            // session exists.
            var (url, _) = AnswerToken("invalid_grant", "The username or password is incorrect.");

            var status = new AdminRepository().Login("ann", url, 1, "ann@acme.test", "wrong", false);

            Assert.Equal(LoginStatus.InvalidCredentials, status);
            Assert.False(SQLiteDatabaseBase.SqlUoW.Sessions.SessionExists());
        }
    }
}
