/*
 * Test-FileFilter loads the client item with the given FileFilterId and casts it to IFileFilter.
 * It asks the filter about FileName and writes true for result code 0 and false for code 1. Any
 * other code is turned into an exception and thrown.
 */
using System;
using System.Management.Automation;
using System.Runtime.InteropServices;

using Elderen.Agent.Automation;
using Elderen.Agent.ClientItems;
using Elderen.Agent.FileInventory.Interop;
using Elderen.Agent.Management;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Agent.FileInventory.Automation
{
    [Cmdlet(VerbsDiagnostic.Test, "FileFilter")]
    [Guid("c8e2de5c-f7cc-4a67-87ed-e91bb743c026")]
    public class TestFileFilter : BaseElderenAgentCmdlet
    {
        /// <summary>
        /// This derives from BaseElderenAgentCmdlet, not the file inventory base, so it runs the
        /// initialisation itself.
        /// </summary>
        static TestFileFilter()
        {
            FileInventoryAgent.EnsureInitialised();
        }

        private string _fileName;
        private Guid _fileFilterId;

        [Parameter(
            Position = 0,
            Mandatory = true)]
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        [Parameter(
            Position = 1,
            Mandatory = true)]
        public Guid FileFilterId
        {
            get { return _fileFilterId; }
            set { _fileFilterId = value; }
        }

        protected override void ProcessRecord()
        {
            var baseUrl = CoreManagementAgent.GetAmsBaseAgentUrl();
            var amsAgentId = CoreManagementAgent.GetAmsAgentId();

            IClientItemManager itemManagerLib = new ClientItemManager();

            IClientItem clientItem;
            // The id is passed in the default hyphenated form without braces, unlike the braced
            // form the inventory cmdlets give the scan engine.
            itemManagerLib.GetClientItem( FileFilterId.ToString(), out clientItem );

            // The cast throws InvalidCastException if the loaded item does not implement
            // IFileFilter.
            var fileFilter = (IFileFilter)clientItem;

            // The filter receives an empty PropertyBag, and its contents are not read afterwards.
            var pageDefs = new PropertyBag();

            var hr = fileFilter.DoesFileFilterApply( 0, _fileName, pageDefs );
            if( hr == 0 )
            {
                WriteObject( true );
            }
            else if( hr == 1 )
            {
                WriteObject( false );
            }
            else
            {
                // For example, an E_INVALIDARG result (0x80070057) is thrown as an
                // ArgumentException.
                throw Marshal.GetExceptionForHR( hr );
            }
        }
    }
}
