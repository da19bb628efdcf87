using System;
using System.IO;
using System.Linq;

namespace Elderen.Agent.ApplicationControl.Utils
{
    public static class DirectoryUtil
    {
        /// <summary>
        /// Checks for either special paths or system folders
        /// </summary>
        public static bool IsASystemOrSpecialPath(string path)
        {
            //Need to exist
            if (!Directory.Exists(path)) return false;

            // Throws if the directory is removed between the existence check and this call.
            FileAttributes attributes = File.GetAttributes(path);

            //Need to be a directory
            if (!attributes.HasFlag(FileAttributes.Directory)) return false;
            //System folder
            if (attributes.HasFlag(FileAttributes.System)) return true;

            //Special folder temp
            if (Path.GetTempPath() == path || Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) == path) return true;

            //Special folder
            if (Enum.GetValues(typeof(Environment.SpecialFolder)).OfType<Environment.SpecialFolder>().Any(
                specialFolder => Environment.GetFolderPath(specialFolder) == path)) return true;

            return false;
        }

        /// <summary>
        /// Determines if the supplied directory contains no files and no subdirectories
        /// </summary>
        public static bool IsEmptyPath(string path)
        {
            // Throws if the directory does not exist.
            return !Directory.EnumerateFiles(path).Any() && !Directory.EnumerateDirectories(path).Any();
        }
    }
}
