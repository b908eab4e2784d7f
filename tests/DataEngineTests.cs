/*
 * Checks the browser switcher's engine and its URL processor against the registry that the sandbox
 * fills with the browser-one and browser-two programs. It covers listing the installed browsers
 * and the http default, picking a browser by ordered rules, saving and loading rules, starting a
 * browser with a URL, and keeping settings. Tests that change the registry put it back in finally
 * blocks, since every test in the process shares it. The last test runs the processor as its own
 * process, so Program.Main's order of rule, preferred browser and system default is checked end to
 * end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using LanmeVo.BrowserSwitcher.DataEngine;
using LanmeVo.Stubs;
using Microsoft.Win32;
using Xunit;
using Engine = LanmeVo.BrowserSwitcher.DataEngine.DataEngine;

namespace LanmeVo.Tests
{
    public class DataEngineTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own empty folder under
        /// the sandbox.
        /// </summary>
        private readonly string FFolder = Sandbox.NewFolder();

        /// <summary>
        /// The browser programs and the processor sit beside the test assembly, the same base
        /// folder BrowserInstaller registers them from.
        /// </summary>
        private static string StubPath(string aName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, aName);
        }

        private static UrlRule Rule(string aExpression, bool aIsRegExp, Browser aBrowser)
        {
            UrlRule lRule = new UrlRule();
            lRule.Expression = aExpression;
            lRule.IsRegExp = aIsRegExp;
            lRule.Browser = aBrowser;
            // The comment repeats the expression so that a loaded rule's Comment can be checked
            // against it.
            lRule.Comment = aExpression;
            return lRule;
        }

        private static void SetHttpCommand(string aCommand)
        {
            // Rewrites the command of HKCR's http open verb, which the test expects the engine to
            // read when it picks the system default.
            BrowserInstaller.SetAndClose(Registry.ClassesRoot.CreateSubKey(@"http\shell\open\command"), null, aCommand);
        }

        [Fact]
        public void ListsTheInstalledBrowsersAndTheOneHttpPointsAt()
        {
            Engine lEngine = new Engine();
            Browser lOne = lEngine.GetBrowserByIdent(BrowserInstaller.OneIdent);
            Browser lTwo = lEngine.GetBrowserByIdent(BrowserInstaller.TwoIdent);

            Assert.Equal(2, lEngine.Browsers.Count);
            Assert.Equal("Browser One", lOne.Name);
            // The name lookup is expected to ignore case, since the registered name is "Browser
            // Two".
            Assert.Same(lTwo, lEngine.GetBrowserByName("browser two"));
            Assert.Equal(StubPath("browser-one"), lOne.StartCommandLine);
            // Browser one has no http ProgID: its start command is quoted and "%1" appended.
            Assert.Equal("\"" + StubPath("browser-one") + "\" \"%1\"", lOne.UrlCommandLine);
            Assert.Equal("\"" + StubPath("browser-two") + "\" \"%1\"", lTwo.UrlCommandLine);
            // Browser two is the default because BrowserInstaller pointed HKCR's http command at
            // it.
            Assert.Same(lTwo, lEngine.DefaultBrowser);

            try
            {
                // This is the same executable as browser one but with other arguments; after
                // FillBrowsers reads the registry again, the default is still expected to resolve
                // to browser one.
                SetHttpCommand(StubPath("browser-one") + " -url \"%1\"");
                lEngine.FillBrowsers();
                Assert.Equal("Browser One", lEngine.DefaultBrowser.Name);
            }
            finally
            {
                // Restores browser two's http command so later tests still see it as the default.
                SetHttpCommand(lTwo.UrlCommandLine);
            }

            // A quoted start command is not quoted again; URL associations without http are passed over.
            RegistryKey lKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Clients\StartMenuInternet\" + BrowserInstaller.OneIdent, true);
            try
            {
                BrowserInstaller.SetAndClose(lKey.CreateSubKey(@"shell\open\command"), null, "\"" + StubPath("browser-one") + "\"");
                BrowserInstaller.SetAndClose(lKey.CreateSubKey(@"Capabilities\URLAssociations"), "https", BrowserInstaller.TwoProgId);
                lEngine.FillBrowsers();
                Assert.Equal("\"" + StubPath("browser-one") + "\" \"%1\"", lEngine.GetBrowserByIdent(BrowserInstaller.OneIdent).UrlCommandLine);
            }
            finally
            {
                // Removes the https-only association and the quoted command, leaving browser one
                // as BrowserInstaller registered it.
                lKey.DeleteSubKeyTree("Capabilities");
                BrowserInstaller.SetAndClose(lKey.CreateSubKey(@"shell\open\command"), null, StubPath("browser-one"));
                lKey.Close();
            }
        }

        [Fact]
        public void FindBrowserTakesTheFirstMatchingRule()
        {
            Engine lEngine = new Engine();
            Browser lOne = lEngine.GetBrowserByIdent(BrowserInstaller.OneIdent);
            Browser lTwo = lEngine.GetBrowserByIdent(BrowserInstaller.TwoIdent);

            // Rules are tried in list order; the first is plain text with no wildcard, so the
            // whole URL has to equal it.
            lEngine.Rules.Add(Rule("https://mail.example.org", false, lOne));
            lEngine.Rules.Add(Rule(@"^https?://[a-z]+\.example\.org/", true, lTwo));
            lEngine.Rules.Add(Rule("*://*.example.?om/*", false, lOne));

            Assert.Same(lOne, lEngine.FindBrowser("https://mail.example.org"));
            // The wildcard must match the whole URL, so the regular expression comes next.
            Assert.Same(lTwo, lEngine.FindBrowser("https://mail.example.org/inbox"));
            // Neither of the first two rules matches .com; in the wildcard rule "?" stands for the
            // one character "c".
            Assert.Same(lOne, lEngine.FindBrowser("http://www.example.com/a"));
            // With no rule matching, FindBrowser returns null rather than a browser, and
            // Program.Main then falls back.
            Assert.Null(lEngine.FindBrowser("http://www.example.net/"));
        }

        [Fact]
        public void RulesComeBackFromTheirFileInOrder()
        {
            string lFileName = Path.Combine(FFolder, Engine.DataFilename);
            Engine lEngine = new Engine();
            // This browser is not listed in the registry, so the test can see how a rule pointing
            // at it loads.
            Browser lGone = new Browser();
            lGone.Ident = "Uninstalled";

            lEngine.Rules.Add(Rule("*b*", false, lEngine.GetBrowserByIdent(BrowserInstaller.TwoIdent)));
            lEngine.Rules.Add(Rule("^a", true, lGone));
            lEngine.Rules.Add(Rule("*", false, lEngine.GetBrowserByIdent(BrowserInstaller.OneIdent)));
            lEngine.SaveToFile(lFileName);

            Engine lLoaded = new Engine();
            lLoaded.LoadFromFile(lFileName);

            Assert.True(lLoaded.IsSaved);
            Assert.Equal(new[] { "*b*", "^a", "*" }, lLoaded.Rules.ConvertAll(r => r.Expression));
            Assert.Equal(new[] { false, true, false }, lLoaded.Rules.ConvertAll(r => r.IsRegExp));
            Assert.Equal("*b*", lLoaded.Rules[0].Comment);
            Assert.Same(lLoaded.GetBrowserByIdent(BrowserInstaller.TwoIdent), lLoaded.Rules[0].Browser);
            // The rule itself survives loading, but its browser's ident no longer resolves, so
            // Browser comes back null.
            Assert.Null(lLoaded.Rules[1].Browser);
            Assert.Same(lLoaded.GetBrowserByIdent(BrowserInstaller.OneIdent), lLoaded.Rules[2].Browser);
        }

        [Fact]
        public void OpenURLPutsTheURLInPlaceOfPercentOne()
        {
            string lOutput = Path.Combine(FFolder, "opened.txt");
            Browser lBrowser = new Browser();
            // An unquoted command: the executable ends at the first space.
            lBrowser.UrlCommandLine = "/bin/sh -c 'echo \"$0\" > " + lOutput + "' \"%1\"";

            // The quotes in the URL are expected to reach the command percent-encoded as %22, so
            // they don't end the quoted "%1".
            lBrowser.OpenURL("https://example.org/?q=\"x\"");

            // The command runs in its own process, so the test polls up to 100 times at 50 ms,
            // about five seconds, until the file holds a full line ending in echo's newline.
            for (int i = 0; (i < 100) && !(File.Exists(lOutput) && File.ReadAllText(lOutput).EndsWith("\n")); i++)
            {
                Thread.Sleep(50);
            }
            // sh gets the URL as $0, the first argument after the -c script, and echo writes it
            // followed by a newline.
            Assert.Equal("https://example.org/?q=%22x%22\n", File.ReadAllText(lOutput));
        }

        [Fact]
        public void AppSettingsComeBackFromTheirFile()
        {
            string lFileName = Path.Combine(FFolder, "Settings.xml");
            AppSettings lSettings = new AppSettings();
            lSettings.Language = "de";
            lSettings.DefaultBrowserIdent = BrowserInstaller.OneIdent;
            lSettings.Save(lFileName);

            AppSettings lLoaded = new AppSettings();
            lLoaded.Load(lFileName);
            Assert.Equal("de", lLoaded.Language);
            Assert.Equal(BrowserInstaller.OneIdent, lLoaded.DefaultBrowserIdent);

            // With no file, Load leaves each property at its initial value, which the test expects
            // to be empty.
            AppSettings lMissing = new AppSettings();
            lMissing.Load(Path.Combine(FFolder, "none.xml"));
            Assert.Equal("", lMissing.Language);
            Assert.Equal("", lMissing.DefaultBrowserIdent);
        }

        /// <summary>
        /// Runs the processor as Windows does, with its application data under aConfigHome, and
        /// returns what it and the browser it started printed.
        /// </summary>
        private static string RunProcessor(string aConfigHome, string aURL)
        {
            // mono runs the processor's assembly, with the URL as the single quoted argument that
            // Program.Main reads as args[0].
            ProcessStartInfo lInfo = new ProcessStartInfo("mono", "\"" + StubPath(Engine.ProcessorName) + "\" \"" + aURL + "\"");
            lInfo.UseShellExecute = false;
            lInfo.RedirectStandardOutput = true;
            // Under Mono, ApplicationData follows XDG_CONFIG_HOME, so the processor looks for its
            // files in aConfigHome joined with Engine.Ident, the application name Program.Main
            // sets.
            lInfo.EnvironmentVariables["XDG_CONFIG_HOME"] = aConfigHome;
            using (Process lProcess = Process.Start(lInfo))
            {
                // The pipe closes once the browser, which inherits it, has ended too.
                string lOutput = lProcess.StandardOutput.ReadToEnd();
                lProcess.WaitForExit();
                Assert.Equal(0, lProcess.ExitCode);
                return lOutput;
            }
        }

        [Fact]
        public void ProcessorOpensTheURLInTheRulesBrowserElseThePreferredOne()
        {
            string lFolder = Path.Combine(FFolder, Engine.Ident);
            Engine lEngine = new Engine();
            lEngine.Rules.Add(Rule("*.example.org/*", false, lEngine.GetBrowserByIdent(BrowserInstaller.OneIdent)));
            // Only the rules file is written at first; with no Settings.xml the preferred browser
            // ident stays unset.
            lEngine.SaveToFile(Path.Combine(lFolder, Engine.DataFilename));

            // The rule sends example.org to browser one, which prints its name and the URL it got.
            Assert.Equal("browser-one: https://www.example.org/a\n", RunProcessor(FFolder, "https://www.example.org/a"));
            // No rule matches and no preferred browser is set, so the system default, browser two,
            // opens the URL.
            Assert.Equal("browser-two: https://example.net/\n", RunProcessor(FFolder, "https://example.net/"));

            AppSettings lSettings = new AppSettings();
            lSettings.DefaultBrowserIdent = BrowserInstaller.OneIdent;
            // Now a preferred browser exists, and it comes before the system default for URLs no
            // rule matches.
            lSettings.Save(Path.Combine(lFolder, LanmeVo.BrowserSwitcher.HttpProcessor.Program.SettingsFilename));
            Assert.Equal("browser-one: https://example.net/\n", RunProcessor(FFolder, "https://example.net/"));
        }
    }
}
