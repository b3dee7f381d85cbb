/*
 * Watches a current-user registry key for a progress value and forwards each one to
 * frmMain.communication as a "scanningupdate" message. The constructor makes sure the key exists,
 * subscribes the handler and then starts the monitor. The handler reads the value, forwards it and
 * deletes it.
 */
using System;
using Microsoft.Win32;

namespace TSscan_Client
{
    class RegMon
    {
        RegistryMonitor TwainRegistryChange = new RegistryMonitor(RegistryHive.CurrentUser, "Software\\QuaroRio\\TSScan\\TwainProgress");

        public RegMon()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\QuaroRio\\TSScan\\TwainProgress", true))
            {
                if (key == null)
                {
                    Registry.CurrentUser.CreateSubKey("Software\\QuaroRio\\TSScan\\TwainProgress").Close();
                }
            }
            TwainRegistryChange.RegChanged += TwainRegistryChange_Check;
            TwainRegistryChange.Start();
        }

        private void TwainRegistryChange_Check(object sender, EventArgs e)
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\QuaroRio\\TSScan\\TwainProgress", true);
            string progress = (string)key.GetValue("progress");
            if (progress != null)
            {
                frmMain.communication("scanningupdate" + progress);
                // Removing the value after forwarding means a later check with no new value sends
                // nothing.
                key.DeleteValue("progress");
            }
            key.Close();
        }
    }
}
