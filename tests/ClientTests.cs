/*
 * Exercises the logging singleton, the ini reader, the main window's registry and cross-thread
 * status feed, the scan-options files and the top-most message box. The logger tests share one
 * singleton and one ini file beside the test assembly. Each test rewrites that ini and calls
 * Initialize. Dispose puts the captured original back and resets the settings a test may have
 * changed, so every test starts from the shipped configuration. The window tests drive real forms,
 * so they need a desktop session, and they write to the current user's registry.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DaldeRex;
using Microsoft.Win32;
using TSscan_Client;
using Xunit;

namespace BelreTo.Tests
{
    public class ZalvaTraTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test writes into its own uniquely
        /// named temp folder, which Dispose deletes with its contents.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly string iniPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tw2016log.ini");
        private readonly string shippedIni;
        private readonly ZalvaTra log = ZalvaTra.Instance;

        public ZalvaTraTests()
        {
            Directory.CreateDirectory(folder);
            // The ini is read before any test touches it so Dispose can restore it; the
            // constructor throws if no ini ships beside the assembly.
            shippedIni = File.ReadAllText(iniPath);
        }

        public void Dispose()
        {
            File.WriteAllText(iniPath, shippedIni);
            // These settings are cleared by hand before the restored ini is re-read, as the first
            // test also does before reconfiguring, so values a test set cannot leak into the next
            // test.
            log.Settings.IsDebug = false;
            log.Settings.IncludedModules = null;
            log.Settings.ExcludedModules = null;
            log.Settings.LogFolder = "";
            log.Settings.LogFileName = "";
            log.Initialize();
            Directory.Delete(folder, true);
        }

        private void Configure(string settings)
        {
            // Every configuration enables logging, points at the test folder and names the files
            // "scan". The extra lines follow in the same [Log] section, and Initialize re-reads
            // the whole file.
            File.WriteAllText(iniPath, "[Log]\r\nEnabled=True\r\nFolder=" + folder + "\r\nFileName=scan\r\n" + settings);
            log.Initialize();
        }

        private string[] Lines(string file)
        {
            string path = Path.Combine(folder, file);
            // A file that was never created counts as zero lines, so the Single and Length
            // assertions fail on the count rather than with a missing-file exception.
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        [Fact]
        public void ReadsItsIniAndFiltersByLevelAndModule()
        {
            // "Scanner" must match the module "scanner", and the exclusion "UI" must override the
            // inclusion "ui". The test therefore expects module matching to ignore case and
            // exclusion to win over inclusion.
            Configure("Level=MEDIUM\r\nMaxFileNumber=1\r\nShowThreadInfo=True\r\nIncludedModules=Scanner,ui\r\nExcludedModules=UI\r\n");
            Assert.Equal(LogLevel.MEDIUM, log.Settings.LogLevel);
            Assert.Equal(folder, log.Settings.LogFolder);
            Assert.True(log.Settings.IsLoggingEnabled);

            // Of the four writes only the first passes: the second is below MEDIUM, the third is
            // excluded, and the fourth is not in the included list. The final true sends each
            // write to the debug file.
            log.Write("kept", "scanner", LogLevel.ERROR, true);
            log.Write("too low", "scanner", LogLevel.INFO, true);
            log.Write("excluded", "ui", LogLevel.ERROR, true);
            log.Write("not included", "network", LogLevel.ERROR, true);
            // With MaxFileNumber=1 the file name carries no index, unlike the "scan-0" and
            // "scan-1" names in the rotation test.
            string line = Lines("scan.dbg.log").Single();
            Assert.Contains("[ERROR]", line);
            // The line carries the level, the process id in brackets, the module, an arrow and the
            // message. It also has a thread suffix because ShowThreadInfo is on.
            Assert.Contains("[" + System.Diagnostics.Process.GetCurrentProcess().Id + "]", line);
            Assert.Contains("[scanner] -> kept [thread= ", line);

            log.Settings.IncludedModules = null;
            log.Settings.ExcludedModules = null;
            // With no module lists, every module passes the filter.
            Configure("Level=INFO\r\nMaxFileNumber=1\r\n");
            log.Write("any module", "network", LogLevel.INFO, true);
            Assert.Contains("[network] -> any module", Lines("scan.dbg.log").Last());

            // Disabling logging must stop writes entirely, so the count stays at the two earlier
            // lines.
            File.WriteAllText(iniPath, "[Log]\r\nEnabled=False\r\nFolder=" + folder + "\r\n");
            log.Initialize();
            log.Write("disabled", "network", LogLevel.ERROR, true);
            Assert.Equal(2, Lines("scan.dbg.log").Length);
        }

        [Fact]
        public void FindsItsIniThroughTheRegistryWhenNoneIsBesideIt()
        {
            string ini = Path.Combine(folder, "elsewhere.ini");
            File.WriteAllText(ini, "[Log]\r\nEnabled=True\r\nLevel=ERROR\r\n");
            // Deleting the ini beside the assembly forces the lookup to go through the registry
            // value; Dispose writes the shipped file back.
            File.Delete(iniPath);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\QuaroRio\\Tests"))
            {
                key.SetValue("LogSettings", ini);
            }
            try
            {
                // Assigning the location is enough for Settings to reflect the ini it names; no
                // Initialize call follows.
                log.RegistryKeyToSettingsPath = new RegistryLocation(RegistryHive.CurrentUser, "Software\\QuaroRio\\Tests", "LogSettings");
                Assert.Equal(LogLevel.ERROR, log.Settings.LogLevel);
            }
            finally
            {
                // This is cleared in finally so that later tests read the ini beside the assembly
                // again, even if the assertion fails.
                log.RegistryKeyToSettingsPath = null;
                Registry.CurrentUser.DeleteSubKey("Software\\QuaroRio\\Tests");
            }
        }

        [Fact]
        public void EncryptsNonDebugLinesWithoutAValidKey()
        {
            // The key file does not exist, so the settings report no valid key, yet non-debug
            // writes still go to scan.log in encrypted form.
            Configure("Level=INFO\r\nMaxFileNumber=1\r\nPrivateKeyLocation=" + Path.Combine(folder, "missing.xml") + "\r\n");
            Assert.False(log.Settings.IsValidKey);
            log.Write("secret scan", "scanner", LogLevel.ERROR);
            log.Debug("plain scan");
            string encrypted = Lines("scan.log").Single();
            Assert.DoesNotContain("secret", encrypted);
            // Each encrypted line is the Base64 of one 640-byte block (5120 / 8), and the plain
            // text must not show through.
            Assert.Equal(5120 / 8, Convert.FromBase64String(encrypted).Length);
            Assert.Contains("-> plain scan", Lines("scan.dbg.log").Single());
            // A 650-character message spans several blocks. It adds four lines to the one already
            // there, making five, and each line is again 640 bytes.
            log.Write(new string('s', 650), "scanner", LogLevel.ERROR);
            Assert.Equal(5, Lines("scan.log").Length);
            Assert.All(Lines("scan.log"), l => Assert.Equal(5120 / 8, Convert.FromBase64String(l).Length));

            // In debug mode the system information goes to the debug file only, so scan.log keeps
            // its five lines.
            log.Settings.IsDebug = true;
            log.WriteSystemInfo(LogLevel.ERROR);
            Assert.Contains(Lines("scan.dbg.log"), l => l.Contains("OSVersion="));
            Assert.Equal(5, Lines("scan.log").Length);
        }

        [Fact]
        public void RotatesFilesBySizeAndNumber()
        {
            // MaxFileSize=1 counts in megabytes here. A file of 1048576 bytes is full, so the next
            // debug line moves on to scan-1.
            Configure("Level=INFO\r\nMaxFileNumber=2\r\nMaxFileSize=1\r\n");
            string first = Path.Combine(folder, "scan-0.dbg.log"), second = Path.Combine(folder, "scan-1.dbg.log");
            File.WriteAllText(first, new string('x', 1048576));
            log.Debug("to the second file");
            Assert.Contains("to the second file", File.ReadAllText(second));

            File.AppendAllText(second, new string('x', 1048576));
            // With both files full, the older last-write time marks scan-0 as the one to reuse. It
            // is truncated and rewritten, so it ends under 1000 bytes.
            File.SetLastWriteTime(first, DateTime.Now.AddHours(-1));
            log.Debug("replaces the oldest");
            Assert.Contains("replaces the oldest", File.ReadAllText(first));
            Assert.True(new FileInfo(first).Length < 1000);

            // With a single file allowed there is nothing to rotate to, so a full file is emptied
            // and the new line becomes its only content.
            Configure("Level=INFO\r\nMaxFileNumber=1\r\nMaxFileSize=1\r\n");
            string single = Path.Combine(folder, "scan.dbg.log");
            File.WriteAllText(single, new string('x', 1048576));
            log.Debug("emptied first");
            Assert.Contains("emptied first", Lines("scan.dbg.log").Single());
        }
    }

    public class IniFileTests
    {
        [Fact]
        public void ReadsAndWritesValues()
        {
            string path = Images.TempFile(".ini");
            File.WriteAllText(path, "[Scanner]\r\nName=Flatbed\r\n");
            // The path is handed over with backslashes only.
            IniFile ini = new IniFile(path.Replace('/', '\\'));
            Assert.Equal("Flatbed", ini.IniReadValue("Scanner", "Name"));
            // A missing key yields the supplied default.
            Assert.Equal("fallback", ini.IniReadValue("Scanner", "Missing", "fallback"));
            ini.IniWriteValue("Scanner", "Name", "Sheetfed");
            Assert.Equal("Sheetfed", ini.IniReadValue("Scanner", "Name"));
            File.Delete(path);
        }
    }

    public class MainWindowTests
    {
        private const string ProgressKey = "Software\\QuaroRio\\TSScan\\TwainProgress";

        [Fact]
        public void RegistryProgressAndMessagesReachTheMainWindow()
        {
            // A stale progress value from an earlier run is removed before the form starts
            // watching the key.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ProgressKey))
            {
                key.DeleteValue("progress", false);
            }
            frmMain form = new frmMain();
            form.Show();
            Application.DoEvents();
            Label status = Ui.Get<Label>(form, "lblStatus");

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ProgressKey, true))
            {
                // The form is expected to show this value in its status label and then delete it
                // from the registry.
                key.SetValue("progress", "42");
            }
            Assert.True(Ui.Pump(() => status.Text == "Scanning progress: 42"));
            Assert.True(Ui.Pump(() =>
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ProgressKey)) return key.GetValue("progress") == null;
            }));

            // Sending from a worker thread checks that the status update reaches the label on the
            // form's own thread.
            Thread sender = new Thread(() => frmMain.communication("Scanner ready"));
            sender.Start();
            sender.Join();
            Assert.True(Ui.Pump(() => status.Text == "Scanner ready"));
            form.Close();
            // Once the form is closed, the static sender must not throw.
            frmMain.communication("after close");
            Application.DoEvents();
        }
    }

    public class ScanOptionsTests
    {
        [Fact]
        public void WritesScanOptionsAndReadsAndWritesScannersIni()
        {
            // The returned folder has file names appended directly, so it must end with a
            // separator.
            string folder = Functions.profilelocation("");
            frmMain form = new frmMain();
            form.Show();

            threadexchange.scanner = "Flatbed";
            threadexchange.resolution = "300";
            threadexchange.settopmost = "True";
            new ScanOptions().WriteOptions();
            byte[] bytes = File.ReadAllBytes(folder + "ScanOptions.ini");
            // FF FE is the UTF-16 little-endian byte order mark, so the rest is decoded as Unicode
            // after those two bytes are skipped.
            Assert.Equal(new byte[] { 0xFF, 0xFE }, bytes.Take(2));
            string text = Encoding.Unicode.GetString(bytes, 2, bytes.Length - 2).Replace(Environment.NewLine, "\n");
            // Keys come out in a fixed order: adf (empty) and scan first, settopmost last, with
            // quality defaulting to 60.
            Assert.StartsWith("[scanoptions]\nadf=\nscan=true\n", text);
            Assert.Contains("\nresolution=300\nscanner=Flatbed\n", text);
            Assert.Contains("\nquality=60\n", text);
            Assert.EndsWith("settopmost=True\n", text);
            // "True" also sets the static flag and brings the open form to the top.
            Assert.True(frmMain.settopmost);
            Assert.True(Ui.Pump(() => form.TopMost));
            // An empty value leaves the flag as it was; clearing the static flag directly takes
            // the form off the top.
            threadexchange.settopmost = "";
            new ScanOptions().WriteOptions();
            Assert.True(frmMain.settopmost);
            frmMain.settopmost = false;
            Assert.True(Ui.Pump(() => !form.TopMost));
            form.Close();

            string scanners = folder + "Scanners.ini";
            File.WriteAllText(scanners, "[SelectedScanner]\r\npagesizes=A4,Letter\r\nresolutions=150,300\r\n");
            ScanOptions options = new ScanOptions();
            // Both lists are read from the [SelectedScanner] section.
            Assert.Equal("A4,Letter", options.ReadPageSize());
            Assert.Equal("150,300", options.ReadResolutions());
            options.WriteSelectedScanner("Sheetfed");
            Assert.Equal("Sheetfed", new IniFile(scanners).IniReadValue("SelectedScanner", "scanner"));
            File.Delete(scanners);
            // Once the file is gone, the page sizes read back as an empty string.
            Assert.Equal("", options.ReadPageSize());
        }
    }

    public class TopMostMessageBoxTests
    {
        [Fact]
        public void ShowsInFrontOfOtherWindows()
        {
            bool ownerTopMost = false;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            // Show blocks in a modal loop, so the timer keeps ticking while the box is up. The
            // first tick that finds a visible owned form with a button records the owner's TopMost
            // and clicks that button.
            timer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Owner != null && f.Controls.OfType<Button>().Any());
                if (box == null) return;
                timer.Stop();
                ownerTopMost = box.Owner.TopMost;
                box.Controls.OfType<Button>().First().PerformClick();
            };
            timer.Start();
            Assert.Equal(DialogResult.OK, TopMostMessageBox.Show("Scanner not found", "Scan"));
            Assert.True(ownerTopMost);
            timer.Dispose();
        }
    }
}
