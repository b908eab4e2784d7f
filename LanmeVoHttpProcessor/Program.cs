using System.IO;

namespace LanmeVo.BrowserSwitcher.HttpProcessor {
  using LanmeVo.BrowserSwitcher.DataEngine;
  using LanmeVo.VelnoNex.Global;

  /// <summary>
  /// The URL processor that Windows runs for http/https links and .htm/.html files once the
  /// switcher is the default browser: LanmeVoHttpProcessor.exe "&lt;url&gt;".
  /// </summary>
  public static class Program {
    public const string SettingsFilename = "Settings.xml";

    /// <summary>
    /// Opens the URL in the browser of the first matching rule, else in the preferred default
    /// browser, else in the system default; with no URL that browser is just started.
    /// </summary>
    public static void Main(string[] args) {
      string lURL = (args.Length > 0) ? args[0] : null;
      Browser lBrowser = null;

      // The files are the switcher's, not this program's.
      AppGlobals.GlobalFilesSettings.ApplicationName = DataEngine.Ident;
      string lPath = AppGlobals.GlobalFilesSettings.Path;

      DataEngine lDataEngine = new DataEngine();
      lDataEngine.LoadFromFile(Path.Combine(lPath, DataEngine.DataFilename));
      AppSettings lSettings = new AppSettings();
      lSettings.Load(Path.Combine(lPath, SettingsFilename));

      if (lURL != null) {
        lBrowser = lDataEngine.FindBrowser(lURL);
      }
      // Once the switcher is registered the system default is the switcher itself, so the
      // preferred default comes first.
      if (lBrowser == null) {
        lBrowser = lDataEngine.GetBrowserByIdent(lSettings.DefaultBrowserIdent);
      }
      if (lBrowser == null) {
        lBrowser = lDataEngine.DefaultBrowser;
      }

      if (lURL != null) {
        lBrowser.OpenURL(lURL);
      } else {
        lBrowser.Start();
      }
    }
  }
}
