using System;
using Elderen.Context;

namespace Elderen.Agent.ClientItems
{
    /// <summary>
    /// Defines the context for creating client items.
    /// </summary>
    public class ClientItemCreationContext : ContextBase<ClientItemCreationContext>
    {
        private Guid _classId;
        /// <summary>
        /// Class Id of item.
        /// </summary>
        public Guid ClassId
        {
            get { return _classId; }
            set { _classId = value; }
        }

        /// <summary>
        /// Inherited constructor.
        /// </summary>
        protected ClientItemCreationContext(Guid classId)
        {
            _classId = classId;
        }

        /// <summary>
        /// Creates and initializes a new client item context.
        /// </summary>
        public static ClientItemCreationContext CreateContext(Guid classId)
        {
            return new ClientItemCreationContext(classId);
        }
    }
}
