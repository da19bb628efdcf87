using System.Collections;
using System.Configuration.Install;
using System.Management.Instrumentation;

namespace Elderen.Agent.Management
{
    /// <summary>
    /// Installer (installutil) for the WMI provider classes ([ManagementEntity]) of the
    /// assembly that holds the derived installer: registers them with WMI on install and removes
    /// them on uninstall.
    /// </summary>
    public class ElderenManagementInstaller : Installer
    {
        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            InstrumentationManager.RegisterAssembly(GetType().Assembly);
        }

        public override void Uninstall(IDictionary savedState)
        {
            InstrumentationManager.UnregisterAssembly(GetType().Assembly);
            base.Uninstall(savedState);
        }

        /// <summary>
        /// Lets a derived installer change the MOF text of the install and uninstall schema.
        /// RegisterAssembly generates and compiles the schema itself, so no text is passed here yet.
        /// </summary>
        protected virtual void OnUpdateMof(ref string mofInstall, ref string mofUninstall)
        {
        }
    }
}
