using System;
using System.Runtime.InteropServices;
using Elderen;
using Elderen.Diagnostics;
using Zendedex;
using Zendedex.Attributes;

namespace Elderen.Agent.Interop
{
    /// <summary>
    /// The COM class object of an exported class: each CreateInstance resolves the class through
    /// the resolver, a new instance when its ExportClassFactoryType is Transient, otherwise the
    /// one instance this class object keeps (the service runs as one user, so PerUser is one too).
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class ExportClassFactory : IClassFactory
    {
        private readonly Type _type;
        private readonly ExportClassFactoryType _factoryType;
        private readonly IResolver _resolver;
        private readonly SafeLazy<object> _instance;

        public ExportClassFactory(Type type, ExportClassFactoryType factoryType, IResolver resolver)
        {
            _type = type ?? throw new ArgumentNullException(nameof(type));
            _factoryType = factoryType;
            _resolver = resolver ?? throw new ArgumentNullException(nameof(resolver));
            _instance = new SafeLazy<object>(() => _resolver.Resolve2(_type));
        }

        public Type ClassType => _type;

        public int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject)
        {
            ppvObject = IntPtr.Zero;
            if (pUnkOuter != IntPtr.Zero)
            {
                return ComApi.CLASS_E_NOAGGREGATION;
            }
            try
            {
                var instance = _factoryType == ExportClassFactoryType.Transient ? _resolver.Resolve2(_type) : _instance.Value;
                var unknown = Marshal.GetIUnknownForObject(instance);
                try
                {
                    return Marshal.QueryInterface(unknown, ref riid, out ppvObject);
                }
                finally
                {
                    Marshal.Release(unknown);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to create COM class {0}", _type.FullName);
                return Marshal.GetHRForException(ex);
            }
        }

        public int LockServer(bool fLock)
        {
            return ComApi.S_OK;
        }
    }
}
