using System;
using Elderen.Agent;
using Microsoft.Extensions.DependencyInjection;

namespace Security.Tests.ClientItems
{
	/// <summary>
	/// The agent's container as the service builds it (AgentEnvironment, then AgentResolver over the built
	/// host), built once per run; made current again when another test replaced AgentResolver.Current.
	/// </summary>
	internal static class AgentHostFixture
	{
		private static readonly object _lock = new object();
		private static IServiceProvider _provider;
		private static IServiceCollection _services;

		public static void EnsureInitialized()
		{
			lock (_lock)
			{
				if (_provider == null)
				{
					var builder = AgentEnvironment.Initialize();
					_provider = builder.Build().Services;
					_services = builder.Services;
				}
				if (AgentResolver.Current?.GetServiceProvider() != _provider)
				{
					AgentResolver.Initialize(_provider, _services);
				}
			}
		}
	}
}
