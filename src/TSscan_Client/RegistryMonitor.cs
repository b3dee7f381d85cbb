namespace TSscan_Client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Microsoft.Win32;

    /// <summary>
    /// Watches a registry key on a background thread and raises RegChanged when its values change.
    /// It polls the key, which works alike on Windows and under Mono.
    /// </summary>
    internal class RegistryMonitor
    {
        private const int PollInterval = 100;
        private readonly RegistryHive hive;
        private readonly string keyPath;
        private Thread thread;

        public event EventHandler RegChanged;

        public RegistryMonitor(RegistryHive hive, string keyPath)
        {
            this.hive = hive;
            this.keyPath = keyPath;
        }

        public void Start()
        {
            thread = new Thread(Monitor) { IsBackground = true, Name = "RegistryMonitor" };
            thread.Start();
        }

        private void Monitor()
        {
            string last = ReadValues();
            while (true)
            {
                Thread.Sleep(PollInterval);
                string current = ReadValues();
                if (current != last)
                {
                    last = current;
                    EventHandler handler = RegChanged;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
        }

        private string ReadValues()
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            using (RegistryKey key = baseKey.OpenSubKey(keyPath, false))
            {
                if (key == null)
                {
                    return null;
                }
                IEnumerable<string> values = key.GetValueNames().OrderBy(n => n).Select(n => n + "=" + Convert.ToString(key.GetValue(n)));
                return string.Join("\n", values);
            }
        }
    }
}
