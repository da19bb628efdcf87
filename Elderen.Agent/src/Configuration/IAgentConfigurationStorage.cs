using System;
using System.Collections.Generic;

namespace Elderen.Agent.Configuration
{
    /// <summary>
    /// The low-level store of the agent configuration values.
    /// </summary>
    public interface IAgentConfigurationStorage
    {
        Guid? GetGuidValue(string name);

        IEnumerable<Guid> GetGuidValues(string name);

        void SetValue(string name, Guid? value);

        void SetValues(string name, IEnumerable<Guid> values);
    }
}
