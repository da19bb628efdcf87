/*
 * Works out, by reflection, the list of types a data contract serializer must be told about for a
 * root type or for a service method. It caches one builder per type, kept apart for static and
 * dynamic requests, and one per method. The first caller registers a new builder under a static
 * lock and then builds outside that lock. WalkType or WalkMethod records every reachable type in
 * the evaluation dictionary. BuildKnownTypeList then fetches a builder for each of those types and
 * merges their lists. Other threads wait on the builder's event, which Build signals when it ends,
 * and loading a data-contract assembly clears every cache.
 */
using Elderen.Diagnostics;
using Elderen.Extensions;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;

namespace Elderen.Serialization
{
    public class KnownTypeBuilder
    {

        #region ---[  PRIVATE CLASS: KnownTypeReference  ]---------------
        /// <summary>
        /// Bookkeeping for one type reached during a walk: whether it was reached through a dynamic
        /// known-type path, and the distinct members (properties, fields, methods or the root type)
        /// that led to it.
        /// </summary>
        private class KnownTypeReference
        {
            private Type _type;
            private bool _isDynamic;

            public Type KnownType
            {
                get { return _type; }
                set { _type = value; }
            }
            public bool IsDynamic
            {
                get { return _isDynamic; }
                set { _isDynamic = value; }
            }
            public IList<MemberInfo> References
            {
                get { return _lstReferences; }
            }
            List<MemberInfo> _lstReferences = new List<MemberInfo>();
            public KnownTypeReference(Type type, bool Dynamic)
            {
                _type = type;
                _isDynamic = Dynamic;
            }
            public KnownTypeReference(Type type, bool Dynamic, MemberInfo mi) :
                this(type, Dynamic)
            {
                AddReference(mi);
            }
            /// <summary>
            /// Null members and repeats are dropped, so References holds each member once, in
            /// first-seen order.
            /// </summary>
            public void AddReference(MemberInfo mi)
            {
                if (mi == null || _lstReferences.Contains(mi))
                    return;

                _lstReferences.Add(mi);
            }

        }
        #endregion

        /// <summary>
        /// The longest time a caller blocks on another thread's build (30 seconds). After that it
        /// logs a warning and gets the builder anyway.
        /// </summary>
        static TimeSpan _waitBuildTimeSpan = new TimeSpan(0, 0, 30);
        private const int BuildTypeWarningMilliseconds = 50;

        public static TimeSpan DefaultBuildWaitTimespan
        {
            get { return _waitBuildTimeSpan; }
        }

        ///////////////////////////////////////////////////////////////////////////////
        #region --[  PRIVATE CONTEXT  ]---------------

        Type _rootType;
        /// <summary>
        /// Set only by the method overload of Build; it stays null for type builders.
        /// </summary>
        MethodInfo _mi = null;

        /// <summary>
        /// Guards _buildWait and _buildWaitThreadId so a reader sees the handle and its owning
        /// thread as a consistent pair.
        /// </summary>
        private readonly object _lockObj = new object();

        /// <summary>
        /// Non-null while a build is in progress and other threads wait on it; _buildWaitThreadId
        /// is the thread that installed it and is running the build.
        /// </summary>
        EventWaitHandle _buildWait = null;
        int _buildWaitThreadId;

        /// <summary>
        /// The final result, filled only by BuildKnownTypeList; KnownTypes hands out copies of it.
        /// </summary>
        List<Type> _knownTypes;
        /// <summary>
        /// Every type the walk reached, interfaces included. BuildKnownTypeList reads it for this
        /// builder and also for child builders, to see whether a child reached this root.
        /// </summary>
        Dictionary<Type, KnownTypeReference> _dictEvaluatedTypes;

        bool _dynamic;

        /// <summary>
        /// Instances come only from the static GetKnownTypeBuilder methods, which register them in
        /// the caches before building.
        /// </summary>
        private KnownTypeBuilder()
        {
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////////////
        #region ---[  PUBLIC INSTANCE  ]---------------

        private IList<Type> Build(Type rootType,bool Dynamic)
        {
            // Resets all walk state, so the builder holds only this root's results. The finally
            // clears the wait handle, and its setter signals the old event, so waiting threads are
            // released whether the build succeeded or threw.
            try
            {
                _rootType = rootType;
                _knownTypes = new List<Type>();
                _dictEvaluatedTypes = new Dictionary<Type, KnownTypeReference>();
                _dynamic = Dynamic;

                // The walk must finish first, because BuildKnownTypeList iterates the evaluated
                // types it recorded.
                WalkType();

                BuildKnownTypeList();

                return new List<Type>(_knownTypes);
            }
            finally
            {
                // shouldn't need this with a finally, but there was a case of this code exiting control inside of
                // the try without executing the finally???
                this.BuildWaitHandle = null;
            }
        }

        private IList<Type> Build(MethodInfo method)
        {
            // Same sequence as the type overload, with the method's declaring type as root.
            // Provider methods named in the method's KnownType attributes are looked up there, and
            // the declaring type and its base classes are left out of the result.
            try
            {
                _rootType = method.DeclaringType;
                _knownTypes = new List<Type>();
                _dictEvaluatedTypes = new Dictionary<Type, KnownTypeReference>();

                _mi = method;

                WalkMethod();

                BuildKnownTypeList();
            }
            finally
            {
                // shouldn't need this with a finally, but there was a case of this code exiting control inside of
                // the try without executing the finally???
                this.BuildWaitHandle = null;
            }

            return new List<Type>(_knownTypes);
        }



        public Type RootType
        {
            get { return _rootType; }
        }
        public MethodInfo MethodInfo
        {
            get { return _mi; }
        }

        public EventWaitHandle  BuildWaitHandle 
        { 
            // The getter takes the same lock as the setter, so a waiter never sees the handle in
            // the middle of a swap.
            get { lock (_lockObj) return _buildWait; }
            private set 
            { 
                // Any assignment signals the previous event first, so the null assigned at the end
                // of Build wakes every thread blocked in GetKnownTypeBuilder. Installing a new
                // handle also records the calling thread as owner, which the re-entry and cycle
                // checks compare against.
                lock(_lockObj)
                {
                    if (_buildWait != null)
                        _buildWait.Set();

                    _buildWait = value;
                    if (value != null)
                        _buildWaitThreadId = Thread.CurrentThread.ManagedThreadId;

                }
            } 
        }

        /// <summary>
        /// Only the type overload of Build sets this, so it stays false for method builders.
        /// </summary>
        public bool IsDynamic
        {
            get { return _dynamic; }
        }

        public IList<Type> KnownTypes
        {
            get
            {
                lock(_lockObj)
                {
                    // get's exclusive access to build the known type collection. Necessary during the build process in a multi-threaded environment
                    EventWaitHandle wait = _buildWait;
                }
                // Returns a copy, so callers may change their list without touching the cached
                // one.
                return new List<Type>(_knownTypes);
            }
        }

        #endregion

        ///////////////////////////////////////////////////////////////////////////////
        #region --[  WALK TYPE ]---------------

        private void BuildKnownTypeList()
        {
            // Keyed by result type, so a type is added once even when the walk or several children
            // report it.
            Dictionary<Type, KnownTypeBuilder> dctBuilders = new Dictionary<Type,KnownTypeBuilder>();

            foreach (Type type in _dictEvaluatedTypes.Keys)
            {
                // Interfaces are recorded only to stop repeat expansion; AddType already recorded
                // their implementations as separate entries.
                if (type.IsInterface)
                    continue;

                KnownTypeReference knownTypeRef = _dictEvaluatedTypes[type];

                // The root and its base classes are never listed as known types of the root.
                if (type == _rootType || _rootType.IsSubclassOf(type))
                    continue;

                // force this to be treated as a Dynamic type if the known type was included as Dynamic
                KnownTypeBuilder builderChild = KnownTypeBuilder.GetKnownTypeBuilder(type,knownTypeRef.IsDynamic);
                // A child whose walk reached this root is skipped entirely. Example: A has a B
                // property and B has an A property; each builder's evaluated types contain the
                // other's root, so neither list includes the other.
                if (builderChild._dictEvaluatedTypes.ContainsKey(this._rootType))
                {
                    continue;
                }

                if (!dctBuilders.ContainsKey(type))
                {
                    dctBuilders.Add(type, builderChild);
                }
                // A child's list already includes its own children's lists, so one level of
                // merging covers deeper references.
                foreach (Type knwnType in builderChild.KnownTypes)
                {
                    if (knwnType.IsInterface)
                        continue;

                    if (!dctBuilders.ContainsKey(knwnType))
                    {
                        dctBuilders.Add(knwnType, builderChild);
                    }
                }
            }

            // Example: root A has a DataMember property of type B, and B carries KnownType(C). A's
            // walk records B, B's builder yields [C], and A ends with [B, C], assuming none of
            // them is ignorable or a collection.
            _knownTypes.AddRange(dctBuilders.Keys);
        }

        /// <summary>
        /// Records a type reached from member mi. It returns true when the type was newly recorded
        /// or upgraded to dynamic, and callers OR these results together.
        /// </summary>
        private bool AddType(Type type, bool Dynamic, MemberInfo mi)
        {
            bool blnTypeAdded = false;
            
            // collection types not decorated with a known type do not need anything, but the collection
            // element type can have a known type
            if (SerializationFactory.IsCollectionType(type))
            {
                try
                {
                    Type elementType = SerializationFactory.GetCollectionElementType(type);  
                    if (elementType != null && !SerializationFactory.IsIgnoreType(elementType))
                        blnTypeAdded |= AddType(elementType, Dynamic, mi);
                }
                catch(InvalidOperationException)
                {
                    // this is thrown with IDictionary types that are not generic types
                    // MSDN documntation specifically states that the type returned 
                    // are generic types, so throw this exception for everything else
                }
                // An undecorated collection contributes only its element type; a collection
                // carrying a DataContract attribute is also recorded itself below.
                if (!SerializationFactory.TryGetDCAttribute(type, out _))
                    return blnTypeAdded;
            }
            
            // Types SerializationFactory marks as ignorable are never recorded, on their own or
            // through a collection.
            if (SerializationFactory.IsIgnoreType(type))
                return blnTypeAdded;

            if (type.IsInterface)
            {
                // An interface is expanded only the first time it is seen: every type assignable
                // to it is added as non-dynamic, then the interface itself is recorded so later
                // references return at once.
                if (!_dictEvaluatedTypes.ContainsKey(type))
                {
                    var types = SerializationFactory.GetTypesAssignableTo(type);
                    foreach (Type item in types)
                    {
                        blnTypeAdded |= AddType(item,false, mi);
                    }
                    _dictEvaluatedTypes.Add(type, new KnownTypeReference(type,Dynamic,mi));
                }
                return blnTypeAdded;
            }

            if (_dictEvaluatedTypes.ContainsKey(type))
            {
                _dictEvaluatedTypes[type].AddReference(mi);
                // An existing entry only gains the reference, unless this call is dynamic and the
                // entry is not yet. Example: first reached with Dynamic false and later with true,
                // the second call sets IsDynamic and returns true; a third dynamic call returns
                // false.
                if (!Dynamic || (Dynamic && _dictEvaluatedTypes[type].IsDynamic))
                    return blnTypeAdded;
                else
                {
                    // we need to make sure that the inner types get marked as dynamic
                    _dictEvaluatedTypes[type].IsDynamic = true;
                }
            }
            else
                _dictEvaluatedTypes.Add(type, new KnownTypeReference(type,Dynamic,mi));

            // Reached for a new entry or a dynamic upgrade, so the element-type result computed
            // above is folded into true here.
            return true;
        }

        private bool AddTypes(IEnumerable<Type> types, bool Dynamic, MemberInfo mi)
        {
            bool blnAddedType = false;
            foreach (Type type in types)
            {
                blnAddedType |= AddType(type, Dynamic, mi);
            }
            return blnAddedType;
        }

        /// <summary>
        /// Resolves KnownType attributes found on a type, a member or a method. Every type they
        /// yield is added as non-dynamic.
        /// </summary>
        private bool AddKnownTypes(List<KnownTypeAttribute> lstKnownTypeAttrs, Type declaringType,MemberInfo mi)
        {
            bool wasTypeAdded = false;
            foreach (KnownTypeAttribute knownTypeAttr in lstKnownTypeAttrs)
            {
                if (knownTypeAttr.MethodName != null)
                {
                    // known type provider methods must be public, static and take no parameters
                    try
                    {
                        // Looks for the provider by name among the public static methods of
                        // declaringType that take no parameters; a name that matches none is
                        // skipped.
                        MethodInfo methodInfo = declaringType.GetMethod(knownTypeAttr.MethodName, BindingFlags.Static | BindingFlags.Public, null, new Type[0], new ParameterModifier[0]);
                        if (methodInfo != null)
                        {
                            // A null result, or one that is not an IEnumerable<Type>, makes
                            // AddTypes throw when it enumerates. The catch below swallows that
                            // like any other failure of the provider.
                            IEnumerable<Type> types = methodInfo.Invoke(null, null) as IEnumerable<Type>;
                            wasTypeAdded |= AddTypes(types, false, mi);
                        }
                        // we don't want to barf because the type isn't available, we may not be hosting a service that calls this
                        continue;
                    }
                    catch
                    {
                        // somebody may have accidentally decorate a non-DC object,
                        // but no real reason to die over it.
                        continue;
                    }
                }
                // Attributes without a method name name the type directly.
                wasTypeAdded |= AddType(knownTypeAttr.Type,false, mi);
            }
            return wasTypeAdded;
        }

        /// <summary>
        /// A DynamicKnownType attribute with no type adds declaringType itself as dynamic: a
        /// property or field type, the root type, or a method's return type. Otherwise the named
        /// type is added. The dynamic mark makes BuildKnownTypeList ask for a dynamic child
        /// builder, which also walks the types assignable to it.
        /// </summary>
        private bool AddDynamicKnownTypes(List<DynamicKnownTypeAttribute> lstDynamic, Type declaringType,MemberInfo mi)
        {
            bool wasTypeAdded = false;
            foreach (DynamicKnownTypeAttribute knownTypeAttr in lstDynamic)
            {
                if (knownTypeAttr.DynamicKnownType == null)
                {
                    if (declaringType != null)
                    {
                        wasTypeAdded |= AddType(declaringType, true, mi);
                    }
                }
                else
                {
                    wasTypeAdded |= AddType(knownTypeAttr.DynamicKnownType, true, mi);
                }
            }
            return wasTypeAdded;
        }

        /// <summary>
        /// Collects types from one property or field: attribute-declared known types first, then
        /// dynamic ones, then the member's own type as non-dynamic. That last call never clears a
        /// dynamic mark set just before.
        /// </summary>
        private bool AddType(MemberInfo mi)
        {
            bool wasTypeAdded = false;

            // a known type on a member is a known type on a member
            List<KnownTypeAttribute> lstKnown = new List<KnownTypeAttribute>(mi.GetCustomAttributes<KnownTypeAttribute>(false));
            if (lstKnown.Count > 0)
            {
                // Provider methods named on a member are looked up on the member's declaring type.
                AddKnownTypes(lstKnown, mi.DeclaringType,mi);
            }

            // dynamic known types are a bit more specific because they are only known types
            // in specific circumstances
            List<DynamicKnownTypeAttribute> lstDynamic = new List<DynamicKnownTypeAttribute>(mi.GetCustomAttributes<DynamicKnownTypeAttribute>(false));
            if (lstDynamic.Count > 0)
            {
                // Dynamic attributes on members that are neither properties nor fields add
                // nothing.
                if (mi.MemberType == MemberTypes.Property)
                {
                    wasTypeAdded |= AddDynamicKnownTypes(lstDynamic, ((PropertyInfo)mi).PropertyType, mi);
                }
                else if (mi.MemberType == MemberTypes.Field)
                {
                    wasTypeAdded |= AddDynamicKnownTypes(lstDynamic, ((FieldInfo)mi).FieldType, mi);
                }
            }

            if (mi.MemberType == MemberTypes.Property)
            {
                wasTypeAdded |= AddType(((PropertyInfo)mi).PropertyType,false, mi);
            }
            else if (mi.MemberType == MemberTypes.Field)
            {
                wasTypeAdded |= AddType(((FieldInfo)mi).FieldType, false, mi);
            }
            return wasTypeAdded;
        }



        private void WalkType()
        {
            // dca stays null when the root has no DataContract attribute, and that null later
            // turns the DataMember filter on properties off.
            SerializationFactory.TryGetDCAttribute(_rootType, out DataContractAttribute dca);

            // collections that are not decorated probably need a known type passed into
            // service methods, although I might go ahead and build known types for the
            // the element
            if (SerializationFactory.IsCollectionType(_rootType))
            {
                // look for a known type for the collection element
                Type elementType = SerializationFactory.GetCollectionElementType(_rootType);
                // The element is added with the builder's own dynamic flag, so a dynamic request
                // for a collection makes its element dynamic too.
                if (elementType != null && !SerializationFactory.IsIgnoreType(elementType))
                    AddType(elementType, IsDynamic, _rootType);

                // A decorated collection, when dynamic, also adds every type assignable to the
                // collection type, as non-collections do below.
                if (dca != null && IsDynamic)
                {
                    var types = SerializationFactory.GetTypesAssignableTo(_rootType);
                    AddTypes(types, false, _rootType);
                }
            }
            else if (IsDynamic)
            {
                // For a dynamic request every type assignable to the root is added as non-dynamic;
                // a static request skips this step.
                var types = SerializationFactory.GetTypesAssignableTo(_rootType);
                AddTypes(types, false, _rootType);

            }

            bool isDataContract = dca != null;

            List<KnownTypeAttribute> lstKnown = new List<KnownTypeAttribute>(_rootType.GetCustomAttributes<KnownTypeAttribute>(false));
            if (lstKnown.Count > 0)
            {
                AddKnownTypes(lstKnown, _rootType,_rootType);
            }

            List<DynamicKnownTypeAttribute> lstDynamic = new List<DynamicKnownTypeAttribute>(_rootType.GetCustomAttributes<DynamicKnownTypeAttribute>(false));
            if (lstDynamic.Count > 0)
            {
                // A typeless DynamicKnownType on the root marks the root dynamic in the evaluation
                // dictionary, but BuildKnownTypeList still leaves the root out of the result.
                AddDynamicKnownTypes(lstDynamic,_rootType,_rootType);
            }

            // GetProperties with no arguments returns public instance and static properties only.
            foreach (PropertyInfo prop in _rootType.GetProperties())
            {
                if (SerializationFactory.IsIgnoreType(prop.PropertyType))
                    continue;

                if (prop.GetFirstCustomAttribute<IgnoreDataMemberAttribute>(false) != null)
                {
                    continue;
                }

                // don't get the known type from object that are not in the data contract graph
                DataMemberAttribute dma = prop.GetFirstCustomAttribute<DataMemberAttribute>(false);
                // On a DataContract root only DataMember properties count; on other roots every
                // public property that passed the checks above does.
                if (isDataContract && dma == null)
                {
                    continue;
                }
                AddType(prop);
            }
        }

        private void WalkMethod()
        {
            // Walks a service method: its attribute-declared known types, typeless dynamic
            // attributes that default to the return type, then the return type and every parameter
            // type as non-dynamic.
            List<KnownTypeAttribute> lstKnown = new List<KnownTypeAttribute>(_mi.GetCustomAttributes<KnownTypeAttribute>(false));
            if (lstKnown.Count > 0)
            {
                AddKnownTypes(lstKnown, _rootType, _mi);
            }

            List<DynamicKnownTypeAttribute> lstDynamic = new List<DynamicKnownTypeAttribute>(_mi.GetCustomAttributes<DynamicKnownTypeAttribute>(false));
            if (lstDynamic.Count > 0)
            {
                AddDynamicKnownTypes(lstDynamic, _mi.ReturnType, _mi);
            }

            if (_mi.ReturnType != null && !SerializationFactory.IsIgnoreType(_mi.ReturnType))
                AddType(_mi.ReturnType, false, _mi);

            foreach (ParameterInfo pi in _mi.GetParameters())
            {
                // Parameter types skip the IsIgnoreType check here because AddType applies it
                // itself.
                AddType(pi.ParameterType, false, _mi);
            }
        }
        #endregion
        ///////////////////////////////////////////////////////////////////////////////
        #region ---[  PUBLIC STATICS  ]---------------

        static readonly object s_lockObj = new object();

        /// <summary>
        /// Static and dynamic requests are cached apart because a dynamic walk adds assignable
        /// types and gives a different result for the same type.
        /// </summary>
        static Dictionary<Type, KnownTypeBuilder> s_dctStaticBuilders = new Dictionary<Type, KnownTypeBuilder>();
        static Dictionary<Type, KnownTypeBuilder> s_dctDynamicBuilders = new Dictionary<Type, KnownTypeBuilder>();
        static Dictionary<MethodInfo, KnownTypeBuilder> s_dctMethodBuilders = new Dictionary<MethodInfo, KnownTypeBuilder>();
        /// <summary>
        /// Maps a thread id to the builder that thread is blocked on; WaitWouldCycle follows these
        /// links.
        /// </summary>
        static Dictionary<int, KnownTypeBuilder> s_dctWaitingThreads = new Dictionary<int, KnownTypeBuilder>();

        // Called under s_lockObj: follows the chain of builders that their building threads are
        // waiting on, and reports whether it leads back to the given thread.
        private static bool WaitWouldCycle(KnownTypeBuilder ktb, int threadId)
        {
            // Example: thread 1 builds A and waits on B, which thread 2 builds. When thread 2 asks
            // for A, the chain goes A (owner 1), then s_dctWaitingThreads[1] = B (owner 2). That
            // matches thread 2, so it returns A unfinished.
            KnownTypeBuilder next = ktb;
            // A finished builder has a null handle, which ends the chain.
            while (next != null && next.BuildWaitHandle != null)
            {
                if (next._buildWaitThreadId == threadId)
                    return true;
                if (!s_dctWaitingThreads.TryGetValue(next._buildWaitThreadId, out next))
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Stopwatch timestamp of the last cache reset, set by the static constructor and by each
        /// data-contract assembly load.
        /// </summary>
        static long s_lastReset = 1;

        /// <summary>
        /// Just call the hookup once for the entire static type, shoudn't be a serious perf issue but...
        /// </summary>
        static KnownTypeBuilder()
        {
            // NOTE: this used to execute on every call to "GetKnownTypeBuilder"
            SerializationFactory.DataContractAssemblyLoaded += new DataContractAssemblyLoadedEventHandler(SerializationFactory_DataContractAssemblyLoaded);
            s_lastReset = Stopwatch.GetTimestamp();
        }

        private static void SerializationFactory_DataContractAssemblyLoaded(DataContractAssemblyLoadedEventArgs args)
        {
            ProcessAssemblyLoad(args);
        }

        /// <summary>
        /// Processes the assembly load and forces type caches to reset
        /// </summary>
        /// <param name="args"></param>
        private static void ProcessAssemblyLoad(object args)
        {
            // Clearing under s_lockObj means every request after this point builds a fresh builder
            // against the types now loaded. Builders already handed out keep their lists, and
            // builds in progress still finish and signal their waiters.
            lock (s_lockObj)
            {
                // clear the builder cache (NOTE: we could simply reset the dictionary since the signature has changed...
                // would be quicker but less optomized because we could still dynamically generate some datacontract objects)
                s_dctMethodBuilders.Clear();
                s_dctDynamicBuilders.Clear();
                s_dctStaticBuilders.Clear();

                s_lastReset = Stopwatch.GetTimestamp();
            }
        }

        /// <summary>
        /// Changes whenever the caches are cleared, so a caller holding an earlier reading can tell
        /// a reset happened since.
        /// </summary>
        public static long LastReset
        {
            get { return s_lastReset; }
        }


        public static KnownTypeBuilder GetKnownTypeBuilder(MethodInfo method)
        {
            KnownTypeBuilder ktb = null;
            bool blnBuildKnownTypes = false;

            lock (s_lockObj)
            {
                // Lookup and registration happen under one lock, so exactly one caller per method
                // sets blnBuildKnownTypes and builds; the others find the registered builder.
                if (s_dctMethodBuilders.ContainsKey(method))
                {
                    ktb = s_dctMethodBuilders[method];
                }
                if (ktb == null)
                {
                    ktb = new KnownTypeBuilder();
                    // The handle is installed before the builder is published, so a concurrent
                    // caller always finds something to wait on.
                    ktb.BuildWaitHandle = new ManualResetEvent(false);
                    s_dctMethodBuilders[method] = ktb;
                    blnBuildKnownTypes = true;
                }
            }

            if (!blnBuildKnownTypes)
            {
                EventWaitHandle wait = ktb.BuildWaitHandle;
                if (wait != null)
                {
                    // This path waits up to the default timespan with no same-thread or cycle
                    // check. It returns the builder whether or not the build finished.
                    if (!wait.WaitOne(DefaultBuildWaitTimespan))
                        Logger.Warning(string.Format("DEBUG: KnownTypeBuilder. Timed out Waiting on Method={0}", method.Name));
                }
            }
            else
            {
                try
                {
                    // Build runs outside s_lockObj so other types and methods can be looked up and
                    // built meanwhile.
                    ktb.Build(method);
                }
                catch (Exception)
                {
                    lock (s_lockObj)
                    {
                        // On failure the entry is dropped so the next request starts a new build;
                        // the rethrow keeps the original exception.
                        s_dctMethodBuilders.Remove(method);
                    }
                    throw;
                }
            }
            return ktb;
        }




        public static KnownTypeBuilder GetKnownTypeBuilder(Type type, bool Dynamic)
        {
            return GetKnownTypeBuilder(type,Dynamic, false);
        }

        /// <summary>
        /// With Recreate the lookup is skipped and any cached builder is replaced by a fresh one;
        /// callers already holding the old builder keep it.
        /// </summary>
        public static KnownTypeBuilder GetKnownTypeBuilder(Type type, bool Dynamic, bool Recreate)
        {
            KnownTypeBuilder ktb = null;
            bool blnBuildKnownTypes = false;

            lock(s_lockObj)
            {
                if (Dynamic)
                {
                    if(!Recreate)
                    {
                        if(s_dctDynamicBuilders.ContainsKey(type))
                        {
                            ktb = s_dctDynamicBuilders[type];
                        }
                    }
                }
                else
                {
                    if (!Recreate)
                    {
                        if (s_dctStaticBuilders.ContainsKey(type))
                        {
                            ktb = s_dctStaticBuilders[type];
                        }
                    }
                }
                if (ktb == null)
                {
                    ktb = new KnownTypeBuilder();
                    ktb.BuildWaitHandle = new ManualResetEvent(false);
                    if (Dynamic)
                    {
                        s_dctDynamicBuilders[type] = ktb;    
                    }
                    else
                    {
                        s_dctStaticBuilders[type] = ktb;    
                    }
                    blnBuildKnownTypes = true;

                }
            }

            if (!blnBuildKnownTypes)
            {
                EventWaitHandle wait = ktb.BuildWaitHandle;
                if (wait != null)
                {
                    // The calling thread is the one building this builder, which means
                    // BuildKnownTypeList has re-entered here. The unfinished builder is returned
                    // rather than waiting on its own event.
                    if (ktb._buildWaitThreadId == Thread.CurrentThread.ManagedThreadId)
                        return ktb;
                    int threadId = Thread.CurrentThread.ManagedThreadId;
                    lock (s_lockObj)
                    {
                        // The check and the registration share one lock across all waiters, so two
                        // threads cannot both register waits that close a cycle.
                        if (WaitWouldCycle(ktb, threadId))
                            return ktb;
                        // Registered as waiting on ktb, so other threads' cycle checks can follow
                        // this link.
                        s_dctWaitingThreads[threadId] = ktb;
                    }
                    try
                    {
                        // On timeout the wait is logged and the builder is returned anyway,
                        // possibly unfinished.
                        if (!wait.WaitOne(DefaultBuildWaitTimespan))
                        {
                            Debugger.Log(1, "KnownTypeBuilder", string.Format( "DEBUG: KnownTypeBuilder. Timed out Waiting on Type={0} (Dynamic:{1}, Thread {2}\r\n", type.Name, Dynamic,Thread.CurrentThread.ManagedThreadId));
                            Logger.Warning(string.Format("DEBUG: KnownTypeBuilder. Timed out on Type={0}", type.Name));
                        }
                    }
                    finally
                    {
                        lock (s_lockObj)
                        {
                            // Deregistered even if the wait throws, so a stale link cannot make
                            // another thread's cycle check match.
                            s_dctWaitingThreads.Remove(threadId);
                        }
                    }
                }
            }
            else
            {
                try
                {
                    ktb.Build(type, Dynamic);
                }
                catch (Exception)
                {
                    lock (s_lockObj)
                    {
                        // Removes the entry from the cache matching the request's flag, so a later
                        // call rebuilds.
                        if (Dynamic)
                        {
                            s_dctDynamicBuilders.Remove(type);
                        }
                        else
                        {
                            s_dctStaticBuilders.Remove(type);
                        }
                    }
                    throw;
                }
            }
            return ktb;
        }

        /// <summary>
        /// Thin wrappers that return a copy of the cached builder's list.
        /// </summary>
        public static IList<Type> GetKnownTypes(Type type, bool Dynamic)
        {
            KnownTypeBuilder ktb = GetKnownTypeBuilder(type,Dynamic);
            return ktb.KnownTypes;
        }
        public static IList<Type> GetKnownTypes(MethodInfo method)
        {
            KnownTypeBuilder ktb = GetKnownTypeBuilder(method);
            return ktb.KnownTypes;
        }

        #endregion



    }
}
