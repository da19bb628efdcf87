/*
 * Installer class found by installer tools through RunInstaller(true); its constructor and every
 * override call straight into ElderenManagementInstaller, so installing, committing and MOF
 * editing behave exactly as in that base.
 */
using System.Collections;
using System.ComponentModel;

namespace Elderen.Agent.Management
{
    [RunInstaller(true)]
    public class WmiProviderInstaller : ElderenManagementInstaller
    {
        public WmiProviderInstaller()
            : base()
        {
        }

        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
        }

        public override void Install(IDictionary savedState)
        {
            base.Install(savedState);
        }

        protected override void OnUpdateMof(ref string mofInstall, ref string mofUninstall)
        {
            base.OnUpdateMof(ref mofInstall, ref mofUninstall);
        }
    }
}
