using System;
using System.IO;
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

        [Fact]
        public void LogsMessagesAndErrorsToTodaysFiles()
        {
            Globals.LogMessage("hello", "Source");
            Globals.LogError(new InvalidOperationException("broken"), "Thrower");
            Globals.LogError("plain error", "Caller");

            Assert.Matches(@"^\d\d:\d\d:\d\d Source hello", ReadLog("CitrixInstallerLog"));
            string errors = ReadLog("CitrixInstallerErrors");
            Assert.Contains("Thrower broken", errors);
            Assert.Contains("StackTrace:", errors);
            Assert.Contains("Caller plain error", errors);
        }
    }
}
