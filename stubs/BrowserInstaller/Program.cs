using System;
using System.IO;
using Microsoft.Win32;

namespace LanmeVo.Stubs {
  /// <summary>
  /// Stand-in for the installers of two web browsers: registers the stand-in browsers browser-one
  /// and browser-two (copied beside this program) in the registry as a Windows browser installer
  /// does. Browser two also registers an http ProgID and becomes the system default for http.
  /// </summary>
  public static class BrowserInstaller {
    public const string OneIdent = "BrowserOne";
    public const string TwoIdent = "BrowserTwo";
    public const string TwoProgId = "BrowserTwoURL";

    public static void Main(string[] args) {
      string lOnePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "browser-one");
      string lTwoPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "browser-two");
      string lTwoUrlCommand = "\"" + lTwoPath + "\" \"%1\"";

      // Only a name and a start command: the engine builds its quoted "%1" command itself.
      RegisterBrowser(OneIdent, "Browser One", lOnePath).Close();

      RegistryKey lKey = RegisterBrowser(TwoIdent, "Browser Two", lTwoPath);
      SetAndClose(lKey.CreateSubKey(@"Capabilities\URLAssociations"), "http", TwoProgId);
      lKey.Close();
      SetAndClose(Registry.ClassesRoot.CreateSubKey(TwoProgId + @"\shell\open\command"), null, lTwoUrlCommand);
      SetAndClose(Registry.ClassesRoot.CreateSubKey(@"http\shell\open\command"), null, lTwoUrlCommand);

      Console.WriteLine("Registered " + OneIdent + " (" + lOnePath + ") and " + TwoIdent + " (" + lTwoPath + ", the http default)");
    }

    private static RegistryKey RegisterBrowser(string aIdent, string aName, string aCommand) {
      RegistryKey lKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Clients\StartMenuInternet\" + aIdent);
      lKey.SetValue(null, aName);
      SetAndClose(lKey.CreateSubKey(@"shell\open\command"), null, aCommand);
      return lKey;
    }

    /// <summary>
    /// A key is written to the registry's store when it is closed.
    /// </summary>
    public static void SetAndClose(RegistryKey aKey, string aName, string aValue) {
      aKey.SetValue(aName, aValue);
      aKey.Close();
    }
  }
}
