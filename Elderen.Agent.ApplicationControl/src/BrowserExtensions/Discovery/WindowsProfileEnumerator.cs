/*
 * Yields user profiles lazily from the HKLM ProfileList registry key. It keeps only non-service
 * SIDs whose profile folder has an NTUSER.DAT file and a Chrome, Edge or Firefox data folder. The
 * registry key stays open until enumeration ends, and a failure reading one profile is logged and
 * skips only that profile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elderen.Agent.ApplicationControl.BrowserExtensions.Models;
using Elderen.Diagnostics;
using Microsoft.Win32;

namespace Elderen.Agent.ApplicationControl.BrowserExtensions.Discovery
{
    /// <summary>
    /// Enumerates Windows user profiles from the registry (HKLM ProfileList).
    /// Skips system accounts and profiles without browser data.
    /// </summary>
    public class WindowsProfileEnumerator : IUserProfileEnumerator
    {
        /// <summary>
        /// Entries are compared as case-insensitive prefixes; the last two end in a dash, so they
        /// match only SIDs with further sub-authorities, such as S-1-5-80-123.
        /// </summary>
        private static readonly string[] SkipSidPrefixes =
        {
            "S-1-5-18", // Local System
            "S-1-5-19", // Local Service
            "S-1-5-20", // Network Service
            "S-1-5-80-", // Service accounts
            "S-1-5-82-"  // Service accounts
        };

        private const string ProfileListPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList";

        public IEnumerable<UserProfile> EnumerateProfiles()
        {
            using (var profileList = Registry.LocalMachine.OpenSubKey(ProfileListPath))
            {
                // A missing ProfileList key yields an empty sequence rather than throwing.
                if (profileList == null)
                    yield break;

                var sids = profileList.GetSubKeyNames();
                foreach (var sid in sids)
                {
                    if (SkipSidPrefixes.Any(prefix => sid.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)))
                        continue;

                    // The profile is built inside the try block and yielded outside it, because C#
                    // does not allow yield return in a try block that has a catch clause.
                    UserProfile profile = null;
                    try
                    {
                        // A subkey that has disappeared opens as null, and the ?. operator turns
                        // that into a skipped profile.
                        using (var profileKey = profileList.OpenSubKey(sid))
                        {
                            var profileImagePath = profileKey?.GetValue("ProfileImagePath") as string;
                            if (string.IsNullOrEmpty(profileImagePath))
                                continue;

                            var ntUserDat = Path.Combine(profileImagePath, "NTUSER.DAT");
                            if (!File.Exists(ntUserDat))
                                continue;

                            if (!HasAnyBrowserData(profileImagePath))
                                continue;

                            var username = Path.GetFileName(profileImagePath);
                            profile = new UserProfile(sid, username, profileImagePath);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Warning("WindowsProfileEnumerator: Skipping profile SID {0}: {1}", sid, ex.Message);
                        Logger.Exception(ex, "WindowsProfileEnumerator: Error reading profile for SID {0}", sid);
                        continue;
                    }

                    if (profile != null)
                        yield return profile;
                }
            }
        }

        private static bool HasAnyBrowserData(string profilePath)
        {
            var chromeUserData = Path.Combine(profilePath, @"AppData\Local\Google\Chrome\User Data");
            var edgeUserData = Path.Combine(profilePath, @"AppData\Local\Microsoft\Edge\User Data");
            var firefoxProfiles = Path.Combine(profilePath, @"AppData\Roaming\Mozilla\Firefox");

            // Checks only that the folder exists, so an empty browser folder still counts.
            return Directory.Exists(chromeUserData) || Directory.Exists(edgeUserData) || Directory.Exists(firefoxProfiles);
        }
    }
}
