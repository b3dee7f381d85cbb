/*
 * Reads and writes keys in one INI file through the Win32 private-profile functions, passing the
 * path given at construction to every call.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace DaldeRex
{
    class IniFile
    {
        public string _Path;

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(
        string section,
        string key,
        string val,
        string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(
        string section,
        string key,
        string def,
        StringBuilder retVal,
        int size,
        string filePath);

        public IniFile(string IniPath)
        {
            _Path = IniPath;
        }

        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, this._Path);
        }

        public string IniReadValue(string Section, string Key, string defaultValue = "")
        {
            // Values longer than the 1024-character buffer come back cut short.
            StringBuilder temp = new StringBuilder(1024);
            int i = GetPrivateProfileString(Section, Key, "", temp, 1024, _Path);
            // A count of zero means nothing was copied, so both a missing key and a key with an
            // empty value return defaultValue.
            if (i > 0)
                return temp.ToString();
            return defaultValue;
        }
    }
}
