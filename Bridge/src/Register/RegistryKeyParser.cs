/*
 * Splits a registry path into a root hive, a sub key and a final value name. Slashes are turned
 * into backslashes and doubled backslashes are collapsed. Only HKCU/HKEY_CURRENT_USER and
 * HKLM/HKEY_LOCAL_MACHINE are recognised, case-insensitively. With any other root, RegistryKey
 * stays null, KeyName stays empty and RegistrySubKey keeps the whole normalized path.
 */
using Microsoft.Win32;
using System.Linq;

namespace Bridge.Register
{
    internal sealed class RegistryKeyParser
    {
        public readonly RegistryKey RegistryKey;
        public readonly string KeyName = "";
        public readonly string RegistrySubKey;

        public RegistryKeyParser(string registrySubKey)
        {
            this.RegistrySubKey = registrySubKey.Replace('/', '\\');
            this.RegistrySubKey = this.RegistrySubKey.Replace("\\\\", "\\");

            var parts = this.RegistrySubKey.Split('\\');
            if (parts.Length > 0)
            {
                var part = parts.First();

                switch (part.ToUpper())
                {
                    case "HKEY_CURRENT_USER":
                    case "HKCU":
                        // Math.Min keeps a bare root such as "HKCU" from overrunning: Substring(4)
                        // gives an empty sub key.
                        this.RegistrySubKey = this.RegistrySubKey.Substring(Math.Min(part.Length + 1, this.RegistrySubKey.Length));
                        this.RegistryKey = Microsoft.Win32.Registry.CurrentUser;
                        break;

                    case "HKEY_LOCAL_MACHINE":
                    case "HKLM":
                        this.RegistrySubKey = this.RegistrySubKey.Substring(Math.Min(part.Length + 1, this.RegistrySubKey.Length));
                        this.RegistryKey = Microsoft.Win32.Registry.LocalMachine;
                        break;
                }
            }

            if (RegistryKey == null)
            {
                return;
            }

            // The last segment becomes KeyName and is cut off the sub key, for example
            // "Software\\App\\Value" gives "Software\\App" and "Value"; "HKCU\\Value" gives "" and "Value",
            // and the root alone gives "" and "".
            this.KeyName = parts.Length > 1 ? parts[parts.Length - 1] : "";
            // A trailing separator leaves an empty KeyName, so "HKCU\\App\\" gives the sub key
            // "App" once the final backslash is cut.
            this.RegistrySubKey = this.RegistrySubKey.Substring(0, Math.Max(0, this.RegistrySubKey.Length - this.KeyName.Length - 1));
        }

        public override string ToString()
        {
            // For a recognised root the hive is not included, so the result looks like
            // Software\\App\\Value.
            return this.RegistrySubKey + "\\" + this.KeyName;
        }
    }
}
