using System;
using System.Threading.Tasks;

namespace CitrixInstaller
{
    static class Program
    {
        //Run the jobs in turn and return the exit code
        internal static async Task<int> Main()
        {
            //check that the internet is available
            if (!await Globals.IsInternetAvailableAsync())
            {
                Globals.LogError("No internet connection", "Main");
                // Both failures exit with code 1; the error log holds the reason.
                return 1;
            }

            //get the latest version, the method has already logged why when it fails
            string version = await Globals.GetLatestCitrixWorkspaceVersionAsync();
            if (version == null)
            {
                return 1;
            }

            //log it and write it to the console
            Globals.LogMessage("Latest Citrix Workspace version: " + version, "Main");
            // Only the bare version goes to standard output, so a calling script can capture it.
            Console.WriteLine(version);
            return 0;
        }
    }
}
