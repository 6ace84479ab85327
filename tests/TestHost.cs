using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Windows.Foundation;
using Xunit;

// The component keeps its state in statics and in one settings file, as on the device.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SoltaLix.Tests
{
    /// <summary>
    /// Points the stand-in for Windows at a copy of the sample app and a fresh local-state folder
    /// before any test runs, and runs the host example as its own process.
    /// </summary>
    internal static class TestHost
    {
        internal static string AppFolder { get; private set; }

        [ModuleInitializer]
        internal static void setUp()
        {
            AppFolder = newApp();
            Environment.SetEnvironmentVariable("WINRT_STUB_INSTALLED_LOCATION", AppFolder);
            Environment.SetEnvironmentVariable("WINRT_STUB_LOCAL_STATE", newFolder());
        }

        internal static string newFolder()
        {
            return Directory.CreateTempSubdirectory("soltalix-test-").FullName;
        }

        internal static string newApp()
        {
            string source = Path.Combine(AppContext.BaseDirectory, "SampleApp");
            string app = newFolder();
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(app, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return app;
        }

        internal static T wait<T>(IAsyncOperation<T> operation)
        {
            return operation.AsTask().Result;
        }

        /// <summary>
        /// Feeds the lines to the host example on the given app and local-state folders and gives
        /// back the line it printed for each.
        /// </summary>
        internal static string[] runExample(string app, string localState, string operatingSystem, params string[] lines)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "SoltaLix.Example.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            start.Environment["WINRT_STUB_INSTALLED_LOCATION"] = app;
            start.Environment["WINRT_STUB_LOCAL_STATE"] = localState;
            start.Environment["WINRT_STUB_OPERATING_SYSTEM"] = operatingSystem;
            using (Process process = Process.Start(start))
            {
                process.StandardInput.Write(string.Join("\n", lines) + "\n");
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Split('\n', StringSplitOptions.RemoveEmptyEntries);
            }
        }
    }
}
