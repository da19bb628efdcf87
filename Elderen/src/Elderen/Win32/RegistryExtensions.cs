/*
 * Adds extension methods that find the parent of a registry key from its full Name. The private
 * GetRootKey splits that name into a hive name and the path below it. It then maps the hive name
 * to one of the static Registry base keys. Each GetParent overload drops the path's last segment
 * and reopens what remains under the hive. It returns the hive itself when no path remains.
 */
using System;
using System.Security.AccessControl;
using Microsoft.Win32;

namespace Elderen.Win32
{
    public static class RegistryExtensions
    {
        private static void GetRootKey(RegistryKey key, out RegistryKey rootKey, out string relativePath)
        {
            // Splitting into at most two parts keeps the whole remainder together, so
            // "HKEY_CURRENT_USER\Software\X" yields the hive name and "Software\X".
            string[] parts = key.Name.Split(new char[] { '\\' }, 2);

            if (parts.Length < 2)
            {
                // A hive such as HKEY_LOCAL_MACHINE has no backslash in its name, so it has no
                // relative path.
                relativePath = null;
                rootKey = GetRootKey(parts[0]);
            }
            else
            {
                relativePath = parts[1];
                rootKey = GetRootKey(parts[0]);
            }
        }

        public static RegistryKey GetParent(this RegistryKey value, RegistryKeyPermissionCheck permissionCheck, RegistryRights rights)
        {
            string relativePath; RegistryKey rootKey;
            GetRootKey(value, out rootKey, out relativePath);

            // For a hive key, the hive itself is returned as its own parent.
            if (string.IsNullOrEmpty(relativePath))
                return rootKey;

            // Only the backslash is treated as a separator, so "A\B" gives "A" and
            // "A" gives an empty string.
            string parentPath = relativePath.Substring(0, Math.Max(relativePath.LastIndexOf('\\'), 0));

            // A key directly under the hive, such as "Software", has the hive as its parent.
            if (string.IsNullOrEmpty(parentPath))
                return rootKey;

            // Opens a new key handle, unlike the shared static hive returned above; OpenSubKey
            // gives null if the path is missing.
            return rootKey.OpenSubKey(parentPath, permissionCheck, rights);
        }

        /// <summary>
        /// Same steps as the overload above; only the access options passed to OpenSubKey differ.
        /// </summary>
        public static RegistryKey GetParent(this RegistryKey value, RegistryKeyPermissionCheck permissionCheck)
        {
            string relativePath; RegistryKey rootKey;
            GetRootKey(value, out rootKey, out relativePath);

            if (string.IsNullOrEmpty(relativePath))
                return rootKey;

            string parentPath = relativePath.Substring(0, Math.Max(relativePath.LastIndexOf('\\'), 0));

            if (string.IsNullOrEmpty(parentPath))
                return rootKey;

            return rootKey.OpenSubKey(parentPath, permissionCheck);
        }

        public static RegistryKey GetParent(this RegistryKey value, bool writable = false)
        {
            string relativePath; RegistryKey rootKey;
            GetRootKey(value, out rootKey, out relativePath);

            if (string.IsNullOrEmpty(relativePath))
                return rootKey;

            string parentPath = relativePath.Substring(0, Math.Max(relativePath.LastIndexOf('\\'), 0));

            if (string.IsNullOrEmpty(parentPath))
                return rootKey;

            return rootKey.OpenSubKey(parentPath, writable);
        }

        /// <summary>
        /// Matching uses string.Equals, which is ordinal and case-sensitive, so the hive spelling
        /// must match the base key's Name exactly.
        /// </summary>
        internal static RegistryKey GetRootKey(string rootName)
        {
            if (string.Equals(rootName, Registry.LocalMachine.Name))
                return Registry.LocalMachine;
            if (string.Equals(rootName, Registry.ClassesRoot.Name))
                return Registry.ClassesRoot;
            if (string.Equals(rootName, Registry.Users.Name))
                return Registry.Users;
            if (string.Equals(rootName, Registry.CurrentConfig.Name))
                return Registry.CurrentConfig;
            if (string.Equals(rootName, Registry.PerformanceData.Name))
                return Registry.PerformanceData;
            if (string.Equals(rootName, Registry.CurrentUser.Name))
                return Registry.CurrentUser;

            // Any hive name that matches none of the six base keys ends here, including a short or
            // differently cased form.
            throw new ArgumentOutOfRangeException("rootName", string.Format("Invalid root registry name '{0}'", rootName));
        }
    }
}
