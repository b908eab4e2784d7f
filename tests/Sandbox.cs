using System;
using System.IO;
using LanmeVo.Stubs;
using LanmeVo.VelnoNex;
using LanmeVo.VelnoNex.Global;
using Xunit;

// The dialogs and the global settings are shared by the whole test process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanmeVo.Tests
{
    /// <summary>
    /// One temp folder for the test process: Mono's registry (HKLM and HKCR), with the two stand-in
    /// browsers installed, and the framework's files.
    /// </summary>
    internal static class Sandbox
    {
        public static readonly string Folder;

        static Sandbox()
        {
            Folder = Path.Combine(Path.GetTempPath(), "lanmevo-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            AppDomain.CurrentDomain.ProcessExit += delegate { Directory.Delete(Folder, true); };

            // Read once, on the process's first registry call.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Folder, "registry"));
            BrowserInstaller.Main(new string[0]);

            AppGlobals.GlobalFilesSettings.PathType = RalriZaFilesSettingsPathType.CUSTOM;
            AppGlobals.GlobalFilesSettings.CustomPath = Path.Combine(Folder, "files");
            AppGlobals.GlobalFilesSettings.ApplicationName = "Tests";
        }

        public static string NewFolder()
        {
            string lFolder = Path.Combine(Folder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(lFolder);
            return lFolder;
        }
    }
}
