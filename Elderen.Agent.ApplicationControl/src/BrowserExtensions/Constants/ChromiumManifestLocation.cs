/*
 * Named integer codes for an extension's install location. Each member has an explicit value, so
 * casting an integer to this enum maps by number, whatever the member order.
 */
namespace Elderen.Agent.ApplicationControl.BrowserExtensions.Constants
{
    public enum ChromiumManifestLocation
    {
        kInvalidLocation = 0,
        kInternal = 1,
        kExternalPref = 2,
        kExternalRegistry = 3,
        kUnpacked = 4,
        kComponent = 5,
        kExternalPrefDownload = 6,
        kExternalPolicyDownload = 7,
        kCommandLine = 8,
        kExternalPolicy = 9,
        kExternalComponent = 10,
    }
}
