/*
 * Finds the installed browsers in the registry, keeps an ordered list of URL rules that map URLs
 * to those browsers, saves and loads the rules as XML, and registers this program as the handler
 * for web links and pages. The constructor fills the browser list before any rule exists, so
 * LoadFromFile can resolve each stored browser ident against it. FindBrowser walks the rules in
 * list order and takes the browser of the first match.
 */
using System.IO;
using System.Collections.Generic;
using System.Text;

using LanmeVo.VelnoNex;

using Microsoft.Win32;
using System.Security.AccessControl;

namespace LanmeVo.BrowserSwitcher.DataEngine {
  public class DataEngine {
    public const string Ident = "LanmeVoBrowserSwitcher";
    /// <summary>
    /// ProgID created in ClassesRoot, then named as the http and https UserChoice Progid and as the
    /// class of .htm and .html.
    /// </summary>
    public const string ProtoIdent = "LanmeVoBrowserSwitcher.Protocol";
    public const string ProtoName = "MT BrowserSwitcher Protocol Processor";
    /// <summary>
    /// Handler executable expected beside the path given to SetAsDefaultBrowser; each command
    /// written here is its quoted path followed by a quoted %1.
    /// </summary>
    public const string ProcessorName = "LanmeVoHttpProcessor.exe";
    public const string DataFilename = "Rules.xml";

    private bool FIsSaved;

    private List<Browser> FBrowsers;
    public List<Browser> Browsers { get { return FBrowsers; } }

    private Browser FDefaultBrowser;
    public Browser DefaultBrowser { get { return FDefaultBrowser; } }

    /// <summary>
    /// Order matters: FindRule returns the first matching rule, so earlier rules win.
    /// </summary>
    private List<UrlRule> FRules;

    public List<UrlRule> Rules { get { return FRules; } }

    public DataEngine() {
      FIsSaved = false;

      FBrowsers = new List<Browser>();
      FRules = new List<UrlRule>();
      FillBrowsers();
    }

    public bool IsSaved {
      get { return FIsSaved; }
      set { FIsSaved = value; }
    }

    /// <summary>
    /// Writes the count under section Common and each rule to its own section Rule0, Rule1 and so
    /// on. A rule without a browser gets no Browser key, so on load it falls back to "no!", which
    /// matches no browser unless one has that ident, and the rule returns with a null browser.
    /// </summary>
    public void SaveToFile(string aFileName) {
      TmitoXmlSettings lXmlSettings = new TmitoXmlSettings(aFileName);

      lXmlSettings.SetInteger("Common", "Count", FRules.Count);

      for (int i = 0; i < FRules.Count; i++) {
        lXmlSettings.SetString("Rule" + i.ToString(), "Expression", FRules[i].Expression);
        lXmlSettings.SetBool("Rule" + i.ToString(), "IsRegExp", FRules[i].IsRegExp);
        if (FRules[i].Browser != null) {
          lXmlSettings.SetString("Rule" + i.ToString(), "Browser", FRules[i].Browser.Ident);
        }
        lXmlSettings.SetString("Rule" + i.ToString(), "Comment", FRules[i].Comment);
      }

      lXmlSettings.Save();
      FIsSaved = true;
    }

    /// <summary>
    /// Appends to the current rules without clearing them, so old rules stay ahead of the loaded
    /// ones. Missing keys take defaults: wildcard expression *, which matches any URL, and an empty
    /// comment.
    /// </summary>
    public void LoadFromFile(string aFileName) {
      TmitoXmlSettings lXmlSettings = new TmitoXmlSettings(aFileName);
      int lCount;

      lXmlSettings.Load();

      lCount = lXmlSettings.GetInteger("Common", "Count", 0);
      for (int i = 0; i < lCount; i++) {
        UrlRule lRule = new UrlRule();

        lRule.Expression = lXmlSettings.GetString("Rule" + i.ToString(), "Expression", "*");
        lRule.IsRegExp = lXmlSettings.GetBool("Rule" + i.ToString(), "IsRegExp", false);
        lRule.Browser = GetBrowserByIdent(lXmlSettings.GetString("Rule" + i.ToString(), "Browser", "no!"));
        lRule.Comment = lXmlSettings.GetString("Rule" + i.ToString(), "Comment", "");

        FRules.Add(lRule);
      }

      FIsSaved = true;
    }

    /// <summary>
    /// Rebuilds the browser list with one Browser per subkey of StartMenuInternet, the subkey name
    /// as Ident; a subkey with no default value, its display name, is skipped.
    /// </summary>
    public void FillBrowsers() {
      RegistryKey lBrowserRegKey, lRegKey;
      const string lBrowsersPath = @"SOFTWARE\Clients\StartMenuInternet\";
      object lValue;
      string lValueStr;
      Browser lBrowser;

      FBrowsers.Clear();

      RegistryKey lStartMenu = Registry.LocalMachine.OpenSubKey(lBrowsersPath);
      string[] lBrowserNames = lStartMenu.GetSubKeyNames();

      for (int i = 0; i < lBrowserNames.Length; i++) {
        lBrowserRegKey = lStartMenu.OpenSubKey(lBrowserNames[i]);
        lBrowser = new Browser();
        lBrowser.Ident = lBrowserNames[i];

        lValue = lBrowserRegKey.GetValue(null);
        if (lValue != null) {
          lBrowser.Name = lBrowserRegKey.GetValue(null).ToString();

          // Without a shell\open\command key the start command becomes the text "<not found>".
          lRegKey = lBrowserRegKey.OpenSubKey(@"shell\open\command");
          if (lRegKey != null) {
            lBrowser.StartCommandLine = lRegKey.GetValue(null).ToString();
          } else {
            lBrowser.StartCommandLine = @"<not found>";
          }
          // Preferred URL command: the ProgID the browser lists for http under
          // Capabilities\URLAssociations, read from that ProgID's open command in ClassesRoot.
          lRegKey = lBrowserRegKey.OpenSubKey(@"Capabilities\URLAssociations\");
          if ((lRegKey != null) && (lRegKey.GetValue("http") != null)) {
            lValueStr = lRegKey.GetValue("http").ToString();
            lRegKey = Registry.ClassesRoot.OpenSubKey(lValueStr + @"\shell\open\command");
            if (lRegKey != null) {
              lBrowser.UrlCommandLine = lRegKey.GetValue(null).ToString();
            }
          }

          // Fallback from the start command, quoted if needed, plus a quoted %1. Example:
          // C:\B\b.exe becomes "C:\B\b.exe" "%1", while "C:\B\b.exe" -x becomes "C:\B\b.exe" -x
          // "%1".
          if (lBrowser.UrlCommandLine == null) {
            lBrowser.UrlCommandLine = lBrowser.StartCommandLine;
            if (lBrowser.UrlCommandLine[0] != '"') {
              lBrowser.UrlCommandLine = "\"" + lBrowser.UrlCommandLine + "\"";
            }
            lBrowser.UrlCommandLine = lBrowser.UrlCommandLine + " \"%1\"";
          }
          // Trimming matters because Browser.OpenURL and GetBrowserByUrlCommandLine check the
          // first character for a quote.
          lBrowser.UrlCommandLine = lBrowser.UrlCommandLine.Trim();

          FBrowsers.Add(lBrowser);
        }
      }

      // The first listed browser stays the default unless the system's http handler, found below,
      // runs the same executable as a listed browser; every early return keeps it.
      FDefaultBrowser = FBrowsers[0];

      // On Vista or later the per-user UserChoice Progid for http is looked up in ClassesRoot;
      // earlier systems read ClassesRoot\http directly.
      if (Win32Helpers.IsVistaOrHigher) {
        lBrowserRegKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice");
        if (lBrowserRegKey == null) {
          return;
        }
        lValue = lBrowserRegKey.GetValue("Progid", null);
        if (lValue == null) {
          return;
        }
        lValueStr = lValue.ToString();
        lBrowserRegKey = Registry.ClassesRoot.OpenSubKey(lValueStr);
      } else {
        lBrowserRegKey = Registry.ClassesRoot.OpenSubKey("http");
      }

      if (lBrowserRegKey == null) {
        return;
      }

      lBrowserRegKey = lBrowserRegKey.OpenSubKey(@"shell\open\command");
      if (lBrowserRegKey == null) {
        return;
      }

      lValue = lBrowserRegKey.GetValue(null, null);
      if (lValue == null) {
        return;
      }
      lValueStr = lValue.ToString();

      lBrowser = GetBrowserByUrlCommandLine(lValueStr);

      if (lBrowser != null) {
        FDefaultBrowser = lBrowser;
      }
    }

    /// <summary>
    /// Ordinal, case-insensitive comparison; the first match is returned, and a null ident or no
    /// match gives null.
    /// </summary>
    public Browser GetBrowserByIdent(string aIdent) {
      if (aIdent != null) {
        for (int i = 0; i < FBrowsers.Count; i++) {
          if (aIdent.Equals(FBrowsers[i].Ident, System.StringComparison.OrdinalIgnoreCase)) {
            return FBrowsers[i];
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Matches on the executable's file name alone, upper-cased, without folder, extension or
    /// arguments, against the same reduction of each browser's URL command. Example:
    /// "C:\Apps\Fox\firefox.exe" -url "%1" reduces to FIREFOX and matches a browser whose command
    /// begins D:\Other\Firefox.exe; the first such browser wins.
    /// </summary>
    public Browser GetBrowserByUrlCommandLine(string aUrlCommandLine) {
      int lIndex;
      string lName = aUrlCommandLine.Trim();

      if (lName[0] == '"') {
        lName = lName.Remove(0, 1);
        lIndex = lName.IndexOf('"');
      } else {
        lIndex = lName.IndexOf(' ');
      }

      if (lIndex >= 0) {
        lName = lName.Remove(lIndex);
      }
      lName = Path.GetFileNameWithoutExtension(lName).ToUpper();

      if (aUrlCommandLine != null) {
        for (int i = 0; i < FBrowsers.Count; i++) {
          string lBrowserCommandLine = FBrowsers[i].UrlCommandLine;

          if (lBrowserCommandLine[0] == '"') {
            lBrowserCommandLine = lBrowserCommandLine.Remove(0, 1);
            lIndex = lBrowserCommandLine.IndexOf('"');
          } else {
            lIndex = lBrowserCommandLine.IndexOf(' ');
          }
          if (lIndex >= 0) {
            lBrowserCommandLine = lBrowserCommandLine.Remove(lIndex);
          }
          lBrowserCommandLine = Path.GetFileNameWithoutExtension(lBrowserCommandLine).ToUpper();

          if (lName == lBrowserCommandLine) {
            return FBrowsers[i];
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Same lookup as GetBrowserByIdent, on the display name.
    /// </summary>
    public Browser GetBrowserByName(string aName) {
      if (aName != null) {
        for (int i = 0; i < FBrowsers.Count; i++) {
          if (aName.Equals(FBrowsers[i].Name, System.StringComparison.OrdinalIgnoreCase)) {
            return FBrowsers[i];
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Registers this program under StartMenuInternet, clears the current user's .htm and .html
    /// choices, creates the ProgID, points http and https at it and makes it the per-user class of
    /// .htm and .html. It writes to LocalMachine and ClassesRoot, so it needs write access there.
    /// </summary>
    public void SetAsDefaultBrowser(string exePath, string aName) {
      RegistryKey lReg, lRegKey;

      RegistryKey lSoftwareClientsSMI =
        Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Clients\StartMenuInternet", RegistryKeyPermissionCheck.ReadWriteSubTree);
      // Deleting the old entry first leaves no subkeys from an earlier registration.
      if (lSoftwareClientsSMI.OpenSubKey(Ident) != null) {
        lSoftwareClientsSMI.DeleteSubKeyTree(Ident);
      }
      lRegKey = lSoftwareClientsSMI.CreateSubKey(Ident);
      lRegKey.SetValue(null, aName);

      // Example: exePath C:\App\Switcher.exe gives "C:\App\LanmeVoHttpProcessor.exe" "%1".
      string lRegValue =
        "\"" +
        Path.GetDirectoryName(exePath) +
        Path.DirectorySeparatorChar +
        ProcessorName + @""" ""%1""";
      RegistrySecurity lSecurity;

      lReg = lRegKey.CreateSubKey(@"shell\open\command");
      lReg.SetValue(null, lRegValue);
      lReg = lRegKey.CreateSubKey(@"DefaultIcon");
      lReg.SetValue(null, @"""" + exePath + @""",0");
      lReg = lRegKey.CreateSubKey(@"Capabilities");
      lReg.SetValue("ApplicationDescription", aName);
      lReg.SetValue("ApplicationIcon", @"""" + exePath + @""",0");
      lReg.SetValue("ApplicationName", aName);

      lRegKey.Close();
      lSoftwareClientsSMI.Close();

      // Grants the current user, as domain\name, full control; applied to each UserChoice key
      // before its extension subtree is deleted.
      lSecurity = new RegistrySecurity();
      lSecurity.AddAccessRule(
        new RegistryAccessRule(
        System.Environment.UserDomainName + @"\" + System.Environment.UserName,
        RegistryRights.FullControl,
        AccessControlType.Allow));

      lReg = Registry.CurrentUser.OpenSubKey(
        @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.htm");
      // Only when a .htm entry exists: its UserChoice, opened just to change permissions, gets the
      // new rule, then the whole .htm subtree is deleted and any failure ignored.
      if (lReg != null) {
        lReg = Registry.CurrentUser.OpenSubKey(
          @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.htm\UserChoice",
          RegistryKeyPermissionCheck.ReadWriteSubTree, 
          RegistryRights.ChangePermissions);
        if (lReg != null) {
          lReg.SetAccessControl(lSecurity);
          lReg.Close();
        }
        lReg = Registry.CurrentUser.OpenSubKey(
          @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts", true);
        try {
          lReg.DeleteSubKeyTree(".htm");
        } catch {
        }
      }

      lReg = Registry.CurrentUser.OpenSubKey(
        @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.html");
      if (lReg != null) {
        lReg = Registry.CurrentUser.OpenSubKey(
          @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.html\UserChoice",
          RegistryKeyPermissionCheck.ReadWriteSubTree,
          RegistryRights.ChangePermissions);
        if (lReg != null) {
          lReg.SetAccessControl(lSecurity);
          lReg.Close();
        }
        lReg = Registry.CurrentUser.OpenSubKey(
          @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts", true);
        try {
          lReg.DeleteSubKeyTree(".html");
        } catch {
        }
      }

      // The ProgID is created before http, https and the extensions are pointed at it.
      _CreateProtoIdent(exePath);
      _SetAsDefaultForProto("http", exePath);
      _SetAsDefaultForProto("https", exePath);

      // Nothing is written if the per-user Software\Classes key cannot be opened.
      lReg = Registry.CurrentUser.OpenSubKey(@"Software\Classes", true);
      if (lReg != null) {
        lRegKey = lReg.CreateSubKey(@".htm");
        lRegKey.SetValue(null, ProtoIdent);
        lRegKey = lReg.CreateSubKey(@".html");
        lRegKey.SetValue(null, ProtoIdent);
      }
    }

    /// <summary>
    /// Before Vista the per-user class for the protocol is deleted and rebuilt with the handler
    /// command and open as default verb; on every version the protocol's UserChoice Progid is set
    /// to the ProgID.
    /// </summary>
    private void _SetAsDefaultForProto(string aProto, string exePath) {
      RegistryKey lReg;
      if (!Win32Helpers.IsVistaOrHigher) {
        lReg = Registry.CurrentUser.OpenSubKey(@"Software\Classes\" + aProto);
        if (lReg != null) {
          Registry.CurrentUser.DeleteSubKeyTree(@"Software\Classes\" + aProto);
        }
        lReg = Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + aProto);
        RegistryKey lRegKey = lReg.CreateSubKey(@"shell\open\command");
        string lRegValue =
          "\"" +
          Path.GetDirectoryName(exePath) +
          Path.DirectorySeparatorChar +
          ProcessorName + @""" ""%1""";
        lRegKey.SetValue(null, lRegValue);
        lRegKey = lReg.OpenSubKey("shell", true);
        lRegKey.SetValue(null, @"open");
      }

      lReg = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\" + aProto + @"\UserChoice");
      if (lReg != null) {
        lReg.SetValue("Progid", ProtoIdent);
      }
    }

    /// <summary>
    /// Recreates the ProgID from scratch with a friendly name, the handler command and open as
    /// default verb.
    /// </summary>
    private void _CreateProtoIdent(string exePath) {
      RegistryKey lReg;

      lReg = Registry.ClassesRoot.OpenSubKey(ProtoIdent);
      if (lReg != null) {
        Registry.ClassesRoot.DeleteSubKeyTree(ProtoIdent);
      }
      lReg = Registry.ClassesRoot.CreateSubKey(ProtoIdent);
      lReg.SetValue(@"FriendlyTypeName", ProtoName);
      RegistryKey lRegKey = lReg.CreateSubKey(@"shell\open\command");
      string lRegValue =
        "\"" +
        Path.GetDirectoryName(exePath) +
        Path.DirectorySeparatorChar +
        ProcessorName + @""" ""%1""";
      lRegKey.SetValue(null, lRegValue);
      lRegKey = lReg.OpenSubKey("shell", true);
      lRegKey.SetValue(null, @"open");
    }

    /// <summary>
    /// Tests rules in list order; null when none matches or the list is empty.
    /// </summary>
    public UrlRule FindRule(string aURL) {
      for (int i = 0; i < FRules.Count; i++) {
        if (FRules[i].Check(aURL)) {
          return FRules[i];
        }
      }

      return null;
    }

    /// <summary>
    /// Null both when no rule matches and when the matched rule has no browser; callers cannot tell
    /// these apart.
    /// </summary>
    public Browser FindBrowser(string aURL) {
      UrlRule lRule = FindRule(aURL);

      if (lRule != null) {
        return lRule.Browser;
      }

      return null;
    }
  }
}
