/*
 * Resolves services in two ways: through ServiceLocation inside a ServiceLocationContext over a
 * Unity container, and through ServiceProviderResolver over a Microsoft.Extensions provider.
 * Greeter is the one registered implementation and IUnregistered is never registered. Consumer is
 * an unregistered class whose constructor needs an IGreeter.
 */
using Elderen;
using Elderen.Context;
using Microsoft.Extensions.DependencyInjection;
using Unity;
using Unity.Lifetime;
using Xunit;
using Zendedex;
using Zendedex.Resolution;

namespace Security.Tests.Resolution
{
	/// <summary>Service location over Unity and over a Microsoft.Extensions service provider.</summary>
	public class ServiceLocationTests
	{
		public interface IGreeter { string Greet(); }

		public interface IUnregistered { }

		public sealed class Greeter : IGreeter { public string Greet() => "hello"; }

		public sealed class Consumer
		{
			public IGreeter Greeter { get; }
			public Consumer(IGreeter greeter) { Greeter = greeter; }
		}

		[Fact]
		public void ServiceLocationResolvesFromTheContextContainer()
		{
			var container = new UnityContainer();
			// Container-controlled lifetime gives one Greeter per container, so both resolution
			// paths below return the same instance.
			container.RegisterType<IGreeter, Greeter>(new ContainerControlledLifetimeManager());

			using (new ServiceLocationContext(container))
			{
				Assert.Equal("hello", ServiceLocation.Resolve<IGreeter>().Greet());
				Assert.Same(ServiceLocation.Resolve<IGreeter>(), new UnityResolver(container).Resolve<IGreeter>());
			}
			// Disposing the context clears the current context, while the container can still be
			// queried directly.
			Assert.Null(ServiceLocationContext.GetCurrentContext());
			Assert.False(new UnityResolver(container).TryResolve<IUnregistered>().Resolved);
		}

		[Fact]
		public void ServiceProviderResolverResolvesRegisteredKeyedAndConstructedTypes()
		{
			var services = new ServiceCollection();
			services.AddSingleton<IGreeter, Greeter>();
			services.AddKeyedSingleton<IGreeter, Greeter>("named");
			var resolver = new ServiceProviderResolver(services.BuildServiceProvider());

			Assert.Equal("hello", resolver.Resolve<IGreeter>().Greet());
			Assert.True(resolver.TryResolve<IGreeter>("named").Resolved);
			Assert.False(resolver.TryResolve<IUnregistered>().Resolved);
			// An unregistered class is built with its constructor's dependencies resolved.
			Assert.Same(resolver.Resolve<IGreeter>(), resolver.Resolve<Consumer>().Greeter);
			Assert.Throws<Zendedex.Resolution.ResolutionFailedException>(() => resolver.Resolve<IUnregistered>());
		}
	}
}
