/*
 * Holds a registry hive, a path and a value string as one unit, with no validation and no registry
 * access of its own; it can only be constructed inside the assembly.
 */
using Microsoft.Win32;

namespace DaldeRex
{
    /// <exclude/>
    class RegistryLocation
    {
        private RegistryHive hive;
        private string path;
        private string value;

        internal RegistryLocation(RegistryHive hive, string path, string value)
        {
            // Assigns through the public properties, which store the arguments unchanged, nulls
            // included.
            this.Hive = hive;
            this.Path = path;
            this.Value = value;
        }

        public RegistryHive Hive
        {
            get
            {
                return this.hive;
            }
            set
            {
                this.hive = value;
            }
        }

        public string Path
        {
            get
            {
                return this.path;
            }
            set
            {
                this.path = value;
            }
        }

        public string Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
            }
        }
    }
}
