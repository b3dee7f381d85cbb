/*
 * A process-wide file logger reached through Instance. Construction loads settings from an INI
 * file, and each Write passes a message through the enabled flag, the level and the module
 * filters, picks a log file by the rotation rules, formats a line and appends it. Unless the
 * message is a debug one, or a private key found on the machine decrypts a test string, each line
 * is RSA-encrypted with the embedded public key and written as base64. One static lock guards both
 * creating the instance and every write, so lines from different threads of this process are
 * written one at a time.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace DaldeRex
{
    /// <summary>
    /// Write drops messages below the configured level, so these numbers set the order. With Level
    /// MEDIUM, INFO (1) is dropped while MEDIUM and ERROR pass. UNKNOWN (4), which any unrecognised
    /// Level text maps to, lets only UNKNOWN messages through.
    /// </summary>
    enum LogLevel { INFO = 1, MEDIUM = 2, ERROR = 3, UNKNOWN = 4}
    internal class ZalvaTra
    
    {
        private static ZalvaTra _instance = null;
        /// <summary>
        /// An optional registry value naming an INI path; it is the last place GetSettingsFilePath
        /// looks, and it is null until set.
        /// </summary>
        private RegistryLocation _RegistryKeyToSettingsPath;

        internal Settings Settings { get { return _Settings; } }

        internal RegistryLocation RegistryKeyToSettingsPath
        {
            get { return _RegistryKeyToSettingsPath; }
            // Setting it reloads the configuration at once so that the registry path is taken into
            // account; keys the INI doesn't name keep the values already in Settings.
            set { _RegistryKeyToSettingsPath = value; Initialize(); }
        }

        public static ZalvaTra Instance
        {
            get
            {
                // Creation happens under the write lock, so two threads arriving here first still
                // get a single instance.
                lock (logWriteLock)
                {
                    if (_instance == null)
                    {
                        _instance = new ZalvaTra();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Gathers diagnostic lines about the assembly, process, user, runtime and selected
        /// environment variables. A failure at any point adds a Problem line, and the method
        /// returns what was gathered so far instead of throwing.
        /// </summary>
        public static List<string> GetSystemInfo()
        {
            var infoLines = new List<string>();
            try
            {
                var asm = Assembly.GetExecutingAssembly();
                var asmName = asm.GetName();
                var fileVersionInfo = FileVersionInfo.GetVersionInfo(asm.Location);
                infoLines.Add(string.Format("Assembly full name={0}", asm.FullName));

                infoLines.Add(string.Format("Program version={0}", fileVersionInfo.ProductVersion));

                infoLines.Add(string.Format("commandLine= {0}", Environment.CommandLine));

                infoLines.Add(string.Format("currentDirectory={0}", Environment.CurrentDirectory));

                infoLines.Add(string.Format("OSVersion={0}", Environment.OSVersion));

                infoLines.Add(string.Format("User running the process={0}",
                    WindowsIdentity.GetCurrent().Name));

                infoLines.Add(string.Format("Environment.UserName ={0}", Environment.UserName));

                infoLines.Add(string.Format("Environment.UserDomainName={0}", Environment.UserDomainName));

                infoLines.Add(string.Format("Current process is running in user interactive mode={0}", Environment.UserInteractive));

                infoLines.Add(string.Format("Environment.NET version major={0} minor={1}",
                    Environment.Version.Major, Environment.Version.Minor));

                infoLines.Add(string.Format("Assembly.ImageRuntimeVersion = " + asm.ImageRuntimeVersion));
                // A pointer size of 4 bytes means a 32-bit process.
                infoLines.Add(string.Format("Is running app 32 bit={0}", IntPtr.Size == 4));
                infoLines.Add(string.Format("Assembly.ProcessorArchitecture = " + asmName.ProcessorArchitecture));

                try
                {
                    foreach (Assembly assm in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        AssemblyName loadedAsmName = assm.GetName();
                        // Only the first loaded assembly whose name starts with System is
                        // reported, in the order GetAssemblies returns them.
                        if (loadedAsmName.Name.StartsWith("System"))
                        {
                            infoLines.Add(string.Format("AppDomain.CurrentDomain .NET version = " + loadedAsmName.Version));
                            break;
                        }
                    }
                }
                catch (Exception exception)
                {
                    infoLines.Add("Problem reading AppDomain.CurrentDomain .NET version. Error = " + exception.Message);
                }

                IDictionary environmentVariables = Environment.GetEnvironmentVariables();
                // Keys are compared exactly and case-sensitively, and the lines come out in the
                // environment block's enumeration order, not in this list's order.
                var systemInfoKeywords = new List<string>() { "ProgramFiles(x86)", "ProgramW6432", "ProgramFiles", "PROCESSOR_ARCHITECTURE", "PROCESSOR_IDENTIFIER" };
                foreach (DictionaryEntry de in environmentVariables)
                {
                    if (systemInfoKeywords.Contains(de.Key.ToString()))
                    {
                        infoLines.Add(string.Format("{0}={1}", de.Key, de.Value));
                    }
                }
            }
            catch (Exception ex)
            {
                infoLines.Add("Problem reading GetSystemInfo. Error = " + ex.Message);
            }

            return infoLines;
        }

        /// <summary>
        /// The start and end markers are always written at INFO and the gathered lines at the given
        /// level, so with Level above INFO only the lines can appear.
        /// </summary>
        public void WriteSystemInfo(LogLevel selectedLogLevel)
        {
            Instance.Write("Helper.WriteSystemInfo start", LogLevel.INFO);
            foreach (var systemInfoLine in GetSystemInfo())
            {
                Instance.Write(systemInfoLine, selectedLogLevel);
            }

            Instance.Write("Helper.WriteSystemInfo end", LogLevel.INFO);
        }
        /// <summary>
        /// One Settings object lives for the whole process; each reload overwrites its fields and
        /// uses their current values as defaults.
        /// </summary>
        private Settings _Settings = new Settings();
        /// <summary>
        /// The module passed by the Write and Debug overloads that don't take one; it stays empty
        /// until Module is set.
        /// </summary>
        private string _CurrentModule = "";
        #region object lock
        private static object logWriteLock = new object(); 
        #endregion
        /// <summary>
        /// The constructor is private, so Instance is the only way to create the logger.
        /// </summary>
        private ZalvaTra()
        {
            Initialize();
        }
        /// <summary>
        /// Public and repeatable: each call reads the INI again, any failure is swallowed, and the
        /// previous settings stay.
        /// </summary>
        public void Initialize()
        {
            try
            {
                LoadConfiguration();
            }
            catch (Exception ex)
            {
            }
        }
        private string ThisAssemblyDirectory
        {
            get
            {
                // CodeBase is a file URI, and its path is unescaped (for example %20 becomes a
                // space) before the directory is taken.
                UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
            }
        }
        private string GetSettingsFilePath()
        {
            // The search order is the executable's path plus .ini (scan.exe gives scan.exe.ini),
            // then tw2016log.ini beside this assembly, then the registry path. If none of them
            // exists, this default in the application base directory is returned anyway, and
            // LoadConfiguration then skips loading.
            string defaultIniPath = AppDomain.CurrentDomain.BaseDirectory + "tw2016log.ini";
            string customIniPath = Process.GetCurrentProcess().MainModule.FileName + ".ini";
            string tw2016LogDllPath = ThisAssemblyDirectory + @"\tw2016log.ini";
            string customIniPathFromRegistry = GetSettingFilePathFromRegistry();
            if (File.Exists(customIniPath))
                defaultIniPath = customIniPath;
            else if (File.Exists(tw2016LogDllPath))
                defaultIniPath = tw2016LogDllPath;
            else if (File.Exists(customIniPathFromRegistry))
                defaultIniPath = customIniPathFromRegistry;

            return defaultIniPath;
        }

        private string GetSettingFilePathFromRegistry()
        {
            // Any exception, an unset location, a hive other than CurrentUser or LocalMachine, or
            // a value that isn't a string yields an empty or null path, which File.Exists rejects.
            string path = "";
            RegistryKey key = null;
            try
            {
                if (RegistryKeyToSettingsPath == null) return path;
                switch (RegistryKeyToSettingsPath.Hive)
                {
                    case RegistryHive.CurrentUser:
                        key = Registry.CurrentUser.OpenSubKey(RegistryKeyToSettingsPath.Path, false);
                        break;
                    case RegistryHive.LocalMachine:
                        key = Registry.LocalMachine.OpenSubKey(RegistryKeyToSettingsPath.Path, false);
                        break;
                }
                if (key != null)
                {
                    // reading the value
                    object value = key.GetValue(RegistryKeyToSettingsPath.Value);
                    if (value != null)
                    {
                        path = value as string;
                    }
                    key.Close();
                }
            }
            catch (Exception ex)
            {
            }
            return path;
        }

        private void LoadConfiguration()
        {
            try
            {
                // Every key falls back to the value already in Settings, so a missing key keeps
                // either the built-in default or the last loaded value.
                string path2ini = GetSettingsFilePath();
                if (File.Exists(path2ini))
                {
                    IniFile ini = new IniFile(path2ini);
                    _Settings.IncludedModules = ini.IniReadValue("Log", "IncludedModules", _Settings.IncludedModules);
                    _Settings.ExcludedModules = ini.IniReadValue("Log", "ExcludedModules", _Settings.ExcludedModules);
                    _Settings.LogFileName = ini.IniReadValue("Log", "FileName", _Settings.LogFileName);
                    _Settings.LogFolder = ini.IniReadValue("Log", "Folder", _Settings.LogFolder);
                    // A number or boolean that doesn't parse throws, and the catch below ends the
                    // load at that point: keys read before it keep their new values, while later
                    // keys and the key check are skipped.
                    _Settings.MaxFileNumber = int.Parse(ini.IniReadValue("Log", "MaxFileNumber", _Settings.MaxFileNumber + ""));
                    _Settings.MaxFileSize = int.Parse(ini.IniReadValue("Log", "MaxFileSize", _Settings.MaxFileSize + ""));
                    _Settings.ShowThreadInfo = bool.Parse(ini.IniReadValue("Log", "ShowThreadInfo", _Settings.ShowThreadInfo.ToString()));
                    _Settings.ShowInConsoleProp = bool.Parse(ini.IniReadValue("Log", "ShowInConsole", _Settings.ShowInConsoleProp.ToString()));
                    _Settings.LogLevel = LogLevelFromString(ini.IniReadValue("Log", "Level", LogLevelToString(_Settings.LogLevel)));
                    _Settings.PrivateKeyLocationProp = ini.IniReadValue("Log", "PrivateKeyLocation", _Settings.PrivateKeyLocationProp);
                    // Unlike the other keys, Enabled defaults to False on every load, so an INI
                    // without it turns logging off.
                    _Settings.IsLoggingEnabled = bool.Parse(ini.IniReadValue("Log", "Enabled", "False"));
                    // Variables are expanded only after reading, so the INI can hold values such
                    // as %TEMP%\logs.
                    _Settings.LogFolder = CheckEnvironmentVariables(_Settings.LogFolder);
                    _Settings.LogFileName = CheckEnvironmentVariables(_Settings.LogFileName);
                    // The cap is applied after both limits are read, since it depends on their
                    // product.
                    CheckLogsMaxSize();
                }
                // This runs whether or not an INI was found, so a key named by the
                // PrivateKeyLocation environment variable still counts.
                _Settings.IsValidKey = CheckPrivateKeyValidity();

            }
            catch (Exception)
            {
            }

        }

        private bool CheckPrivateKeyValidity()
        {
            bool result = false;
            string path2Key = string.Empty;
            // The INI's PrivateKeyLocation wins over the environment variable of the same name;
            // with neither, the path stays empty.
            if (!string.IsNullOrEmpty(_Settings.PrivateKeyLocationProp))
            {
                path2Key = _Settings.PrivateKeyLocationProp;
            }
            else if (Environment.GetEnvironmentVariable("PrivateKeyLocation") != null)
            {
                path2Key = Environment.GetEnvironmentVariable("PrivateKeyLocation");
            }
            var test = "test";
            // The round trip gives back "test" only with a private key file that matches the
            // embedded public key. Decrypt returns its input unchanged when the file is missing or
            // decryption fails, and base64 ciphertext never equals "test".
            if (Decrypt(Encrypt(test), path2Key) == test)
                result = true;
            else
                result = false;
            return result;
        }

        private void CheckLogsMaxSize()//limit total size of the log files to 2000 MB.
        {
            // Worked numbers: 5 files of 500 MB make 2500, which is over the cap, so each file
            // gets 2000 / 5 = 400 MB; 3 files of 1000 MB get 666 MB by integer division; zero or
            // negative values skip the cap. With both values positive, the cap also keeps
            // MaxFileSize * 1048576 in GetLogFileName inside int range: 2000 * 1048576 =
            // 2097152000.
            if (_Settings.MaxFileNumber > 0 && _Settings.MaxFileSize > 0 && (_Settings.MaxFileNumber * _Settings.MaxFileSize) > 2000)
            {
                if (_Settings.MaxFileNumber == 1)
                {
                    _Settings.MaxFileSize = 2000;
                    return;
                }
                var newMaxSize = ((2000) / _Settings.MaxFileNumber);
                _Settings.MaxFileSize = newMaxSize;
            }
        }

        private string CheckEnvironmentVariables(string logFileName)
        {
            string result = logFileName;
            try
            {
                // Each %NAME% run is looked up without its percent signs and replaced, so
                // %TEMP%\logs becomes the TEMP folder followed by \logs. An unknown name is
                // replaced by nothing, because a null replacement removes the match.
                Regex regex = new Regex(@"(%[^%]+%)+", RegexOptions.IgnoreCase);
                for (Match m = regex.Match(logFileName); m.Success; m = m.NextMatch())
                {
                    string environmentVariable = Environment.GetEnvironmentVariable(m.Value.Replace("%", ""));
                    result = result.Replace(m.Value, environmentVariable);
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "info" or a typo becomes UNKNOWN.
        /// </summary>
        private LogLevel LogLevelFromString(string sLogLevel)
        {
            switch (sLogLevel)
            {
                case "INFO":
                    return LogLevel.INFO;
                case "MEDIUM":
                    return LogLevel.MEDIUM;
                case "ERROR":
                    return LogLevel.ERROR;
                default:
                    return LogLevel.UNKNOWN;
            }
        }
        private string LogLevelToString(LogLevel LogLevel)
        {
            switch (LogLevel)
            {
                case LogLevel.INFO:
                    return "INFO";
                case LogLevel.MEDIUM:
                    return "MEDIUM";
                case LogLevel.ERROR:
                    return "ERROR";
                default:
                    return "UNKNOWN";
            }
        }
        private static string Encrypt(string toEncrypt)
        {
            // one block of the 5120-bit key holds 598 bytes at most, 199 characters: a longer line goes in blocks, one a line
            if (toEncrypt.Length > 199)
                return Encrypt(toEncrypt.Substring(0, 199)) + Environment.NewLine + Encrypt(toEncrypt.Substring(199));

            string publicKeyxml = @"<RSAKeyValue><Modulus>4P7ckXZ5aL9rNocH2K62nR9aDVTipkhZu3WpvsiDSji3NaASWCx03Et5Peu16rNDWKZ4VRWyoEAFSppqhgtOHXL3NTWgeMuznyF2j+PITcZMHMHMtrfkOLt+u7zhP5gHAdOa/LtkqzA03DgVyFRFcIJLo7s10faIy1fUI5HoeFg9mw3JmmH5X0jkOOlB6dCuNjI28azm2VnZJkkVaJHB3gtL6xCpXrENJu1rjGofbiAMutMx4FIXVa9lOznPBi4xD3NUZeJXiakhKdpVo6vI34CHgV4D/VTIJwa0Q4I1jlg7+3zH9aqrpnku6+0nlSQmATWN61Oz3IykK7rbWUZsGQiYg7MfLbmnC6z1VnniIdXjNLkq0d/tSDiMkeEc64rG6ISLSchSDrYEY8TH4pd2+6Jj+4ZGSboSpmHzPBtAcHoLoMucI3HS14u9YE3fG3R4bs0tU2MGaGasdb9jkWDECxjkGfpRdkJlrKL3i7ygpFxf4vpppkzv9tWs6Y4w87qSUNIY+1jVW7/mGVYDHVhcYvD2f2AEgY6aArc0iDyEvo8NqgeA+zZWSWjDedAcdmYwSlE1Az1/lPaQFbaBrLKdcQjaDvTmphX7dxv65ypyYDu0KG4REN6Hwn0a6Bs+7dCC6qw/DDu3b8alcgJlybXnv2bxsLG5o12kmtN+eEPef2aKuoIZoa5ixnw+Bgx+FsQDphOYFp8enNVLTjsrp6Vy3edFKTcFSkOFiLryBSYbE9uutjvp2sgN/80PIgk1oAuf65Yo+zb157Db2SsU4Tp+qW3LFa1sRpBZAxNvKs+uxupQxKYGEviQkNJ64m70lkupoq6ed0fJlfxmcRdvPLwfCQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
            // The UTF-8 bytes are encrypted with OAEP padding (the true argument), which is
            // randomised, so the same line gives different ciphertext each time. A 450-character
            // line goes out as 199 + 199 + 52 characters: three base64 lines joined by NewLine.
            var bytesToEncrypt = System.Text.Encoding.UTF8.GetBytes(toEncrypt);

            using (var rsa = new RSACryptoServiceProvider(5120))
            {
                try
                {
                    // server only knows the public key, and uses that to encrypt
                    rsa.FromXmlString(publicKeyxml);
                    return Convert.ToBase64String(rsa.Encrypt(bytesToEncrypt, true));
                }
                finally
                {
                    // Keeps the imported key from being stored in the machine's key container when
                    // the provider is disposed.
                    rsa.PersistKeyInCsp = false;
                }
            }
        }

        private static string Decrypt(string cipherString, string privateKeyLocation)
        {
            // With no key file, or on any failure below, the input comes back unchanged;
            // CheckPrivateKeyValidity relies on that.
            if (!File.Exists(privateKeyLocation)) return cipherString;
            string privateKeyxml = File.ReadAllText(privateKeyLocation);
            using (var rsa = new RSACryptoServiceProvider(5120))
            {
                try
                {
                    // server decrypts using only the private key
                    rsa.FromXmlString(privateKeyxml);
                    var bytes = Convert.FromBase64String(cipherString);
                    var decryptedBytes = rsa.Decrypt(bytes, true);
                    var decryptedString = Encoding.UTF8.GetString(decryptedBytes);
                    return decryptedString;
                }
                catch (Exception)
                {
                    return cipherString;
                }
                finally
                {
                    rsa.PersistKeyInCsp = false;
                }
            }
        }

        /// <summary>
        /// Debug messages go to the .dbg.log file and are never encrypted.
        /// </summary>
        public void Debug(string message, LogLevel logLevel = LogLevel.INFO, bool isDebug = true)
        {
            Write(message, _CurrentModule, logLevel, isDebug);
        }
        /// <summary>
        /// Uses the shared Module as the module name.
        /// </summary>
        public void Write(string message, LogLevel logLevel = LogLevel.INFO)
        {
            Write(message, _CurrentModule, logLevel);
        }

        public void Write(string message, string module, LogLevel logLevel = LogLevel.INFO, bool isDebug = false)
        {
            StreamWriter outF = null;
            // The whole write, including choosing and rotating the file, runs under the lock, so
            // threads of this process never interleave lines or race on rotation.
            lock (logWriteLock)
            {
                try
                {
                    // The filters run in order: enabled flag, level, inclusion list, then
                    // exclusion list, so a module named in both lists is dropped.
                    if (!_Settings.IsLoggingEnabled)
                        return;
                    if (logLevel < _Settings.LogLevel)
                        return;
                    if (!IsModuleIncluded(module))
                        return;
                    if (IsModuleExcluded(module))
                        return;
                    DateTime dateIs = System.DateTime.Now;
                    string fileName = "";
                    // Settings.IsDebug turns every message into a debug one.
                    if (_Settings.IsDebug || isDebug)
                    {
                        fileName = GetLogFileName(true);
                    }
                    else
                    {
                        fileName = GetLogFileName();
                    }

                    // File.Create returns an open stream, which is closed at once so that
                    // AppendText can open the file.
                    if (!File.Exists(fileName))
                        File.Create(fileName).Close();

                    outF = File.AppendText(fileName);
                    // The value is left-aligned in 8 characters: "[INFO]" gets two trailing
                    // spaces, and "[MEDIUM]" fills the width exactly.
                    string severity = string.Format("{0,-8}", "[" + LogLevelToString(logLevel) + "]");
                    var sProcessID = string.Format("{0,-8}", "[" + Process.GetCurrentProcess().Id + "]");
                    // A line holds day/month/year and time with ten-thousandths of a second, then
                    // the padded process id and level, the module in brackets, an arrow, the
                    // message and optional thread info.
                    var formatedMessage = dateIs.ToString("dd/MM/yyyy HH:mm:ss.ffff") + " " + sProcessID + severity +
                                             "[" + module + "] -> " + message + GetThreadInfo();

                    // Encryption applies only to normal messages on machines without a valid
                    // private key; the console gets the same text that goes to the file.
                    if (!_Settings.IsDebug && !isDebug && !_Settings.IsValidKey)
                    {
                        formatedMessage = Encrypt(formatedMessage);
                    }

                    if (_Settings.ShowInConsoleProp)
                    {
                        Console.WriteLine(formatedMessage);
                    }

                    outF.WriteLine(formatedMessage);
                    outF.Flush();
                }
                catch (Exception ex)
                {
                    // Failures are reported on the console and never reach the caller.
                    Console.WriteLine("ZalvaTra error:" + ex.Message);
                }
                finally
                {
                    try
                    {
                        if (outF != null)
                            outF.Close();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("ZalvaTra error:" + ex.Message);
                    }
                }
            }
        }

        private string GetThreadInfo()
        {
            // The thread name, empty when null, is followed directly by the managed id: an unnamed
            // thread 7 gives " [thread= 7]", and one named Worker gives " [thread= Worker7]".
            if (!_Settings.ShowThreadInfo) return "";
            string threadInfo = "thread= ";
            try
            {
                threadInfo += Thread.CurrentThread.Name;
                threadInfo += Thread.CurrentThread.ManagedThreadId;
            }
            catch (Exception ex)
            {

            }
            return " [" + threadInfo + "]";
        }

        private bool IsDirPathValid(string dirPath)
        {
            // Only blank text and an invalid root are rejected; characters after the root are left
            // to the directory calls.
            if (dirPath.Trim() == string.Empty)
                return false;

            string root;
            try
            {
                root = Path.GetPathRoot(dirPath);
            }
            catch (ArgumentException)
            {
                return false;
            }

            if (root.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                return false;

            return true;
        }

        private void CreateDirectoryRecursively(string path)
        {
            if (!IsDirPathValid(path)) return;


            try
            {
                string stepPath = "";
                // Splits on backslash and creates each missing prefix in turn, so C:\logs\app
                // gives C:\, C:\logs\ and C:\logs\app\. Failures are ignored, and
                // GetLoggerDirectory checks the result.
                string[] spPath = path.Split('\\');
                for (int i = 0; i < spPath.Length; i++)
                {
                    stepPath += spPath[i] + @"\";
                    if (!Directory.Exists(stepPath))
                        Directory.CreateDirectory(stepPath);
                }
            }
            catch (Exception e)
            {

            }
        }


        private string GetLoggerDirectory()
        {
            try
            {
                // An empty LogFolder, or one that can't be created, falls back to the application
                // base directory.
                if (_Settings.LogFolder == null || (_Settings.LogFolder.Equals("")))
                    return AppDomain.CurrentDomain.BaseDirectory;
                if (_Settings.LogFolder != null && !_Settings.LogFolder.Equals(""))
                    CreateDirectoryRecursively(_Settings.LogFolder);
                if (Directory.Exists(_Settings.LogFolder))
                    return _Settings.LogFolder;
            }
            catch (System.Exception e)
            {
            }
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        private string GetLogFileName(bool isDebug = false)
        {

            var extension = ".log";
            var logFolderDirectory = GetLoggerDirectory();
            // The default base name is the Windows account with its backslash turned into a dot,
            // so HOST\scan gives HOST.scan. LogFileName replaces it only after the path below is
            // built, so the account-name path is what comes back when MaxFileNumber is 0 or less.
            var fileName = WindowsIdentity.GetCurrent().Name;
            fileName = fileName.Replace("\\", ".");
            if (isDebug)
                extension = ".dbg.log";
            var fileToUpdate = logFolderDirectory + "\\" + fileName + "-" + 0 + extension;
            if (!string.IsNullOrEmpty(_Settings.LogFileName))
                fileName = _Settings.LogFileName;

            // Single-file mode: with at most one file and a LogFileName set, the log is
            // <LogFileName>.log (or .dbg.log), and it is emptied in place once it reaches
            // MaxFileSize MB.
            if (_Settings.MaxFileNumber <= 1 && !string.IsNullOrEmpty(_Settings.LogFileName))
            {
                fileToUpdate = logFolderDirectory + "\\" + _Settings.LogFileName + extension;
                var log = new FileInfo(fileToUpdate);
                if (File.Exists(fileToUpdate) && (ulong)log.Length >= (ulong)(_Settings.MaxFileSize * 1048576))
                {
                    try
                    {
                        File.WriteAllText(fileToUpdate, string.Empty);
                    }
                    catch (Exception ex)
                    {
                    }
                }
                return fileToUpdate;
            }
            // Rotation tries the files name-0 to name-(MaxFileNumber-1) in order and uses the
            // first one that is missing or under MaxFileSize MB. With 3 files of 10 MB, -0 full
            // and -1 missing gives -1. With all three full, the oldest by last write time is
            // deleted and its name returned, so writing restarts there.
            for (int i = 0; i < _Settings.MaxFileNumber; i++)
            {
                fileToUpdate = logFolderDirectory + "\\" + fileName + "-" + i + extension;
                var log = new FileInfo(fileToUpdate);
                if (
                    (File.Exists(fileToUpdate) && (ulong)log.Length < (ulong)(_Settings.MaxFileSize * 1048576)) ||
                    !File.Exists(fileToUpdate))
                {
                    break;
                }
                else
                {
                    if ((i + 1) == _Settings.MaxFileNumber)
                    {
                        //delete the oldest file in this list
                        fileToUpdate = GetOldestFile(logFolderDirectory, fileName + "-*" + extension);
                        try
                        {
                            File.Delete(fileToUpdate);
                        }
                        catch (Exception ex)
                        {
                        }
                        break;
                    }
                }
            }
            return fileToUpdate;
        }

        private string GetOldestFile(string LogsDirectory, string pattern)
        {
            string fullFileName = LogsDirectory + "\\user-" + 0 + ".log";
            try
            {
                String[] allfiles = System.IO.Directory.GetFiles(LogsDirectory, pattern);
                allfiles = Array.FindAll(allfiles, f => f.EndsWith(".dbg.log") == pattern.EndsWith(".dbg.log")); // "-*.log" matches debug logs too
                DateTime[] LastAccessDates = new DateTime[allfiles.Length];
                for (int i = 0; i < allfiles.Length; i++)
                {
                    FileInfo f = new FileInfo(allfiles[i]);
                    LastAccessDates[i] = f.LastWriteTime;
                }
                // Sorting the write times sorts the names with them, so the first name is the
                // least recently written. With no matching files the index throws, and the fixed
                // fallback name in LogsDirectory is returned.
                Array.Sort(LastAccessDates, allfiles);
                return allfiles[0];
            }
            catch (System.Exception excpt)
            {
            }
            return fullFileName;

        }
        private bool IsModuleExcluded(string module)
        {
            if (_Settings != null && _Settings.ExcludedModules != null)
            {
                // The list is split on commas and compared case-insensitively but without
                // trimming, so "scan, ui" excludes scan but not ui.
                string[] modulesToExclude = _Settings.ExcludedModules.ToLower().Split(new char[] { ',' });
                foreach (var item in modulesToExclude)
                {
                    if (item.Equals(module.ToLower()))
                        return true;
                }
            }
            return false;
        }
        private bool IsModuleIncluded(string module)
        {
            // An empty or missing inclusion list lets every module through; otherwise only the
            // listed modules pass, by the same comma and case rules as exclusion.
            if (_Settings != null && !string.IsNullOrEmpty(_Settings.IncludedModules))
            {
                foreach (var item in _Settings.IncludedModules.ToLower().Split(new char[] { ',' }))
                {
                    if (item.Equals(module.ToLower())) return true;
                }


            }
            else if (_Settings != null && (_Settings.IncludedModules == null || _Settings.IncludedModules.Equals("")))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Every caller of the one instance shares this, so setting it changes the module of all
        /// later Write(message, level) and Debug calls.
        /// </summary>
        public string Module { get { return _CurrentModule; } set { _CurrentModule = value; } }


    }



}
