using System;
using System.Text.RegularExpressions;

namespace SyraTec.Helpers
{
    public class Commandline
    {
        /// <summary>
        /// Expects a non-empty string, because cmdline[0] throws on an empty one. The outer quotes
        /// are removed only when the string is wrapped in quotes and an odd number of quotes is
        /// counted between index 1 and Length - 2.
        /// </summary>
        public static string ValidatedCommandline(string cmdline)
        {
            //if the cmdline is already enclosed in double quotes don't add more
            string validatedCmdline;
            if (cmdline[0] == '"' && cmdline[cmdline.Length - 1] == '"')
            {
                var doubleQuotes = 0;
                //ignore it's already started and ended with double quotes 
                for (var i = 1; i < cmdline.Length - 2; i++)
                {
                    if (cmdline[i] == '"')
                    {
                        doubleQuotes++;
                    }
                }

                if (doubleQuotes % 2 != 0)
                {
                    validatedCmdline = cmdline.Substring(1, cmdline.Length - 2);
                }
                else
                {
                    validatedCmdline = cmdline;
                }
            }
            else
            {
                validatedCmdline = cmdline;
            }

            return validatedCmdline;
        }

        // Matches a command that starts with the bare executable name "msiexec" (without any
        // path prefix), optionally followed by ".exe".  Uses a lookahead (\s, /, or end-of-string)
        // so that prefixes like "msiexecx" don't match.
        private static readonly Regex msiexecRegex = new Regex(
            @"^msiexec(\.exe)?(?=[\s/]|$)",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        // Rewrites bare "msiexec" commands to the full path under
        // Environment.SystemDirectory. Absolute paths are passed through untouched.
        public static string NormalizeMsiexecCommand(string command)
        {
            if (string.IsNullOrEmpty(command))
            {
                return command;
            }

            // A command that starts with a path, such as "C:\x\msiexec.exe", fails the start
            // anchor and is returned unchanged.
            Match match = msiexecRegex.Match(command);
            if (!match.Success)
            {
                return command;
            }

            // Whitespace after the name is dropped and one space is put back. For example,
            // "msiexec/x {id}" becomes the full path followed by " /x {id}".
            string rest = command.Substring(match.Length).TrimStart();
            if (rest.Length == 0)
            {
                return Environment.SystemDirectory + @"\msiexec.exe";
            }
            return Environment.SystemDirectory + @"\msiexec.exe " + rest;
        }
    }
}
