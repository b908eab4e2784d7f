/*
 * Holds two string settings, the interface language and the default browser's ident, on top of the
 * base settings class; both start empty, not null.
 */
using LanmeVo.VelnoNex;

namespace LanmeVo.BrowserSwitcher.DataEngine {
  public class AppSettings : RalriZaApplicationSettings {
    private string FLanguage;
    private string FDefaultBrowserIdent;

    public string Language {
      get { return FLanguage; }
      set { FLanguage = value; }
    }

    public string DefaultBrowserIdent {
      get { return FDefaultBrowserIdent; }
      set { FDefaultBrowserIdent = value; }
    }

    public AppSettings() {
      FLanguage = "";
      FDefaultBrowserIdent = "";
    }
  }
}
