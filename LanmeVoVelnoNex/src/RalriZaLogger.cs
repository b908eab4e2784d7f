using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using LanmeVo.VelnoNex.Global;

namespace LanmeVo.VelnoNex
{
    /// <summary>
    /// Queues log lines and appends them, on its own thread, to
    /// &lt;GlobalFilesSettings.Path&gt;/&lt;ApplicationName&gt;.log. The thread is a foreground one: it
    /// keeps the program alive until Stop or StopWithWaiting is called, and it writes every queued
    /// line before it ends.
    /// </summary>
    public class RalriZaLogger : RalriZaBaseThread
    {
        private Boolean FAutoStartStopMarks;
        private RalriZaLogLevel FLogLevel;
        private List<string> FLines;

        public RalriZaLogger()
        {
            FAutoStartStopMarks = true;
            FLogLevel = RalriZaLogLevel.NORMAL;
            FLines = new List<string>();
        }

        /// <summary>
        /// When true, a start line comes first in the log and a stop line last.
        /// </summary>
        public Boolean AutoStartStopMarks
        {
            get { return FAutoStartStopMarks; }
            set { FAutoStartStopMarks = value; }
        }

        /// <summary>
        /// Messages below this level are dropped; SILENT drops them all.
        /// </summary>
        public RalriZaLogLevel LogLevel
        {
            get { return FLogLevel; }
            set { FLogLevel = value; }
        }

        public void Add(RalriZaLogLevel aLevel, string aMessage)
        {
            AddLine(aLevel, aMessage, false);
        }

        private void AddLine(RalriZaLogLevel aLevel, string aMessage, Boolean aFirst)
        {
            if ((aLevel < FLogLevel) || (FLogLevel == RalriZaLogLevel.SILENT))
            {
                return;
            }

            string lLine = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + aLevel.ToString() + "] " + aMessage;
            lock (FLines)
            {
                FLines.Insert(aFirst ? 0 : FLines.Count, lLine);
            }
        }

        /// <summary>
        /// Appends the queued lines to the log file and empties the queue.
        /// </summary>
        private void WriteLines()
        {
            string[] lLines;

            lock (FLines)
            {
                lLines = FLines.ToArray();
                FLines.Clear();
            }

            if (lLines.Length > 0)
            {
                string lPath = AppGlobals.GlobalFilesSettings.Path;
                Directory.CreateDirectory(lPath);
                File.AppendAllLines(Path.Combine(lPath, AppGlobals.GlobalFilesSettings.ApplicationName + ".log"), lLines);
            }
        }

        /// <summary>
        /// The start line goes before any message queued before the thread began.
        /// </summary>
        protected override void DoBeforeWork()
        {
            if (FAutoStartStopMarks)
            {
                AddLine(RalriZaLogLevel.NORMAL, "Log started", true);
            }
        }

        protected override void DoWork()
        {
            while (CanRun)
            {
                WriteLines();
                Thread.Sleep(100);
            }
        }

        protected override void DoAfterWork()
        {
            if (FAutoStartStopMarks)
            {
                AddLine(RalriZaLogLevel.NORMAL, "Log stopped", false);
            }
            WriteLines();
        }
    }
}
