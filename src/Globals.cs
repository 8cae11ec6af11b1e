/*
 * Static helpers shared by the installer. Three logging methods append timestamped lines to a
 * per-day text file under LogsDirectory, creating the directory on demand: messages go to one file
 * and errors to another. Two async checks call URLs read from the app settings and report failure
 * by returning false or null, never by throwing; errors are logged instead.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CitrixInstaller
{
    public static class Globals
    {
        //Write an information to the log files
        public static void LogMessage(string dataToLog, string logSource = "")
        {
            //create a directory if it doesn't exist
            if (!Directory.Exists(LogsDirectory))
            {
                // The path is built by plain concatenation, so LogsDirectory must end with a
                // backslash for the file to land inside the folder.
                Directory.CreateDirectory(LogsDirectory);
            }

            //create a file if it doesn't exist
            string logFilePath = string.Format(LogsDirectory + "CitrixInstallerLog_{0}.txt", DateTime.Now.ToString("yyyyMMdd"));

            //write it to the log file
            using (StreamWriter sw = new StreamWriter(logFilePath, true))
            {
                // The file name uses "yyyyMMdd", so each day gets its own file. A call at 14:05:09
                // with source "Setup" writes "14:05:09 Setup message"; an empty source leaves two
                // spaces.
                sw.WriteLine(string.Format("{0} {1} {2}", DateTime.Now.ToString("HH:mm:ss"), logSource, dataToLog));
            }
        }

        public static string LogsDirectory = @"C:\VELTEZA\";

        /// <summary>
        /// Both settings are read once, when the class is first used. A missing key leaves the
        /// field null.
        /// </summary>
        public static string InternetCheckUrl = System.Configuration.ConfigurationManager.AppSettings["InternetCheckUrl"];

        public static string VersionApiUrl = System.Configuration.ConfigurationManager.AppSettings["VersionApiUrl"];

        //Log an error to the log files
        public static void LogError(Exception ex, string errorSource = "")
        {
            //create a directory if it doesn't exist
            if (!Directory.Exists(LogsDirectory))
            {
                Directory.CreateDirectory(LogsDirectory);
            }

            //create a file if it doesn't exist
            string errorLogPath = string.Format(LogsDirectory + "CitrixInstallerErrors_{0}.txt", DateTime.Now.ToString("yyyyMMdd"));

            //write it to the log file
            using (StreamWriter sw = new StreamWriter(errorLogPath, true))
            {
                // The message and stack trace go on separate lines under a "StackTrace:" label, so
                // one entry spans several lines.
                sw.WriteLine(string.Format("{0} {1} {2} \nStackTrace:\n{3}", DateTime.Now.ToString("HH:mm:ss"), errorSource, ex.Message, ex.StackTrace));
            }
        }

        public static void LogError(string errorMessage, string errorSource = "")
        {
            //create a directory if it doesn't exist
            if (!Directory.Exists(LogsDirectory))
            {
                Directory.CreateDirectory(LogsDirectory);
            }

            //create a file if it doesn't exist
            string errorLogPath = string.Format(LogsDirectory + "CitrixInstallerErrors_{0}.txt", DateTime.Now.ToString("yyyyMMdd"));

            //write it to the log file
            using (StreamWriter sw = new StreamWriter(errorLogPath, true))
            {
                // The extra "\n" plus WriteLine's own line break leaves a blank line after each
                // entry.
                sw.WriteLine(string.Format("{0} {1} {2} \n", DateTime.Now.ToString("HH:mm:ss"), errorSource, errorMessage));
            }
        }

        internal static async Task<bool> IsInternetAvailableAsync()
        {
            try
            {
                using (var client = new System.Net.Http.HttpClient())
                {
                    using (var response = await client.GetAsync(InternetCheckUrl))
                    {
                        // Any non-2xx status counts as no connection, as does any exception caught
                        // below, such as DNS failure or a null URL.
                        return response.IsSuccessStatusCode;
                    }
                }
            }
            catch (Exception ex)
            {
                LogError(ex, "IsInternetAvailableAsync");
                return false;
            }
        }

        internal static async Task<string?> GetLatestCitrixWorkspaceVersionAsync()
        {
            try
            {
                // Starts empty, so a successful response with an empty body returns "" rather than
                // null.
                string requiredVersion = string.Empty;

                using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
                {
                    client.DefaultRequestHeaders.Add("accept", "*/*");
                    client.DefaultRequestHeaders.Add("X-API-Key", "YOUR_API_KEY");

                    var response = await client.GetAsync(VersionApiUrl);
                    if (response.IsSuccessStatusCode)
                    {
                        // The body is returned as-is, without trimming or version parsing.
                        requiredVersion = await response.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        // Log the error if the request failed
                        LogError($"Failed to fetch latest version. Status code: {response.StatusCode}", "GetLatestCitrixWorkspaceVersionAsync");
                        // Callers can tell failure (null) from success (a string) only by checking
                        // for null.
                        return null;
                    }
                }

                return requiredVersion;
            }
            catch (Exception ex)
            {
                LogError(ex, "GetLatestCitrixWorkspaceVersionAsync");
                return null;
            }
        }
    }
}
