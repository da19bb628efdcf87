/*
 * Collects diagnostic material for a support bundle: a registry export, a copy of the client-item
 * database, the server certificate, the agent certificate's details and a system summary. Every
 * public method hands its work to Run as a lambda, so a failure in one never stops the others and
 * the methods can be called in any order.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Elderen.Agent;
using Elderen.Agent.Management;
using Elderen.Diagnostics;
using Microsoft.Win32;

namespace Zendedex.Agent.Util.Helpers
{
    /// <summary>
    /// Writes the parts of an agent support bundle into a folder. Each part that cannot be
    /// gathered is logged and left out, so the bundle holds what could be read.
    /// </summary>
    public static class ExportSupportFile
    {
        /// <summary>
        /// Writes an HKLM key and its subkeys in the format of a .reg file; a missing key gives a
        /// file with the header only.
        /// </summary>
        public static void ExportRegKey(string keyPath, string targetFileName)
        {
            Run("export registry key " + keyPath, () =>
            {
                // Drops the hive prefix: "HKEY_LOCAL_MACHINE\SOFTWARE\X" becomes "SOFTWARE\X", and
                // the key is opened under LocalMachine whatever the prefix was; with no backslash,
                // IndexOf gives -1 and the whole path is used.
                var subKeyPath = keyPath.Substring(keyPath.IndexOf('\\') + 1);
                // The .reg header line; each key then adds a blank line and its bracketed name.
                var text = new StringBuilder("Windows Registry Editor Version 5.00\r\n");
                // Opened read-only; the using releases the handle before the file is written.
                using (var key = Registry.LocalMachine.OpenSubKey(subKeyPath, false))
                {
                    if (key != null)
                    {
                        AppendKey(text, key);
                    }
                }
                // Encoding.Unicode writes UTF-16 with a byte-order mark, the form that version 5
                // .reg files use.
                File.WriteAllText(targetFileName, text.ToString(), Encoding.Unicode);
            });
        }

        /// <summary>
        /// Copies the client-item cache database.
        /// </summary>
        public static void ExportClientItems(string targetPath)
        {
            Run("export the client items", () =>
            {
                // The agent's resolver supplies the cache manager that knows the database path;
                // the copy keeps the database's file name and overwrites an earlier copy in the
                // target.
                var databasePath = AgentResolver.Current.Resolve<IClientItemManagerProvider>().ClientItemManager.GetDatabaseLocation();
                File.Copy(databasePath, Path.Combine(targetPath, Path.GetFileName(databasePath)), true);
            });
        }

        /// <summary>
        /// Writes the certificate of the server the agent is attached to (ams.cer).
        /// </summary>
        public static void ExportAmsCert(string targetPath)
        {
            Run("export the server certificate", () =>
            {
                // A missing certificate throws here, so Run logs it instead of an empty file being
                // written.
                var certificate = CoreManagementAgent.ServerCertificate ?? throw new InvalidOperationException("No server certificate");
                // X509ContentType.Cert exports only the public certificate, in DER form.
                File.WriteAllBytes(Path.Combine(targetPath, "ams.cer"), certificate.Export(X509ContentType.Cert));
            });
        }

        /// <summary>
        /// Writes the particulars of the agent's certificate, not its key (agentcert.txt).
        /// </summary>
        public static void ExportAgentCertInfo(string targetPath)
        {
            Run("export the agent certificate information", () =>
            {
                var certificate = CoreManagementAgent.GetCertificate() ?? throw new InvalidOperationException("No agent certificate");
                // Only public fields and the HasPrivateKey flag are written; both dates use the
                // round-trip "o" format.
                File.WriteAllLines(Path.Combine(targetPath, "agentcert.txt"), new[]
                {
                    "Subject: " + certificate.Subject,
                    "Issuer: " + certificate.Issuer,
                    "Thumbprint: " + certificate.Thumbprint,
                    "Serial number: " + certificate.SerialNumber,
                    "Not before: " + certificate.NotBefore.ToString("o"),
                    "Not after: " + certificate.NotAfter.ToString("o"),
                    "Has private key: " + certificate.HasPrivateKey,
                });
            });
        }

        /// <summary>
        /// Writes the machine, the runtime and the agent's identity and server (sysinfo.txt).
        /// </summary>
        public static void GeneralChecks(string targetPath)
        {
            Run("write the system information", () =>
            {
                // Each value is concatenated with its label, so a null from a CoreManagementAgent
                // getter shows as an empty value rather than failing.
                File.WriteAllLines(Path.Combine(targetPath, "sysinfo.txt"), new[]
                {
                    "Computer name: " + Environment.MachineName,
                    "OS version: " + Environment.OSVersion,
                    "64-bit OS: " + Environment.Is64BitOperatingSystem,
                    "CLR version: " + Environment.Version,
                    "Time: " + DateTimeOffset.Now.ToString("o"),
                    "Agent id: " + CoreManagementAgent.GetAmsAgentId(),
                    "Install path: " + CoreManagementAgent.GetAgentBaseInstallPath(),
                    "Base url: " + CoreManagementAgent.GetAmsBaseUrlOriginal(),
                    "Base url override: " + CoreManagementAgent.GetAmsBaseUrlOverride(),
                    "Attached platform id: " + CoreManagementAgent.AttachedPlatformId,
                });
            });
        }

        /// <summary>
        /// The what text completes the logged "Failed to {0}" message, so it is a verb phrase such
        /// as "export the server certificate".
        /// </summary>
        private static void Run(string what, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                // The exception is swallowed after logging, so callers get no signal that the part
                // failed.
                Logger.Exception(ex, "Failed to {0} for the support file", what);
            }
        }

        /// <summary>
        /// Recursive: writes this key's header and values, then each subkey depth-first, so a
        /// parent always precedes its children as in a .reg file.
        /// </summary>
        private static void AppendKey(StringBuilder text, RegistryKey key)
        {
            text.Append("\r\n[").Append(key.Name).Append("]\r\n");
            foreach (var name in key.GetValueNames())
            {
                // An empty value name is the key's default value, written as @.
                text.Append(name.Length == 0 ? "@" : Quote(name)).Append('=');
                // DoNotExpandEnvironmentNames keeps %VAR% text unexpanded, so an expandable string
                // is exported as stored.
                var value = key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                switch (key.GetValueKind(name))
                {
                    case RegistryValueKind.String:
                        text.Append(Quote((string)value));
                        break;
                    case RegistryValueKind.DWord:
                        // Eight hex digits: 255 becomes dword:000000ff, and -1 becomes
                        // dword:ffffffff.
                        text.Append("dword:").Append(((int)value).ToString("x8"));
                        break;
                    case RegistryValueKind.QWord:
                        // The long's bytes in machine order: on a little-endian machine, 1 becomes
                        // hex(b):01,00,00,00,00,00,00,00.
                        text.Append("hex(b):").Append(Hex(BitConverter.GetBytes((long)value)));
                        break;
                    case RegistryValueKind.ExpandString:
                        // UTF-16 bytes plus a terminating null: "A" becomes hex(2):41,00,00,00.
                        text.Append("hex(2):").Append(Hex(Encoding.Unicode.GetBytes((string)value + "\0")));
                        break;
                    case RegistryValueKind.MultiString:
                        // Each string gets its own null terminator and the list one more: {"A"}
                        // becomes hex(7):41,00,00,00,00,00.
                        text.Append("hex(7):").Append(Hex(Encoding.Unicode.GetBytes(string.Concat(((string[])value).Select(s => s + "\0")) + "\0")));
                        break;
                    default:
                        // Binary and other kinds are written as raw bytes; a value that is not a
                        // byte array gives an empty list.
                        text.Append("hex:").Append(Hex(value as byte[] ?? new byte[0]));
                        break;
                }
                text.Append("\r\n");
            }
            foreach (var subKeyName in key.GetSubKeyNames())
            {
                // Each subkey handle is released once its whole subtree has been written.
                using (var subKey = key.OpenSubKey(subKeyName, false))
                {
                    AppendKey(text, subKey);
                }
            }
        }

        private static string Quote(string s)
        {
            // Backslashes are escaped first, so the backslashes added for quotes are not doubled
            // again: C:\x becomes "C:\\x".
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        private static string Hex(byte[] bytes)
        {
            // Lower-case two-digit hex joined by commas: {1, 255} gives 01,ff, and an empty array
            // gives an empty string.
            return string.Join(",", bytes.Select(b => b.ToString("x2")));
        }
    }
}
