/*
 * Keeps a dot-separated chain of correlation ids in the logical call context, with the last
 * segment as the current id. Creating a context appends its id, or, for a root, replaces the whole
 * chain. Disposing a context removes its id only if that id is still the last segment. Get returns
 * one shared instance with no owned id, so it only reads the current id.
 */
using System;

namespace Zendedex.Context
{
    public sealed class CorrelationContextFactory : ICorrelationContextFactory
    {
        /// <summary>
        /// Created without an id, so its Dispose leaves the chain untouched.
        /// </summary>
        private readonly ICorrelationContext _current;

        public string CurrentCorrelationId => _current.CorrelationId;

        public CorrelationContextFactory()
        {
            _current = new CorrelationContext();
        }

        public ICorrelationContextRoot Create(string id, bool isRoot)
        {
            if (string.IsNullOrEmpty(id))
            {
                // A null or empty id becomes a new GUID string, so the constructor's empty-id
                // check is never reached from here.
                id = Guid.NewGuid().ToString();
            }

            return new CorrelationContext(id, isRoot);
        }

        public ICorrelationContextRoot Create(string id)
        {
            // Non-root: the id nests under whatever chain is already present.
            return Create(id, false);
        }

        public ICorrelationContext Get() => _current;

        /// <summary>
        /// ownsContextId can differ from id, and Dispose removes the last segment only when it
        /// equals ownsContextId.
        /// </summary>
        internal static ICorrelationContext CreateInternal(string id, bool isRoot, string ownsContextId)
        {
            return new CorrelationContext(id, isRoot, ownsContextId);
        }

        private sealed class CorrelationContext : ICorrelationContextRoot
        {
            public const string LogicalThreadContextName = "CorrelationContext_Data";
            private readonly string _ownsContextId;

            public static string CorrelationData
            {
                // Static, so every instance reads and writes the same named logical-call-context
                // slot.
                get => (string)LogicalThreadContext.GetData(LogicalThreadContextName);
                set => LogicalThreadContext.SetData(LogicalThreadContextName, value);
            }

            public string CorrelationId
            {
                get
                {
                    string correlationData = CorrelationData;
                    if (!string.IsNullOrEmpty(correlationData))
                    {
                        // Example: "a.b.c" splits into three parts and yields "c".
                        var idsFromCorrelationData = correlationData.Split('.');
                        return idsFromCorrelationData[idsFromCorrelationData.Length - 1];
                    }
                    return null;
                }
            }

            public CorrelationContext()
            {
            }

            public CorrelationContext(string id, bool isRoot, string ownsContextId)
            {
                if (string.IsNullOrEmpty(id))
                {
                    throw new ArgumentException("id cannot be null or empty for an owned context", nameof(id));
                }

                string newCorrelationData;
                if (isRoot)
                {
                    // A root discards any existing chain; "a.b" followed by root "x" leaves "x".
                    newCorrelationData = id;
                }
                else
                {
                    var currentCorrelationData = CorrelationData;
                    // Example: current "a.b" plus id "c" gives "a.b.c"; with no current data the
                    // result is just "c".
                    newCorrelationData = !string.IsNullOrEmpty(currentCorrelationData)
                        ? $"{currentCorrelationData}.{id}"
                        : id;
                }

                CorrelationData = newCorrelationData;
                // A null or empty owner id makes Dispose a no-op.
                _ownsContextId = ownsContextId;
            }

            public CorrelationContext(string id, bool isRoot) : this(id, isRoot, id)
            {
            }

            public void Dispose()
            {
                if (!string.IsNullOrEmpty(_ownsContextId))
                {
                    var idsFromCorrelationData = CorrelationData;
                    if (!string.IsNullOrEmpty(idsFromCorrelationData))
                    {
                        var splitIds = idsFromCorrelationData.Split('.');
                        var topContextId = splitIds[splitIds.Length - 1];
                        // If the last segment is not this owner, for instance after a nested
                        // context was pushed and not disposed, nothing changes.
                        if (StringComparer.Ordinal.Equals(_ownsContextId, topContextId))
                        {
                            if (splitIds.Length > 1)
                            {
                                // Example: "a.b.c" with last segment "c" gives Substring(0, 5 - 1
                                // - 1 = 3), which is "a.b".
                                var newContextId = idsFromCorrelationData.Substring(0, idsFromCorrelationData.Length - topContextId.Length - 1);
                                CorrelationData = newContextId;
                            }
                            else
                            {
                                // Setting null frees the slot through
                                // LogicalThreadContext.SetData.
                                CorrelationData = null;
                            }
                        }
                    }
                }
            }
        }
    }
}
