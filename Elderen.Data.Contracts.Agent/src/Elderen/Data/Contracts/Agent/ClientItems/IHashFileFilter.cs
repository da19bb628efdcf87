using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Elderen.Data.Contracts.Agent.ClientItems
{
    /// <summary>
    /// Defines an interface for having hashes recorded within a client item.
    /// </summary>
    [Guid("28066c14-e20b-4388-816e-2087d9fc4d00")]
    public interface IHashFileFilter : IFileFilterContract
    {
        ICollection<string> Sha1Hashes
        {
            get;
            set;
        }
        /// <summary>
        /// Hashes pairs each hash with an algorithm id, while Sha1Hashes holds bare strings. This
        /// type lives under the Zendedex namespace, not Elderen.
        /// </summary>
        Zendedex.Data.Contracts.Agent.AlgorithmIdAndHashesCollection Hashes { get; set; }
    }
}
