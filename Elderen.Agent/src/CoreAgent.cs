namespace Elderen.Agent
{
    /// <summary>
    /// The agent core of this assembly, as the WMI class ElderenAgent (CoreManagementAgent)
    /// reports it: its name and this assembly's version.
    /// </summary>
    public static class CoreAgent
    {
    }
}
