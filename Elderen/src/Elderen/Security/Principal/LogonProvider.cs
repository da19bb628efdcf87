namespace Elderen.Security.Principal {
    /// <summary>
    /// The dwLogonProvider of LogonUser.
    /// </summary>
    public enum LogonProvider {
        LOGON32_PROVIDER_DEFAULT = 0,
        LOGON32_PROVIDER_WINNT35 = 1,
        LOGON32_PROVIDER_WINNT40 = 2,
        LOGON32_PROVIDER_WINNT50 = 3
    }
}
