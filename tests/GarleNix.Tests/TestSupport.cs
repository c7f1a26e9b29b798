using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// The tests share process-wide state (the add-in's statics, ApplicationData), so they run one
// at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarleNix.Tests
{
    /// <summary>
    /// Temporary ApplicationData folders and child Mono processes for the tests.
    /// </summary>
    static class TestSupport
    {
        public static string TestDirectory
        {
            get { return Path.GetDirectoryName(typeof(TestSupport).Assembly.Location); }
        }

        /// <summary>
        /// A new empty folder that serves as ApplicationData (Mono reads XDG_CONFIG_HOME) for this
        /// process and the programs it starts.
        /// </summary>
        public static string NewAppData()
        {
            string folder = Path.Combine(Path.GetTempPath(), "garlenix-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            return folder;
        }

        public static string AddinFolder(string appData)
        {
            return Path.Combine(appData, "norvivoCRM Outlook");
        }

        /// <summary>
        /// Runs a program of the test folder under Mono as its users run it and returns what it
        /// printed.
        /// </summary>
        public static string RunProgram(string exeName, string appData)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(TestDirectory, exeName));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardInput = true;
            start.RedirectStandardError = true;
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = appData;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(start))
            {
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                Assert.True(process.WaitForExit(60000), exeName + " did not finish");
                return output;
            }
        }
    }
}
