namespace DaldeRex
{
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

    internal class ZalvaTra
    {
        private Settings _Settings = new Settings();
        private static object logWriteLock = new object();
        private static ZalvaTra _instance;
        private string _CurrentModule = "";
        private RegistryLocation _RegistryKeyToSettingsPath;

        private ZalvaTra()
        {
            this.Initialize();
        }

        private string CheckEnvironmentVaribales(string logFileName)
        {
            string str = logFileName;
            try
            {
                Regex regex = new Regex(@"(%[^%]+%)+", RegexOptions.IgnoreCase);
                for (Match match = regex.Match(logFileName); match.Success; match = match.NextMatch())
                {
                    string environmentVariable = Environment.GetEnvironmentVariable(match.Value.Replace("%", ""));
                    str = str.Replace(match.Value, environmentVariable);
                }
            }
            catch (Exception)
            {
            }
            return str;
        }

        private void CheckLogsMaxSize()
        {
            if (((this._Settings.MaxFileNumber > 0) && (this._Settings.MaxFileSize > 0)) && (((this._Settings.MaxFileNumber * this._Settings.MaxFileSize) > 0x7d0) == true))
            {
                if (this._Settings.MaxFileNumber == 1)
                {
                    this._Settings.MaxFileSize = 0x7d0;
                }
                else
                {
                    int num = 0x7d0 / this._Settings.MaxFileNumber;
                    this._Settings.MaxFileSize = num;
                }
            }
        }

        private bool CheckPrivateKeyValidity()
        {
            string privateKeyLocation = string.Empty;
            if (!string.IsNullOrEmpty(this._Settings.PrivateKeyLocationProp))
            {
                privateKeyLocation = this._Settings.PrivateKeyLocationProp;
            }
            else if (Environment.GetEnvironmentVariable("PrivateKeyLocation") != null)
            {
                privateKeyLocation = Environment.GetEnvironmentVariable("PrivateKeyLocation");
            }
            string toEncrypt = "test";
            if (Decrypt(Encrypt(toEncrypt), privateKeyLocation) == toEncrypt)
            {
                return true;
            }
            return false;
        }

        private void CreateDirectoryRecursively(string path)
        {
            if (this.IsDirPathValid(path))
            {
                try
                {
                    string str = "";
                    string[] strArray = path.Split(new char[] { '\\' });
                    for (int i = 0; i < strArray.Length; i++)
                    {
                        str = str + strArray[i] + @"\";
                        if (!Directory.Exists(str))
                        {
                            Directory.CreateDirectory(str);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private static string Decrypt(string cipherString, string privateKeyLocation)
        {
            if (!File.Exists(privateKeyLocation))
            {
                return cipherString;
            }
            string xmlString = File.ReadAllText(privateKeyLocation);
            using (RSACryptoServiceProvider provider = new RSACryptoServiceProvider(0x1400))
            {
                try
                {
                    provider.FromXmlString(xmlString);
                    return Encoding.UTF8.GetString(provider.Decrypt(Convert.FromBase64String(cipherString), true)).ToString();
                }
                catch (Exception)
                {
                    return cipherString;
                }
                finally
                {
                    provider.PersistKeyInCsp = false;
                }
            }
        }

        private static string Encrypt(string toEncrypt)
        {
            string xmlString = "<RSAKeyValue><Modulus>4P7ckXZ5aL9rNocH2K62nR9aDVTipkhZu3WpvsiDSji3NaASWCx03Et5Peu16rNDWKZ4VRWyoEAFSppqhgtOHXL3NTWgeMuznyF2j+PITcZMHMHMtrfkOLt+u7zhP5gHAdOa/LtkqzA03DgVyFRFcIJLo7s10faIy1fUI5HoeFg9mw3JmmH5X0jkOOlB6dCuNjI28azm2VnZJkkVaJHB3gtL6xCpXrENJu1rjGofbiAMutMx4FIXVa9lOznPBi4xD3NUZeJXiakhKdpVo6vI34CHgV4D/VTIJwa0Q4I1jlg7+3zH9aqrpnku6+0nlSQmATWN61Oz3IykK7rbWUZsGQiYg7MfLbmnC6z1VnniIdXjNLkq0d/tSDiMkeEc64rG6ISLSchSDrYEY8TH4pd2+6Jj+4ZGSboSpmHzPBtAcHoLoMucI3HS14u9YE3fG3R4bs0tU2MGaGasdb9jkWDECxjkGfpRdkJlrKL3i7ygpFxf4vpppkzv9tWs6Y4w87qSUNIY+1jVW7/mGVYDHVhcYvD2f2AEgY6aArc0iDyEvo8NqgeA+zZWSWjDedAcdmYwSlE1Az1/lPaQFbaBrLKdcQjaDvTmphX7dxv65ypyYDu0KG4REN6Hwn0a6Bs+7dCC6qw/DDu3b8alcgJlybXnv2bxsLG5o12kmtN+eEPef2aKuoIZoa5ixnw+Bgx+FsQDphOYFp8enNVLTjsrp6Vy3edFKTcFSkOFiLryBSYbE9uutjvp2sgN/80PIgk1oAuf65Yo+zb157Db2SsU4Tp+qW3LFa1sRpBZAxNvKs+uxupQxKYGEviQkNJ64m70lkupoq6ed0fJlfxmcRdvPLwfCQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
            byte[] bytes = Encoding.UTF8.GetBytes(toEncrypt);
            using (RSACryptoServiceProvider provider = new RSACryptoServiceProvider(0x1400))
            {
                try
                {
                    provider.FromXmlString(xmlString);
                    return Convert.ToBase64String(provider.Encrypt(bytes, true));
                }
                finally
                {
                    provider.PersistKeyInCsp = false;
                }
            }
        }

        public static List<string> GetSystemInfo()
        {
            List<string> list = new List<string>();
            try
            {
                Assembly executingAssembly = Assembly.GetExecutingAssembly();
                AssemblyName name = executingAssembly.GetName();
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(executingAssembly.Location);
                list.Add(string.Format("Assembly full name={0}", executingAssembly.FullName));
                list.Add(string.Format("Program version={0}", versionInfo.ProductVersion));
                list.Add(string.Format("commandLine= {0}", Environment.CommandLine));
                list.Add(string.Format("currentDirectory={0}", Environment.CurrentDirectory));
                list.Add(string.Format("OSVersion={0}", Environment.OSVersion));
                list.Add(string.Format("User running the process={0}", WindowsIdentity.GetCurrent().Name));
                list.Add(string.Format("Environment.UserName ={0}", Environment.UserName));
                list.Add(string.Format("Environment.UserDomainName={0}", Environment.UserDomainName));
                list.Add(string.Format("Current process is running in user interactive mode={0}", Environment.UserInteractive));
                list.Add(string.Format("Environment.NET version major={0} minor={1}", Environment.Version.Major, Environment.Version.Minor));
                list.Add(string.Format("Assembly.ImageRuntimeVersion = " + executingAssembly.ImageRuntimeVersion, new object[0]));
                list.Add(string.Format("Is running app 32 bit={0}", IntPtr.Size == 4));
                list.Add(string.Format("Assembly.ProcessorArchitecture = " + name.ProcessorArchitecture, new object[0]));
                try
                {
                    Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                    int index = 0;
                    while (index < assemblies.Length)
                    {
                        AssemblyName name2 = assemblies[index].GetName();
                        if (name2.Name.StartsWith("System"))
                        {
                            list.Add(string.Format("AppDomain.CurrentDomain .NET version = " + name2.Version, new object[0]));
                            break;
                        }
                        index++;
                    }
                }
                catch (Exception exception)
                {
                    list.Add("Problem reading AppDomain.CurrentDomain .NET version. Error = " + exception.Message);
                }
                IDictionary environmentVariables = Environment.GetEnvironmentVariables();
                List<string> list2 = new List<string> { "ProgramFiles(x86)", "ProgramW6432", "ProgramFiles", "PROCESSOR_ARCHITECTURE", "PROCESSOR_IDENTIFIER" };
                foreach (DictionaryEntry entry in environmentVariables)
                {
                    if (list2.Contains(entry.Key.ToString()))
                    {
                        list.Add(string.Format("{0}={1}", entry.Key, entry.Value));
                    }
                }
            }
            catch (Exception exception2)
            {
                list.Add("Problem reading GetSystemInfo. Error = " + exception2.Message);
            }
            return list;
        }

        private string GetLoggerDirectory()
        {
            string path;
            try
            {
                if ((this._Settings.LogFolder == null) || this._Settings.LogFolder.Equals(""))
                {
                    return AppDomain.CurrentDomain.BaseDirectory;
                }
                if ((this._Settings.LogFolder != null) && !this._Settings.LogFolder.Equals(""))
                {
                    this.CreateDirectoryRecursively(this._Settings.LogFolder);
                }
                if (Directory.Exists(this._Settings.LogFolder))
                {
                    path = this._Settings.LogFolder;
                    return path;
                }
            }
            catch (Exception)
            {
            }
            path = AppDomain.CurrentDomain.BaseDirectory;
            return path;
        }

        private string GetLogFileName(bool isDebug = false)
        {
            string str = ".log";
            string loggerDirectory = this.GetLoggerDirectory();
            string name = WindowsIdentity.GetCurrent().Name;
            name = name.Replace(@"\", ".");
            if (isDebug)
            {
                str = ".dbg.log";
            }
            string path = loggerDirectory + @"\" + name + "-" + 0 + str;
            if (!string.IsNullOrEmpty(this._Settings.LogFileName))
            {
                name = this._Settings.LogFileName;
            }
            if ((this._Settings.MaxFileNumber <= 1) && !string.IsNullOrEmpty(this._Settings.LogFileName))
            {
                path = loggerDirectory + @"\" + this._Settings.LogFileName + str;
                FileInfo info2 = new FileInfo(path);
                if (File.Exists(path) && (info2.Length >= (this._Settings.MaxFileSize * 0x100000)))
                {
                    try
                    {
                        File.WriteAllText(path, string.Empty);
                    }
                    catch (Exception)
                    {
                    }
                }
                return path;
            }
            int num = 0;
            while (num < this._Settings.MaxFileNumber)
            {
                path = loggerDirectory + @"\" + name + "-" + num + str;
                FileInfo info = new FileInfo(path);
                if (File.Exists(path) && (info.Length >= (this._Settings.MaxFileSize * 0x100000)))
                {
                    if ((num + 1) == this._Settings.MaxFileNumber)
                    {
                        path = this.GetOldestFile(loggerDirectory, name + "-*" + str);
                        try
                        {
                            File.Delete(path);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    num++;
                    continue;
                }
                break;
            }
            return path;
        }

        private string GetOldestFile(string LogsDirectory, string pattern)
        {
            string str = LogsDirectory + @"\user-" + 0 + ".log";
            try
            {
                string[] files = Directory.GetFiles(LogsDirectory, pattern);
                DateTime[] keys = new DateTime[files.Length];
                for (int i = 0; i < files.Length; i++)
                {
                    string path = files[i];
                    keys[i] = new FileInfo(path).LastWriteTime;
                }
                Array.Sort<DateTime, string>(keys, files);
                return files[0];
            }
            catch (Exception)
            {
            }
            return str;
        }

        private string GetSettingFilePathFromRegistry()
        {
            string str = "";
            RegistryKey key = null;
            try
            {
                if (this.RegistryKeyToSettingsPath != null)
                {
                    switch (this.RegistryKeyToSettingsPath.Hive)
                    {
                        case RegistryHive.CurrentUser:
                            key = Registry.CurrentUser.OpenSubKey(this.RegistryKeyToSettingsPath.Path, false);
                            break;

                        case RegistryHive.LocalMachine:
                            key = Registry.LocalMachine.OpenSubKey(this.RegistryKeyToSettingsPath.Path, false);
                            break;
                    }
                    if (key != null)
                    {
                        object obj2 = key.GetValue(this.RegistryKeyToSettingsPath.Value);
                        if (obj2 != null)
                        {
                            str = obj2 as string;
                        }
                        key.Close();
                    }
                }
            }
            catch (Exception)
            {
            }
            return str;
        }

        private string GetSettingsFilePath()
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory + "tw2016log.ini";
            string path = Process.GetCurrentProcess().MainModule.FileName + ".ini";
            string str3 = this.ThisAssemblyDirectory + @"\tw2016log.ini";
            string settingFilePathFromRegistry = this.GetSettingFilePathFromRegistry();
            if (File.Exists(path))
            {
                baseDirectory = path;
            }
            else if (File.Exists(str3))
            {
                baseDirectory = str3;
            }
            else if (File.Exists(settingFilePathFromRegistry))
            {
                baseDirectory = settingFilePathFromRegistry;
            }
            return baseDirectory;
        }

        private string GetThreadInfo()
        {
            if (!this._Settings.ShowThreadInfo)
            {
                return "";
            }
            string str = "thread= ";
            try
            {
                str = str + Thread.CurrentThread.Name;
                str = str + Thread.CurrentThread.ManagedThreadId;
            }
            catch (Exception)
            {
            }
            return (" [" + str + "]");
        }

        private bool IsDirPathValid(string a_path)
        {
            if (a_path.Trim() == string.Empty)
            {
                return false;
            }
            string pathRoot;
            try
            {
                pathRoot = Path.GetPathRoot(a_path);
            }
            catch (ArgumentException)
            {
                return false;
            }
            if (pathRoot.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return false;
            }
            return true;
        }

        private bool IsModuleExcluded(string module)
        {
            if ((this._Settings != null) && (this._Settings.ExcludedModules != null))
            {
                foreach (string str in this._Settings.ExcludedModules.ToLower().Split(new char[] { ',' }))
                {
                    if (str.Equals(module.ToLower()))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool IsModuleIncluded(string module)
        {
            if ((this._Settings != null) && (this._Settings.IncludedModules != null))
            {
                foreach (string str in this._Settings.IncludedModules.ToLower().Split(new char[] { ',' }))
                {
                    if (str.Equals(module.ToLower()))
                    {
                        return true;
                    }
                }
            }
            else if ((this._Settings != null) && ((this._Settings.IncludedModules == null) || this._Settings.IncludedModules.Equals("")))
            {
                return true;
            }
            return false;
        }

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
            }
            return LogLevel.UNKNOWN;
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
            }
            return "UNKNOWN";
        }

        private void LoadConfiguration()
        {
            try
            {
                string settingsFilePath = this.GetSettingsFilePath();
                if (File.Exists(settingsFilePath))
                {
                    IniFile file = new IniFile(settingsFilePath);
                    this._Settings.IncludedModules = file.IniReadValue("Log", "IncludedModules", this._Settings.IncludedModules);
                    this._Settings.ExcludedModules = file.IniReadValue("Log", "ExcludedModules", this._Settings.ExcludedModules);
                    this._Settings.LogFileName = file.IniReadValue("Log", "FileName", this._Settings.LogFileName);
                    this._Settings.LogFolder = file.IniReadValue("Log", "Folder", this._Settings.LogFolder);
                    this._Settings.MaxFileNumber = int.Parse(file.IniReadValue("Log", "MaxFileNumber", this._Settings.MaxFileNumber + ""));
                    this._Settings.MaxFileSize = int.Parse(file.IniReadValue("Log", "MaxFileSize", this._Settings.MaxFileSize + ""));
                    this._Settings.ShowThreadInfo = bool.Parse(file.IniReadValue("Log", "ShowThreadInfo", this._Settings.ShowThreadInfo.ToString()));
                    this._Settings.ShowInConsoleProp = bool.Parse(file.IniReadValue("Log", "ShowInConsole", this._Settings.ShowInConsoleProp.ToString()));
                    this._Settings.LogLevel = this.LogLevelFromString(file.IniReadValue("Log", "Level", this.LogLevelToString(this._Settings.LogLevel)));
                    this._Settings.PrivateKeyLocationProp = file.IniReadValue("Log", "PrivateKeyLocation", this._Settings.PrivateKeyLocationProp);
                    this._Settings.IsLoggingEnabled = bool.Parse(file.IniReadValue("Log", "Enabled", "False"));
                    this._Settings.LogFolder = this.CheckEnvironmentVaribales(this._Settings.LogFolder);
                    this._Settings.LogFileName = this.CheckEnvironmentVaribales(this._Settings.LogFileName);
                    this.CheckLogsMaxSize();
                }
                this._Settings.IsValidKey = this.CheckPrivateKeyValidity();
            }
            catch (Exception)
            {
            }
        }

        public void Write(string message, LogLevel logLevel = LogLevel.INFO)
        {
            this.Write(message, this._CurrentModule, logLevel, false);
        }


        public void Debug(string message, LogLevel logLevel = LogLevel.INFO, bool isDebug=true)
        {
            this.Write(message, this._CurrentModule, logLevel, isDebug);
        }
        public void Write(string message, string module, LogLevel logLevel = LogLevel.INFO, bool isDebug = false)
        {
            StreamWriter writer = null;
            lock (logWriteLock)
            {
                try
                {
                    if (!this._Settings.IsLoggingEnabled)
                    {
                        return;
                    }
                    if (logLevel < this._Settings.LogLevel)
                    {
                        return;
                    }
                    if (!this.IsModuleIncluded(module) || this.IsModuleExcluded(module))
                    {
                        return;
                    }
                    DateTime now = DateTime.Now;
                    string logFileName = "";
                    if ((this._Settings.IsDebug || isDebug))
                    {
                        logFileName = this.GetLogFileName(true);
                    }
                    else
                    {
                        logFileName = this.GetLogFileName(false);
                    }
                    if (!File.Exists(logFileName))
                    {
                        File.Create(logFileName).Close();
                    }
                    writer = File.AppendText(logFileName);
                    string str3 = string.Format("{0,-8}", "[" + this.LogLevelToString(logLevel) + "]");
                    string str4 = string.Format("{0,-8}", "[" + Process.GetCurrentProcess().Id + "]");
                    string input = now.ToString("dd/MM/yyyy hh:mm:ss.ffff") + " " + str4 + str3 + "[" + module + "] -> " + message + this.GetThreadInfo();
                    if (!this._Settings.IsDebug && (!isDebug) && !_Settings.IsValidKey)
                    {
                        input = Encrypt(input);
                    }
                    if (_Settings.ShowInConsoleProp)
                    {
                        Console.WriteLine(input);
                    }
                    writer.WriteLine(input);
                    writer.Flush();
                }

                catch (Exception ex) 
                {
                    Console.WriteLine("ZalvaTra error:" + ex.Message.ToString());
                }

                finally
                {
                    try
                    {
                        if (writer != null)
                        {
                            writer.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("ZalvaTra error:" + ex.Message.ToString());
                    }
                }
            }
        }

        public string Module
        {
            get
            {
                return this._CurrentModule;
            }
            set
            {
                this._CurrentModule = value;
            }
        }
        internal Settings Settings
        {
            get
            {
                return this._Settings;
            }
        }

        internal RegistryLocation RegistryKeyToSettingsPath
        {
            get
            {
                return this._RegistryKeyToSettingsPath;
            }
            set
            {
                this._RegistryKeyToSettingsPath = value;
                this.Initialize();
            }
        }

        private string ThisAssemblyDirectory
        {
            get
            {
                UriBuilder builder = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                return Path.GetDirectoryName(Uri.UnescapeDataString(builder.Path));
            }
        }

        public static ZalvaTra Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ZalvaTra();
                }
                return _instance;
            }
        }

        public void WriteSystemInfo(LogLevel selectedLogLevel)
        {
            Instance.Write("Helper.WriteSystemInfo start", LogLevel.INFO);
            foreach (string str in GetSystemInfo())
            {
                Instance.Write(str, selectedLogLevel);
            }
            Instance.Write("Helper.WriteSystemInfo end", LogLevel.INFO);
        }
        public void Initialize()
        {
            try
            {
                this.LoadConfiguration();
            }
            catch (Exception)
            {
            }
        }
    }
}
