/*
 * Names the LogonUser logon types with their fixed Win32 numbers, which must not change. No member
 * has the value 0, 1 or 6.
 */
namespace Elderen.Security.Principal {
    /// <summary>
    /// The dwLogonType of LogonUser.
    /// </summary>
    public enum LogonType {
        LOGON32_LOGON_INTERACTIVE = 2,
        LOGON32_LOGON_NETWORK = 3,
        LOGON32_LOGON_BATCH = 4,
        LOGON32_LOGON_SERVICE = 5,
        LOGON32_LOGON_UNLOCK = 7,
        LOGON32_LOGON_NETWORK_CLEARTEXT = 8,
        LOGON32_LOGON_NEW_CREDENTIALS = 9
    }
}
