/*
 * Tests the framework's pieces on their own: the XML settings file with typed and null values, the
 * worker thread base class and its stop handshake, the choice of files folder, and the global
 * log's level filter. Only the log test uses the global objects the sandbox configured; the others
 * use local instances and the test's own folder.
 */
using System;
using System.IO;
using System.Threading;
using LanmeVo.VelnoNex;
using LanmeVo.VelnoNex.Global;
using Xunit;

namespace LanmeVo.Tests
{
    public class VelnoNexTests
    {
        private readonly string FFolder = Sandbox.NewFolder();

        [Fact]
        public void XmlSettingsKeepTypedValuesAndNullsAndRefuseACorruptedFile()
        {
            // The sub folder doesn't exist yet, so Save is expected to create it.
            string lFileName = Path.Combine(FFolder, "sub", "settings.xml");
            DateTime lDate = new DateTime(2026, 12, 13, 10, 20, 30);
            TmitoXmlSettings lSettings = new TmitoXmlSettings(lFileName);
            lSettings.SetString("A", "Text", "x\"<y>");
            lSettings.SetString("A", "Empty", "");
            // A null value is stored as present, yet it reads back as the default.
            lSettings.SetString("A", "Null", null);
            lSettings.SetInteger("B", "Int", -42);
            lSettings.SetBool("B", "Bool", true);
            lSettings.SetDateTime("B", "Date", lDate);
            lSettings.Save();

            TmitoXmlSettings lLoaded = new TmitoXmlSettings(lFileName);
            Assert.True(lLoaded.Load());
            Assert.Equal("x\"<y>", lLoaded.GetString("A", "Text", "d"));
            Assert.Equal("", lLoaded.GetString("A", "Empty", "d"));
            Assert.True(lLoaded.Exists("A", "Null"));
            Assert.Equal("d", lLoaded.GetString("A", "Null", "d"));
            Assert.Equal(-42, lLoaded.GetInteger("B", "Int", 0));
            Assert.True(lLoaded.GetBool("B", "Bool", false));
            Assert.Equal(lDate, lLoaded.GetDateTime("B", "Date", DateTime.MinValue));
            Assert.False(lLoaded.SectionExists("C"));

            string lCorrupted = Path.Combine(FFolder, "corrupted.xml");
            // A VALUE placed straight under SECTIONS, with no section around it, makes Load return
            // false.
            File.WriteAllText(lCorrupted, "<XML_SETTINGS><SECTIONS><VALUE Name=\"V\" Value=\"1\" /></SECTIONS></XML_SETTINGS>");
            Assert.False(new TmitoXmlSettings(lCorrupted).Load());
        }

        private class Worker : RalriZaBaseThread
        {
            /// <summary>
            /// This field is written on the worker thread and polled by the test thread, hence
            /// volatile.
            /// </summary>
            public volatile int WorkThreadId;
            public bool SawNeedExit;
            public bool AfterWorkDone;

            protected override void DoWork()
            {
                WorkThreadId = Thread.CurrentThread.ManagedThreadId;
                // Gives up after five seconds, so a lost stop request ends the work too.
                for (int i = 0; CanRun && (i < 500); i++)
                {
                    Thread.Sleep(10);
                }
                // Records whether a stop had been requested when the loop ended.
                SawNeedExit = NeedExit;
            }

            protected override void DoAfterWork()
            {
                // The pause lets the test show that StopWithWaiting waits for DoAfterWork too, not
                // just DoWork.
                Thread.Sleep(200);
                AfterWorkDone = true;
            }
        }

        [Fact]
        public void WorkerRunsOnItsOwnThreadUntilStopped()
        {
            Worker lWorker = new Worker();
            lWorker.Start();
            // Waits until DoWork has begun, so this stop finds the work running.
            while (lWorker.WorkThreadId == 0)
            {
                Thread.Sleep(10);
            }

            lWorker.StopWithWaiting(10);

            Assert.False(lWorker.IsRunning);
            Assert.True(lWorker.SawNeedExit);
            Assert.True(lWorker.AfterWorkDone);
            // ThreadID is expected to name the thread DoWork ran on, which differs from the test's
            // own thread.
            Assert.Equal(lWorker.ThreadID, lWorker.WorkThreadId);
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, lWorker.WorkThreadId);

            // Stopped before its thread has begun: the stop still holds and the wait covers the work.
            Worker lEarly = new Worker();
            lEarly.Start();
            lEarly.StopWithWaiting(10);
            Assert.True(lEarly.AfterWorkDone);
            Assert.True(lEarly.SawNeedExit);
        }

        [Fact]
        public void FilesSettingsPathFollowsThePathType()
        {
            // This is a local instance, so the global settings the sandbox set stay untouched; its
            // default path type is APPLICATION_DATA.
            RalriZaGlobalFilesSettings lFilesSettings = new RalriZaGlobalFilesSettings();
            lFilesSettings.ApplicationName = "SomeApp";
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SomeApp"), lFilesSettings.Path);

            lFilesSettings.PathType = RalriZaFilesSettingsPathType.CUSTOM;
            lFilesSettings.CustomPath = FFolder;
            Assert.Equal(FFolder, lFilesSettings.Path);
        }

        [Fact]
        public void GlobalLogWritesMessagesFromItsLevelUp()
        {
            // The sandbox's custom folder and the application name Tests give files/Tests.log, in
            // a folder made fresh for this process.
            string lLogFile = Path.Combine(AppGlobals.GlobalFilesSettings.Path, AppGlobals.GlobalFilesSettings.ApplicationName + ".log");

            AppGlobals.Log.Add(RalriZaLogLevel.NORMAL, "normal message");
            // DEBUG is below the default NORMAL level and is expected to be dropped.
            AppGlobals.Log.Add(RalriZaLogLevel.DEBUG, "debug message");
            // SILENT as a message's level is not below NORMAL, so it is written; only a logger
            // level of SILENT drops everything.
            AppGlobals.Log.Add(RalriZaLogLevel.SILENT, "silent message");
            // Stopping writes the queued lines before the file is read.
            AppGlobals.Log.StopWithWaiting(10);

            string[] lLines = File.ReadAllLines(lLogFile);
            Assert.Equal(2, lLines.Length);
            Assert.EndsWith("[NORMAL] normal message", lLines[0]);
            Assert.EndsWith("[SILENT] silent message", lLines[1]);
        }
    }
}
