/*
 * Tests the static Globals helpers and Program.Main against local HTTP listeners rather than
 * outside addresses. The constructor points Globals.LogsDirectory at a new temporary folder, and
 * ReadLog reads today's file from it by log name. Serve starts a listener that answers with a
 * fixed status and body, and each test assigns its URL to a Globals URL field before calling the
 * code under test. Those URLs and the folder are static fields, so they are state shared by every
 * test.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace CitrixInstaller.Tests
{
    public class GlobalsTests
    {
        public GlobalsTests()
        {
            //each test logs to a new temporary folder
            Globals.LogsDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + Path.DirectorySeparatorChar;
        }

        private static string ReadLog(string name)
        {
            return File.ReadAllText(Globals.LogsDirectory + name + "_" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
        }

        //Start a listener on a free port of this machine that answers every request with the given status and body
        private static string Serve(HttpStatusCode status, string body)
        {
            // Port 0 makes the operating system choose an unused port, and the listener is stopped
            // at once so HttpListener can bind that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            byte[] data = Encoding.UTF8.GetBytes(body);
            Task.Run(() =>
            {
                // Each pass serves one request, so any number of calls to the URL get the same
                // answer for the rest of the process.
                while (true)
                {
                    HttpListenerResponse response = listener.GetContext().Response;
                    response.StatusCode = (int)status;
                    response.OutputStream.Write(data, 0, data.Length);
                    response.Close();
                }
            });
            return url;
        }

        [Fact]
        public void LogsMessagesAndErrorsToTodaysFiles()
        {
            Globals.LogMessage("hello", "Source");
            Globals.LogError(new InvalidOperationException("broken"), "Thrower");
            Globals.LogError("plain error", "Caller");

            // The regex requires each message line to start with a two-digit time such as
            // hh:mm:ss, then the source, then the text.
            Assert.Matches(@"^\d\d:\d\d:\d\d Source hello", ReadLog("CitrixInstallerLog"));
            string errors = ReadLog("CitrixInstallerErrors");
            Assert.Contains("Thrower broken", errors);
            Assert.Contains("StackTrace:", errors);
            Assert.Contains("Caller plain error", errors);
        }

        [Fact]
        public async Task InternetCheckIsTrueOnlyWhenTheAddressAnswers()
        {
            Globals.InternetCheckUrl = Serve(HttpStatusCode.OK, "");
            Assert.True(await Globals.IsInternetAvailableAsync());

            // Nothing listens on loopback port 1, so the request fails, the check gives false, and
            // the error log names the method.
            Globals.InternetCheckUrl = "http://127.0.0.1:1/";
            Assert.False(await Globals.IsInternetAvailableAsync());
            Assert.Contains("IsInternetAvailableAsync", ReadLog("CitrixInstallerErrors"));
        }

        [Fact]
        public async Task VersionLookupGivesTheBodyOrNullOnAFailedRequest()
        {
            Globals.VersionApiUrl = Serve(HttpStatusCode.OK, "24.11.0.55");
            Assert.Equal("24.11.0.55", await Globals.GetLatestCitrixWorkspaceVersionAsync());

            Globals.VersionApiUrl = Serve(HttpStatusCode.NotFound, "");
            Assert.Null(await Globals.GetLatestCitrixWorkspaceVersionAsync());
            Assert.Contains("Status code: NotFound", ReadLog("CitrixInstallerErrors"));
        }

        [Fact]
        public async Task StartLogsTheLatestVersion()
        {
            Globals.InternetCheckUrl = Globals.VersionApiUrl = Serve(HttpStatusCode.OK, "24.11.0.55");
            Assert.Equal(0, await Program.Main());
            Assert.Contains("Main Latest Citrix Workspace version: 24.11.0.55", ReadLog("CitrixInstallerLog"));
        }
    }
}
