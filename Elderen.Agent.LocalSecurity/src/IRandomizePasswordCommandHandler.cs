/*
 * Contract for password randomization. The three cmdlets shown here resolve it and pass their
 * parameters through in this order.
 */
using System;

namespace Elderen.Agent.LocalSecurity
{
    public interface IRandomizePasswordCommandHandler
    {
        void RandomizePassword(string accountName, int? relativeId,
            bool requireChangeAuthorization, int passwordLength,
            bool useUpper, bool useLower, bool useNumbers, bool useSymbols,
            Guid? targetId, Guid? policyId
        );
    }
}
