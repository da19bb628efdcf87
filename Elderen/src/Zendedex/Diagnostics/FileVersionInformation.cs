/*
 * Holds version-resource data for a file: string-table entries in a private dictionary keyed by
 * name, plus the numeric fixed-info fields. Setters are internal, so the values are filled from
 * within the assembly. The named string properties read through the indexer, the version parts
 * read from FileVer and ProductVer, and the Is* flags test FileFlags. Lookups on the indexer yield
 * null instead of throwing. VS_FIXEDFILEINFO mirrors the Win32 fixed file info layout of thirteen
 * 32-bit fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zendedex.Diagnostics
{
    public class FileVersionInformation
    {
        /// <summary>
        /// Records a failure hit while gathering the data; HasException just checks it for null.
        /// </summary>
        public Exception Exception { get; internal set; }

        public bool HasException => (Exception != null);

        public string FileName { get; internal set; }

        /// <summary>
        /// Returns null for a missing key or a null dictionary, and also for a null key, whose
        /// ArgumentNullException is caught.
        /// </summary>
        public string this[string _Key]
        {
            get
            {
                try
                {
                    string value = null;
                    // With a null dictionary the ?. yields a null bool?, which is != true, so null
                    // is returned.
                    return _Properties?.TryGetValue(_Key, out value) != true
                           ? null
                           : value;
                }
                catch (Exception)
                {
                    return null;
                }
            }

            internal set
            {
                try
                {
                    // Removing first makes the set a replace, and a null or empty value therefore
                    // deletes the key instead of storing it.
                    _Properties?.Remove(_Key);
                    if (string.IsNullOrEmpty(value))
                    {
                        return;
                    }

                    _Properties?.Add(_Key, value);
                }
                catch (Exception)
                {
                    /* Intentionally swallowed for usage ease. Check exceptions upfront. */
                }
            }
        }

        /// <summary>
        /// Reads the current dictionary's key collection; because SetKeysAndValues swaps in a new
        /// dictionary, a collection obtained earlier keeps reflecting the old one.
        /// </summary>
        public IEnumerable<string> Keys => _Properties.Keys;

        public string Comments => this["Comments"];

        public string CompanyName => this["CompanyName"];

        public int FileBuildPart => FileVer.Build;

        public string FileDescription => this["FileDescription"];

        public int FileMajorPart => FileVer.Major;

        public int FileMinorPart => FileVer.Minor;

        public int FilePrivatePart => FileVer.Revision;

        public string FileVersion => FileVer.ToString();

        public string InternalName => this["InternalName"];

        /// <summary>
        /// Tests FileFlags directly; FileFlagsMask is not applied.
        /// </summary>
        public bool IsDebug => FileFlags.HasFlag(FileVersionInformationFileFlags.VS_FF_DEBUG);

        public bool IsPatched => FileFlags.HasFlag(FileVersionInformationFileFlags.VS_FF_PATCHED);

        public bool IsPreRelease => FileFlags.HasFlag(FileVersionInformationFileFlags.VS_FF_PRERELEASE);

        public bool IsPrivateBuild => FileFlags.HasFlag(FileVersionInformationFileFlags.VS_FF_PRIVATEBUILD);

        public bool IsSpecialBuild => FileFlags.HasFlag(FileVersionInformationFileFlags.VS_FF_SPECIALBUILD);

        public string LegalCopyright => this["LegalCopyright"];

        public string LegalTrademarks => this["LegalTrademarks"];

        public string OriginalFilename => this["OriginalFilename"];

        public string PrivateBuild => this["PrivateBuild"];

        public int ProductBuildPart => ProductVer.Build;

        public int ProductMajorPart => ProductVer.Major;

        public int ProductMinorPart => ProductVer.Minor;

        public string ProductName => this["ProductName"];

        public int ProductPrivatePart => ProductVer.Revision;

        public string ProductVersion => ProductVer.ToString();

        public string SpecialBuild => this["SpecialBuild"];

        public bool HasFixedFileInfo { get; internal set; }

        public uint Signature { get; internal set; }

        public uint FileVersionInformationVersion { get; internal set; }

        public FileVersionInformationFileFlags FileFlagsMask { get; internal set; }

        public FileVersionInformationFileFlags FileFlags { get; internal set; }

        public FileVersionInformationFileOSType FileOS { get; internal set; }

        public FileVersionInformationFileType FileType { get; internal set; }

        public uint FileSubType { get; internal set; }

        /// <summary>
        /// Defaults to four zero components, so every part reads 0 until set; a Version built with
        /// fewer components would report -1 for the missing ones.
        /// </summary>
        public Version FileVer { get; internal set; } = Version.Parse("0.0.0.0");

        public Version ProductVer { get; internal set; } = Version.Parse("0.0.0.0");

        /// <summary>
        /// MinValue stands for no file date.
        /// </summary>
        public DateTimeOffset FileDate { get; internal set; } = DateTimeOffset.MinValue;

        private Dictionary<string, string> _Properties = new Dictionary<string, string>();

        internal FileVersionInformation()
        {
        }

        /// <summary>
        /// Copies the given entries into a new dictionary, so later changes to the source do not
        /// show here. Null or empty input gives an empty dictionary; the method returns false only
        /// if copying throws, in which case the dictionary is also left empty.
        /// </summary>
        internal bool SetKeysAndValues(IDictionary<string, string> _KeysAndValues)
        {
            try
            {
                if (_KeysAndValues != null &&
                    _KeysAndValues.Any())
                {
                    // The copy uses the default ordinal, case-sensitive comparer, whatever
                    // comparer the source had, so "companyname" does not match "CompanyName".
                    _Properties = new Dictionary<string, string>(_KeysAndValues);
                }
                else
                {
                    _Properties = new Dictionary<string, string>();
                }

                return (true);
            }
            catch (Exception)
            {
                _Properties = new Dictionary<string, string>();
                return (false);
            }
        }
    }

    /// <summary>
    /// Thirteen uint fields in the same order as Win32 VS_FIXEDFILEINFO; each MS/LS pair packs two
    /// 16-bit version parts, with the high word first.
    /// </summary>
    internal struct VS_FIXEDFILEINFO
    {
        public uint Signature;
        public uint StructVersion;
        public uint FileVersionMS;
        public uint FileVersionLS;
        public uint ProductVersionMS;
        public uint ProductVersionLS;
        public uint FileFlagsMask;
        public uint FileFlags;
        public uint FileOS;
        public uint FileType;
        public uint FileSubType;
        public uint FileDateMS;
        public uint FileDateLS;

        /// <summary>
        /// The argument is ignored; the parameter exists only to give a constructor that explicitly
        /// zeroes every field.
        /// </summary>
        public VS_FIXEDFILEINFO(object _IgnoreThis)
        {
            Signature = 0;
            StructVersion = 0;
            FileVersionMS = 0;
            FileVersionLS = 0;
            ProductVersionMS = 0;
            ProductVersionLS = 0;
            FileFlagsMask = 0;
            FileFlags = 0;
            FileOS = 0;
            FileType = 0;
            FileSubType = 0;
            FileDateMS = 0;
            FileDateLS = 0;
        }
    }
}
