/*
 * Exposes Set-RandomizedPassword, which randomizes a local account password identified by RID,
 * account name, or both. Neither is required, and ProcessRecord does no check of its own. It
 * passes every value to the resolved IRandomizePasswordCommandHandler, with the optional TargetId
 * and the internal item id as policy id. Defaults are length 12, all character classes on, and
 * change authorization required.
 */
using System;
using System.Management.Automation;
using Elderen.Agent.LocalSecurity.Interop;

namespace Elderen.Agent.LocalSecurity.Automation
{
    [Cmdlet(VerbsCommon.Set, "RandomizedPassword")]
    public class RandomizePasswordCommand : BaseLocalSecurityAgentPSCmdlet
    {
        private int _passwordLength = 12;
        private bool _requireChangeAuthorization = true;
        private bool _useUpperCase = true;
        private bool _useLowerCase = true;
        private bool _useNumbers = true;
        private bool _useSymbols = true;
        private Guid? _targetId;
        private string _accountName;
        private int? _relativeId;


        public RandomizePasswordCommand()
        {
        }

        [Parameter(Position = 0, Mandatory = false)]
        public int? RelativeId
        {
            get { return _relativeId; }
            set { _relativeId = value; }
        }

        [Parameter(Position = 1, Mandatory = false)]
        public string AccountName
        {
            get { return _accountName; }
            set { _accountName = value; }
        }

        [Parameter(Position = 2, Mandatory = false)]
        public int PasswordLength
        {
            get { return _passwordLength; }
            set { _passwordLength = value; }
        }

        [Parameter(Position = 3, Mandatory = false)]
        public bool RequireChangeAuthorization
        {
            get { return _requireChangeAuthorization; }
            set { _requireChangeAuthorization = value; }
        }

        [Parameter(Position = 4, Mandatory = false)]
        public bool UseLowerCase
        {
            get { return _useLowerCase; }
            set { _useLowerCase = value; }
        }

        [Parameter(Position = 5, Mandatory = false)]
        public bool UseUpperCase
        {
            get { return _useUpperCase; }
            set { _useUpperCase = value; }
        }

        [Parameter(Position = 6, Mandatory = false)]
        public bool UseSymbols
        {
            get { return _useSymbols; }
            set { _useSymbols = value; }
        }

        [Parameter(Position = 7, Mandatory = false)]
        public bool UseNumbers
        {
            get { return _useNumbers; }
            set { _useNumbers = value; }
        }

        /// <summary>
        /// Only this parameter names the "Default" set. The others name no set, so they belong to
        /// every set.
        /// </summary>
        [Parameter(ParameterSetName = "Default", Position = 8, Mandatory = false)]
        public Guid? TargetId
        {
            get { return _targetId; }
            set { _targetId = value; }
        }

        protected override void ProcessRecord()
        {
            var handler = AgentResolver.Current.Resolve<IRandomizePasswordCommandHandler>();
            // A null AccountName, RelativeId or TargetId is passed through unchanged. As with the
            // positional order, UseLowerCase comes before UseUpperCase here but after it in the
            // handler call.
            handler.RandomizePassword(
                AccountName,
                RelativeId,
                RequireChangeAuthorization,
                PasswordLength,
                UseUpperCase,
                UseLowerCase,
                UseNumbers,
                UseSymbols,
                TargetId,
                GetInternalItemId()
            );
        }
    }
}
