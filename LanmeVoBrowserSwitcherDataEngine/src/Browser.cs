using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace LanmeVo.BrowserSwitcher.DataEngine {
  public class Browser {
    public string Name;
    public string Ident;
    public string UrlCommandLine;
    public string StartCommandLine;

    public override string ToString() {
      return Name;
    }

    public void OpenURL(string aURL) {
      int i;
      string lCommandLine = UrlCommandLine;

      // The executable is split from its arguments: from inside the leading quotes, else up to the
      // first space; a command with neither is all executable, with no arguments.
      if (lCommandLine[0] == '"') {
        lCommandLine = lCommandLine.Remove(0, 1);
        i = lCommandLine.IndexOf('"');
      } else {
        i = lCommandLine.IndexOf(' ');
      }

      string lArgs = "";
      if (i >= 0) {
        lArgs = lCommandLine.Substring(i +1).Trim();
        lCommandLine = lCommandLine.Remove(i);
      }
      // Quotes inside the URL become %22 so they cannot end the quoted argument early.
      lArgs = lArgs.Replace("%1", aURL == null ? null : aURL.Replace("\"", "%22"));

      Process.Start(lCommandLine, lArgs);
    }

    public void Start() {
      Process.Start(StartCommandLine);
    }
  }
}
