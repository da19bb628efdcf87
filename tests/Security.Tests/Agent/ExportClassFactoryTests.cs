/*
 * Checks the COM class factories built for ComVisible classes: a class with no attribute gets a
 * new object from each CreateInstance, while one marked ExportClassFactoryType.Singleton gets the
 * same object each time. Objects are made through IClassFactory.CreateInstance asking for
 * IUnknown, as a COM client would ask.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Elderen.Agent;
using Elderen.Agent.Interop;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Zendedex.Attributes;

namespace Security.Tests.Agent
{
	/// <summary>The COM class objects the service registers for the ComVisible classes.</summary>
	public class ExportClassFactoryTests
	{
		[ComVisible(true)]
		public class TransientComClass
		{
		}

		[ComVisible(true)]
		[ExportClassFactoryType(ExportClassFactoryType.Singleton)]
		public class SingletonComClass
		{
		}

		[Fact]
		public void EachCreateInstanceResolvesATransientClassAndASingletonOnce()
		{
			var resolver = new AgentResolver(new ServiceCollection().BuildServiceProvider());
			var factories = ComClassObjects.GetClassFactories(resolver).ToDictionary(f => f.ClassType);

			object Create(Type type)
			{
				IClassFactory factory = factories[type];
				var iid = ComApi.IID_IUnknown;
				Assert.Equal(ComApi.S_OK, factory.CreateInstance(IntPtr.Zero, ref iid, out var unknown));
				try
				{
					return Marshal.GetObjectForIUnknown(unknown);
				}
				finally
				{
					// The pointer from CreateInstance holds its own reference; it is released once
					// the managed object has been obtained from it.
					Marshal.Release(unknown);
				}
			}

			Assert.IsType<TransientComClass>(Create(typeof(TransientComClass)));
			Assert.NotSame(Create(typeof(TransientComClass)), Create(typeof(TransientComClass)));
			Assert.IsType<SingletonComClass>(Create(typeof(SingletonComClass)));
			Assert.Same(Create(typeof(SingletonComClass)), Create(typeof(SingletonComClass)));
		}
	}
}
