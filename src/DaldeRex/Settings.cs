/*
 * Groups logging options in one mutable object, starting at INFO level, one file of size 5,
 * console and thread info off and logging disabled. Each property reads or writes its field
 * directly with no validation. IsDebug is stored inverted in _Crypted, and IsLoggingEnabled can
 * only be set from inside the assembly.
 */
namespace DaldeRex
{
    class Settings
    {
        /// <exclude/>
        private LogLevel _LogLevel = LogLevel.INFO;
        private int _MaxFileNumber = 1;
        private int _MaxFileSize = 5;
        /// <summary>
        /// Debug mode is the inverse of this flag, so a new instance starts with IsDebug false.
        /// </summary>
        private bool _Crypted = true;
        /// <summary>
        /// The folder and file name start empty, while the module lists and key location below
        /// start null.
        /// </summary>
        private string _LogFolder = "";
        private string _LogFileName = "";
        private bool _Console = false;
        private bool _Thread = false;
        private string _IncludedModules;
        private string _ExcludedModules;
        /// <summary>
        /// Starts false, and nothing here checks a key, so it changes only when a caller sets
        /// IsValidKey.
        /// </summary>
        private bool _isValidKey = false;
        private string _PrivateKeyLocation;
        private bool _IsLoggingEnabled = false;


        public bool ShowThreadInfo
        {
            get { return _Thread; }
            set
            {
                _Thread = value;
            }
        }
        public string ExcludedModules
        {
            get { return _ExcludedModules; }
            set
            {
                _ExcludedModules = value;
            }

        }

        public string IncludedModules
        {
            get { return _IncludedModules; }
            set
            {
                _IncludedModules = value;
            }
        }

        public string LogFileName
        {
            get
            {
                return this._LogFileName;
            }
            set
            {
                this._LogFileName = value;
            }
        }

        public string LogFolder
        {
            get
            {
                return this._LogFolder;
            }
            set
            {
                this._LogFolder = value;
            }
        }

        public bool ShowInConsoleProp
        {
            get
            {
                return this._Console;
            }
            set
            {
                this._Console = value;
            }
        }

        public bool IsValidKey
        {
            get
            {
                return this._isValidKey;
            }
            set
            {
                this._isValidKey = value;
            }
        }

        /// <summary>
        /// Both accessors invert _Crypted: setting IsDebug to true stores false.
        /// </summary>
        public bool IsDebug
        {
            get
            {
                return !this._Crypted;
            }
            set
            {
                this._Crypted = !value;
            }
        }

        public int MaxFileNumber
        {
            get
            {
                return this._MaxFileNumber;
            }
            set
            {
                this._MaxFileNumber = value;
            }
        }

        public int MaxFileSize
        {
            get
            {
                return this._MaxFileSize;
            }
            set
            {
                this._MaxFileSize = value;
            }
        }

        public LogLevel LogLevel
        {
            get
            {
                return this._LogLevel;
            }
            set
            {
                this._LogLevel = value;
            }
        }

        public string PrivateKeyLocationProp
        {
            get
            {
                return this._PrivateKeyLocation;
            }
            set
            {
                this._PrivateKeyLocation = value;
            }
        }

        public bool IsLoggingEnabled
        {
            get { return this._IsLoggingEnabled; }
            // Only this setter is internal; every other property can be set by any caller.
            internal set { this._IsLoggingEnabled = value; }
        }
    }
}
