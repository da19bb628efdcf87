using System;

namespace Elderen.Agent.FileInventory.Managers
{
    /// <summary>
    /// A type holding information about actions on security catalogs, just their name and the action.
    /// </summary>
    public sealed class SecurityCatalogInfoAction
    {
        /// <summary>
        /// Both fields are set only by the constructor and are read-only afterwards.
        /// </summary>
        private string _name;
        /// <summary>
        /// The catalog name.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        private SecurityCatalogAction _action;
        /// <summary>
        /// The action for the security catalogs.
        /// </summary>
        public SecurityCatalogAction Action
        {
            get { return _action; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SecurityCatalogInfoAction()
        { }


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="action"></param>
        public SecurityCatalogInfoAction( string name, SecurityCatalogAction action )
        {
            _name = name;
            _action = action;
        }
    }
}
