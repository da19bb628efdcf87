using System;

namespace Elderen.Win32
{
    /// <summary>
    /// The changes a <see cref="RegistryWatcher"/> reports (the REG_NOTIFY_CHANGE_* flags of
    /// RegNotifyChangeKeyValue).
    /// </summary>
    [Flags]
    public enum RegChangeNotifyFilter
    {
        /// <summary>A subkey is added or deleted.</summary>
        Key = 0x1,
        /// <summary>An attribute of the key changes.</summary>
        Attribute = 0x2,
        /// <summary>A value of the key is added, deleted or changed.</summary>
        Value = 0x4,
        /// <summary>The security descriptor of the key changes.</summary>
        Security = 0x8,
    }
}
