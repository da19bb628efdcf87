namespace Elderen.Agent.Logging
{
    /// <summary>
    /// The agent's older name for the application log; it is Elderen's Zendedex.Logging.IApplicationLog.
    /// </summary>
    public interface IApplicationLog : Zendedex.Logging.IApplicationLog
    {
    }
}
