/*
 * Sets up both ends of a .NET Remoting IPC link to the ACS service. CreateACSIPC registers a
 * secured IpcServerChannel and publishes LocalAcsControlIpc. GetLocalACSControl returns a client
 * proxy for the matching ipc URL, and DestroyACSIPC unregisters the server channel. The server
 * channel is held in a static field shared by the create and destroy calls.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.AccessControl;
using System.Security.Principal;
using Elderen.Agent.ApplicationControl.Interop;
using Elderen.Diagnostics;

namespace Elderen.Agent.ApplicationControl.Services
{
	public class LocalAcsControlFactory
	{
		/// <summary>
		/// Made of IpcChannelName and IpcChannelUri. All three must change together, or clients
		/// will address a port or URI nobody serves.
		/// </summary>
		const string LocalControlUrl = "ipc://Elderen.Agent.ACS/LocalAcsControlIpc.rem";
		const string IpcFriendlyName = "ElderenACSAgentIpc";

		const string IpcChannelName = "Elderen.Agent.ACS";
		const string IpcChannelUri = "LocalAcsControlIpc.rem";
		private static IpcServerChannel _ipcServerChannel;

		public static ILocalAcsControl GetLocalACSControl(bool register = true)
		{
			// ApprovedExitCodeCOMProvider passes false. With true, a client channel with
			// impersonation and security enabled is registered before the proxy is made.
			if (register)
				RegisterIpcChannel();

			var channelProperties = new ChannelDataStore(new[] { LocalControlUrl })
			{
				["tokenimpersonationlevel"] = TokenImpersonationLevel.Impersonation,
				["secure"] = true,
				["name"] = IpcFriendlyName
			};
			// GetObject only builds a proxy and does not contact the server. Connection or
			// security errors appear on the first method call.
			return (ILocalAcsControl)Activator.GetObject(typeof(ILocalAcsControl), LocalControlUrl, channelProperties);
		}

		public static void CreateACSIPC()
		{
			try
			{
				_ipcServerChannel = CreateIpcChannel(IpcChannelName);
				// SingleCall creates a new LocalAcsControlIpc for every call, so no state is kept
				// between calls.
				RemotingConfiguration.RegisterWellKnownServiceType(
					new WellKnownServiceTypeEntry(typeof(LocalAcsControlIpc), IpcChannelUri, WellKnownObjectMode.SingleCall));
			}
			catch (Exception e)
			{
				Logger.Exception(e, "Failed to setup IPC for Elderen.Agent.ACS");
			}
		}

		public static void DestroyACSIPC()
		{
			if (_ipcServerChannel != null)
			{
				try
				{
					ChannelServices.UnregisterChannel(_ipcServerChannel);
                    // Cleared only after a successful unregister. If unregistering throws, the
                    // field is kept and a later call tries again.
                    _ipcServerChannel = null;
				}
				catch (Exception e)
				{
					Logger.Exception(e, TraceEventType.Warning, "Failed to deregistered IPC Channel");
				}
			}
		}

		static void RegisterIpcChannel()
		{
			var channelProperties = new Hashtable {
                ["secure"] = true,
                ["tokenImpersonationLevel"] = TokenImpersonationLevel.Impersonation,
                ["name"] = IpcFriendlyName
            };
			ChannelServices.RegisterChannel(new IpcClientChannel(channelProperties, null), true);
		}

		static IpcServerChannel CreateIpcChannel(string channelName)
		{
			var props = new Hashtable
			{
				["name"] = IpcFriendlyName,
				["portName"] = channelName,
				["tokenimpersonationlevel"] = TokenImpersonationLevel.Impersonation,
				["secure"] = true
			};
			// The security descriptor from ServiceSecurity is applied to the server's named pipe
			// and limits which accounts can connect.
			var security = Agent.Services.ServiceSecurity.CreateDefaultIpcSd();
			var serverChannel = new IpcServerChannel(props, null, security)
			{
				IsSecured = true
			};

			// Passing true for ensureSecurity registers the channel with security on.
			ChannelServices.RegisterChannel(serverChannel, true);
			return serverChannel;
		}
	}
}
