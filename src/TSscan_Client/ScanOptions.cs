/*
 * Holds scan settings in the static threadexchange fields and writes them as key=value lines under
 * one [scanoptions] section of ScanOptions.ini in the profile location. It also reads and writes
 * the selected scanner's entries in Scanners.ini. WriteOptions is the entry point: it deletes any
 * old file, builds the text, writes it as UTF-16 with write-through, then copies settopmost into
 * frmMain. Values are read at write time, so threadexchange fields must be set before WriteOptions
 * is called for the file to include them.
 */
namespace TSscan_Client
{
    using System;
    using System.IO;
    using System.Text;
    using DaldeRex;
    internal class ScanOptions
    {

        /// <summary>
        /// Each line formats one static field with its current value, so an empty field gives a
        /// line like "adf=" with nothing after it. The scan line is always written as true, and
        /// bitonal is not written. Any exception is logged and rethrown, so the caller of
        /// WriteOptions sees the failure.
        /// </summary>
        private void WriteINIFile(string filePath)
        {
            try
            {
                StringBuilder sbInitOptions = new StringBuilder();

                sbInitOptions.AppendLine("[scanoptions]");
                sbInitOptions.AppendLine(string.Format("adf={0}", threadexchange.adf));
                sbInitOptions.AppendLine(string.Format("scan=true"));
                sbInitOptions.AppendLine(string.Format("color={0}", threadexchange.color));
                sbInitOptions.AppendLine(string.Format("duplex={0}", threadexchange.duplex));
                sbInitOptions.AppendLine(string.Format("resolution={0}", threadexchange.resolution));
                sbInitOptions.AppendLine(string.Format("scanner={0}", threadexchange.scanner));
                sbInitOptions.AppendLine(string.Format("size={0}", threadexchange.size));
                sbInitOptions.AppendLine(string.Format("quality={0}", threadexchange.quality));
                sbInitOptions.AppendLine(string.Format("localdialog={0}", threadexchange.localdialog));
                sbInitOptions.AppendLine(string.Format("progress={0}", threadexchange.progress));
                sbInitOptions.AppendLine(string.Format("format={0}", threadexchange.format));
                sbInitOptions.AppendLine(string.Format("compression={0}", threadexchange.compression));
                sbInitOptions.AppendLine(string.Format("filename={0}", threadexchange.filename));
                sbInitOptions.AppendLine(string.Format("brightness={0}", threadexchange.brightness));
                sbInitOptions.AppendLine(string.Format("contrast={0}", threadexchange.contrast));
                sbInitOptions.AppendLine(string.Format("PDFCompression={0}", threadexchange.PDFCompression));
                sbInitOptions.AppendLine(string.Format("ask={0}", threadexchange.ask));
                sbInitOptions.AppendLine(string.Format("autobright={0}", threadexchange.autobright));
                sbInitOptions.AppendLine(string.Format("DataSourceCompression={0}", threadexchange.datasourcecompression));
                sbInitOptions.AppendLine(string.Format("region={0}", threadexchange.region));
                sbInitOptions.AppendLine(string.Format("regiondriver={0}", threadexchange.regiondriver));
                sbInitOptions.AppendLine(string.Format("left={0}", threadexchange.left));
                sbInitOptions.AppendLine(string.Format("top={0}", threadexchange.top));
                sbInitOptions.AppendLine(string.Format("right={0}", threadexchange.right));
                sbInitOptions.AppendLine(string.Format("bottom={0}", threadexchange.bottom));
                sbInitOptions.AppendLine(string.Format("datasourcenoui={0}", threadexchange.datasourcenoui));
                sbInitOptions.AppendLine(string.Format("DSAsk={0}", threadexchange.DSAsk));
                sbInitOptions.AppendLine(string.Format("logging={0}", threadexchange.logging));
                sbInitOptions.AppendLine(string.Format("threshold={0}", threadexchange.threshold));
                sbInitOptions.AppendLine(string.Format("skipifblank={0}", threadexchange.skipifblank));
                sbInitOptions.AppendLine(string.Format("deskew={0}", threadexchange.deskew));
                sbInitOptions.AppendLine(string.Format("crop={0}", threadexchange.crop));
                sbInitOptions.AppendLine(string.Format("invert={0}", threadexchange.invert));
                sbInitOptions.AppendLine(string.Format("ocr={0}", threadexchange.ocr));
                sbInitOptions.AppendLine(string.Format("settopmost={0}", threadexchange.settopmost));

                WriteContentToFile(filePath, sbInitOptions.ToString());
            }
            catch (Exception ex)
            {
                ZalvaTra.Instance.Debug("Exceptin in write options to ini file, message: " + ex.Message, LogLevel.INFO);
                throw;
            }
        }

        /// <summary>
        /// Create truncates an existing file, FileShare.None keeps other handles from opening it
        /// during the write, and WriteThrough asks the OS to pass writes to disk without lazy
        /// caching. Encoding.Unicode makes StreamWriter emit UTF-16 little-endian with a byte order
        /// mark. Both flushes run before disposal, pushing the content from the writer to the
        /// stream and then to the file.
        /// </summary>
        private void WriteContentToFile(string filePath, string content)
        {
            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, 4096, FileOptions.WriteThrough))
            {
                using (StreamWriter sw = new StreamWriter(fs, Encoding.Unicode))
                {
                    sw.Write(content);
                    sw.Flush();
                    fs.Flush();
                }
            }
        }

        /// <summary>
        /// The steps run in this order: delete, write, then update frmMain.settopmost. A failed
        /// delete is only logged and writing still goes ahead, where FileMode.Create replaces the
        /// file anyway. A failed write throws out of this method before settopmost is touched.
        /// </summary>
        public void WriteOptions()
        {
            string optionsFilePath = Functions.profilelocation("") + "ScanOptions.ini";

            ZalvaTra.Instance.Debug("Write options to ini file..", LogLevel.INFO);
            TryDeleteFile(optionsFilePath);
            WriteINIFile(optionsFilePath);

            // bool.Parse accepts "True" or "false" in any case, with surrounding whitespace. An
            // empty or other string throws, and the exception is swallowed, leaving
            // frmMain.settopmost as it was.
            try
            {
                frmMain.settopmost = bool.Parse(threadexchange.settopmost);
            }
            catch { }
        }

        /// <summary>
        /// Errors such as a locked file are logged at INFO level and not rethrown.
        /// </summary>
        private void TryDeleteFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                ZalvaTra.Instance.Debug("Exceptin in write options, message: " + ex.Message, LogLevel.INFO);
            }
        }

        /// <summary>
        /// Reads the pagesizes entry of the SelectedScanner section in Scanners.ini. The file name
        /// is appended straight to the profile location string, and the result is returned as
        /// stored.
        /// </summary>
        public string ReadPageSize()
        {
            var iniFile = new IniFile(Functions.profilelocation("") + "Scanners.ini");
            return iniFile.IniReadValue("SelectedScanner", "pagesizes");
        }

        /// <summary>
        /// Uses the same file and section as ReadPageSize but reads the resolutions entry.
        /// </summary>
        public string ReadResolutions()
        {
            var iniFile = new IniFile(Functions.profilelocation("") + "Scanners.ini");
            return iniFile.IniReadValue("SelectedScanner", "resolutions");
        }

        /// <summary>
        /// Stores the given scanner under the scanner key of SelectedScanner in Scanners.ini, the
        /// same section that the two readers above use.
        /// </summary>
        public void WriteSelectedScanner(string scanner)
        {
            var iniFile = new IniFile(Functions.profilelocation("") + "Scanners.ini");
            iniFile.IniWriteValue("SelectedScanner", "scanner", scanner);
        }

    }

    /// <summary>
    /// Static fields shared across the program. WriteINIFile reads all of them except bitonal, so
    /// their values at the time of WriteOptions decide the file's content. Every field starts empty
    /// except quality, which defaults to "60", and bitonal, which starts false.
    /// </summary>
    class threadexchange
    {
        public static string format = string.Empty;
        public static string filename = string.Empty;
        public static string compression = string.Empty;
        public static string resolution = string.Empty;
        public static string color = string.Empty;
        public static string quality = "60";
        public static string scanner = string.Empty; //This is the scanner to scan with
        public static string adf = string.Empty;
        public static string duplex = string.Empty;
        public static string localdialog = string.Empty;
        public static string progress = string.Empty;
        public static string size = string.Empty; //size of the paper
        public static string brightness = string.Empty;
        public static string contrast = string.Empty;
        public static string PDFCompression = string.Empty;
        public static string ask = string.Empty;
        public static string autobright = string.Empty;
        public static string datasourcecompression = string.Empty;
        public static string region = string.Empty;
        public static string regiondriver = string.Empty;
        public static string left = string.Empty;
        public static string top = string.Empty;
        public static string right = string.Empty;
        public static string bottom = string.Empty;
        public static string datasourcenoui = string.Empty;
        public static string DSAsk = string.Empty;
        public static string logging = string.Empty;
        public static string threshold = string.Empty;
        public static string skipifblank = string.Empty;
        public static string settopmost = string.Empty;
        public static string deskew = string.Empty;
        public static string crop = string.Empty;
        public static string invert = string.Empty;
        public static bool bitonal = false;
        public static string ocr = string.Empty;
    }
}
