/*
 * Registers the agent as a Windows service when the installer infrastructure runs.
 * InitializeComponent builds a process installer that runs under LocalSystem and a service
 * installer with delayed automatic start, then adds both to Installers so that Install, Commit,
 * Rollback and Uninstall cascade to them.
 */
using System.Collections.Generic;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Elderen.Agent.Service
{
	/// <summary>
	/// RunInstaller(true) lets the AssemblyInstaller created in Program.Install discover this
	/// class.
	/// </summary>
	[System.ComponentModel.RunInstaller(true)]
	public class AgentServiceInstaller : System.Configuration.Install.Installer
	{
		private System.ComponentModel.IContainer components;
		private System.ServiceProcess.ServiceProcessInstaller AgentServiceProcessInstaller;
		private System.ServiceProcess.ServiceInstaller serviceInstaller;

		public AgentServiceInstaller()
		{
			InitializeComponent();
		}

		private void serviceProcessInstaller1_AfterInstall(object sender, InstallEventArgs e)
		{
		}

		private void AgentServiceProcessInstaller_AfterRollback(object sender, InstallEventArgs e)
		{
			
		}

		private void AgentServiceProcessInstaller_Committed(object sender, InstallEventArgs e)
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}


		
		[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
		{
			this.AgentServiceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
			this.serviceInstaller = new System.ServiceProcess.ServiceInstaller();
			// 
			// AgentServiceProcessInstaller
			// 
			this.AgentServiceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
			this.AgentServiceProcessInstaller.Password = null;
			this.AgentServiceProcessInstaller.Username = null;
			this.AgentServiceProcessInstaller.Committed += new System.Configuration.Install.InstallEventHandler(this.AgentServiceProcessInstaller_Committed);
			this.AgentServiceProcessInstaller.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.serviceProcessInstaller1_AfterInstall);
			this.AgentServiceProcessInstaller.AfterRollback += new System.Configuration.Install.InstallEventHandler(this.AgentServiceProcessInstaller_AfterRollback);

			// 
			// serviceInstaller
			// 
			this.serviceInstaller.DelayedAutoStart = true;
			this.serviceInstaller.Description = "Dratanor Privilege Manager System Management Agent";
			this.serviceInstaller.DisplayName = "Dratanor Privilege Manager Core Agent";
			this.serviceInstaller.ServiceName = "ElderenAgent";
			this.serviceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;

			// 
			// AgentServiceInstaller
			// 
			this.Installers.AddRange(new System.Configuration.Install.Installer[] {this.AgentServiceProcessInstaller, this.serviceInstaller});


		}
	}
}
