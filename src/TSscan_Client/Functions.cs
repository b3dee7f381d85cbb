namespace TSscan_Client
{
    using System;
    using System.IO;

    internal static class Functions
    {
        /// <summary>
        /// The client's per-user folder (application data, QuaroRio\TSScan, then subFolder), created
        /// if missing, ending with a separator.
        /// </summary>
        public static string profilelocation(string subFolder)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "QuaroRio", "TSScan", subFolder);
            Directory.CreateDirectory(folder);
            return folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }
    }
}
