/*
 * Keeps a process-wide registry of types that serialize as XML roots or as data contracts, keyed
 * by strings of the form "{namespace}name". The static constructor hooks AppDomain assembly
 * loading and scans the assemblies already loaded, so assemblies register as they arrive. Only
 * assemblies marked with SerializationFactoryAssemblyAttribute have their types scanned, and the
 * types found are announced through DataContractAssemblyLoaded. A lookup by qualified name checks
 * intrinsic types and the registries first, then raises the resolve events so handlers can load
 * more code, and then looks again. Other helpers classify types, find collection element types and
 * indexers, and walk object graphs to collect XML namespace declarations, with shared state
 * guarded by three lock objects.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;
using Elderen.Extensions;
using Elderen.Diagnostics;
using Elderen.Xml;
using Elderen.Attributes;
using Zendedex.Exceptions;

namespace Elderen.Serialization
{
    /// <summary>
    /// Every member is static, so one set of registries is shared by all callers and threads in the
    /// AppDomain.
    /// </summary>
    public class SerializationFactory
    {
        #region EventHandler

        /// <summary>
        /// Raised from RegisterAssembly, on the registering thread, once a marked assembly yields
        /// at least one XML root type or data contract type.
        /// </summary>
        public static event DataContractAssemblyLoadedEventHandler DataContractAssemblyLoaded;

        #endregion

        #region Member Variables

        /// <summary>
        /// Holds the assemblies already registered, and also serves as the lock for both assembly
        /// collections; the Contains checks on it make registration idempotent.
        /// </summary>
        private static List<Assembly> s_registeredAssemblies = new List<Assembly>();
        /// <summary>
        /// Maps an assembly's simple name, the text before the first comma of FullName, to the
        /// assembly, ignoring case; a later assembly with the same simple name replaces the earlier
        /// entry.
        /// </summary>
        private static Dictionary<string, Assembly> s_registeredAssembliesByShortName = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Holds the types that have an XmlRoot and no XmlIgnore; this list is also the lock
        /// guarding itself, s_lstDataContractClasses and both namespace dictionaries.
        /// </summary>
        private static List<Type> s_lstRootXmlClasses = new List<Type>();
        /// <summary>
        /// Holds the types for which TryGetDCAttribute found or built a contract, in registration
        /// order.
        /// </summary>
        private static List<Type> s_lstDataContractClasses = new List<Type>();
        /// <summary>
        /// Leaf value types for IsPrimitive and IsIgnoreType, filled once by the static
        /// constructor.
        /// </summary>
        private static HashSet<Type> s_lstPrimitiveTypes = new HashSet<Type>();
        /// <summary>
        /// Extra types that IsIgnoreType reports as ignored but IsPrimitive does not count as
        /// primitive.
        /// </summary>
        private static HashSet<Type> s_lstIgnoreTypes = new HashSet<Type>();
        private static HashSet<Type> s_lstBadTypes = new HashSet<Type>();
        /// <summary>
        /// Maps "{namespace}ElementName" to a type, taken from XmlRoot; the first registration wins
        /// and later duplicates are only logged.
        /// </summary>
        private static Dictionary<string, Type> s_dctXmlNamespaceType = new Dictionary<string, Type>();
        /// <summary>
        /// Maps "{namespace}name" to a type, taken from the data contract; a different type under
        /// an existing key is logged and skipped.
        /// </summary>
        private static Dictionary<string, Type> s_dctDCNamespaceType = new Dictionary<string, Type>();
        /// <summary>
        /// Serializes both resolve loops, so resolve handlers never run for two names at the same
        /// time.
        /// </summary>
        private static object s_objLockResolve = new object();

        #endregion

        #region Constructor

        /// <summary>
        /// Runs once before first use: it fills the fixed type sets, hooks assembly loading, and
        /// then registers every assembly that is already loaded.
        /// </summary>
        static SerializationFactory()
        {
            s_lstPrimitiveTypes.Add(typeof(void));
            s_lstPrimitiveTypes.Add(typeof(string));

            s_lstPrimitiveTypes.Add(typeof(int));
            s_lstPrimitiveTypes.Add(typeof(bool));
            s_lstPrimitiveTypes.Add(typeof(short));
            s_lstPrimitiveTypes.Add(typeof(long));

            s_lstPrimitiveTypes.Add(typeof(float));
            s_lstPrimitiveTypes.Add(typeof(double));
            s_lstPrimitiveTypes.Add(typeof(decimal));

            s_lstPrimitiveTypes.Add(typeof(DateTime));
            s_lstPrimitiveTypes.Add(typeof(DateTimeOffset));

            s_lstPrimitiveTypes.Add(typeof(byte));
            s_lstPrimitiveTypes.Add(typeof(sbyte));

            s_lstPrimitiveTypes.Add(typeof(UInt16));
            s_lstPrimitiveTypes.Add(typeof(UInt32));
            s_lstPrimitiveTypes.Add(typeof(UInt64));

            // byte[] counts as a primitive, so IsIgnoreType returns true for it before its
            // collection check would treat it as a collection of bytes.
            s_lstPrimitiveTypes.Add(typeof(byte[]));

            s_lstPrimitiveTypes.Add(typeof(char));
            s_lstPrimitiveTypes.Add(typeof(Guid));

            s_lstIgnoreTypes.Add(typeof(System.Uri));
            s_lstIgnoreTypes.Add(typeof(System.Xml.XmlElement));

            // Reflection objects such as Type and Module are reported as ignored, so the type
            // walkers never descend into them.
            s_lstBadTypes.Add(typeof(System.Type));
            s_lstBadTypes.Add(typeof(System.Reflection.Module));

            // The hook is attached before the scan, so an assembly loaded during the scan is still
            // seen; a second RegisterAssembly for it returns at the Contains check.
            System.AppDomain.CurrentDomain.AssemblyLoad += new AssemblyLoadEventHandler(CurrentDomain_AssemblyLoad);

            try
            {
                // Failures are swallowed here so type initialization itself cannot fail;
                // per-assembly errors are already logged inside CheckAppDomainAssemblies.
                CheckAppDomainAssemblies();
            }
            catch (Exception)
            {
                //Do nothing, this is just a sanity check
			}
        }

        /// <summary>
        /// Reflection-only assemblies are skipped because their attributes cannot be read through
        /// GetCustomAttributes, which RegisterAssembly relies on.
        /// </summary>
        private static void CurrentDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            try
            {
                if (args.LoadedAssembly.ReflectionOnly == false)
                    RegisterAssembly(args.LoadedAssembly);
            }
			catch(DuplicateDataContractException)
			{
				//Bubble this one up
				throw;
			}
			catch (Exception ex)
            {
                // Any other error is logged and swallowed so that one faulty assembly does not
                // break the load that raised the event; only DuplicateDataContractException
                // reaches the loader.
                Logger.Exception(ex, "Error processing Assembly load: {0}", args.LoadedAssembly.FullName);
			}
        }

        #endregion

        #region Public Static Methods

		/// <summary>
		/// Any generic value type is reduced to its first type argument before the set lookup, so
		/// int? (Nullable&lt;int&gt;) is tested as int and counts as primitive.
		/// </summary>
		public static bool IsPrimitive(Type type)
        {
            if (type.IsGenericType && type.IsValueType)
                type = type.GetGenericArguments()[0];

			return s_lstPrimitiveTypes.Contains(type);
        }

        public static bool IsIgnoreType(Type type)
        {
            // The namespace prefix test runs first, so every type in System.Xml or its
            // sub-namespaces, System.Xml.Linq included, is ignored.
            if (type.Namespace != null && type.Namespace.StartsWith("System.Xml"))
                return true;

            if (type.IsGenericType && type.IsValueType)
                type = type.GetGenericArguments()[0];

            if (s_lstPrimitiveTypes.Contains(type))
                return true;

            if (s_lstIgnoreTypes.Contains(type))
                return true;

            if (s_lstBadTypes.Contains(type))
                return true;

            // A collection is judged by its element type: int[] is ignored because int is
            // primitive, while List<Order> is ignored only if Order is.
            if (IsCollectionType(type))
            {
                Type collType = GetCollectionElementType(type);
                if (collType == null)
                {
                    Logger.Warning("Failed to get Collection Type for Type '{0}'. StackTrace = {1}", type.Name);
                    // A collection whose element type cannot be found is treated as ignored, so
                    // the walkers do not descend into it.
                    return true;
                }
                else
                    return IsIgnoreType(collType);
            }

            return false;
        }

        /// <summary>
        /// True for arrays and for implementers of the non-generic ICollection; a type that
        /// implements only ICollection&lt;T&gt;, such as HashSet&lt;T&gt;, returns false.
        /// </summary>
        public static bool IsCollectionType(Type type)
        {
            return type.IsArray || typeof(System.Collections.ICollection).IsAssignableFrom(type);
        }

        /// <summary>
        /// Requires both a generic type and the non-generic IDictionary, so Dictionary&lt;K,V&gt;
        /// qualifies while Hashtable does not.
        /// </summary>
        public static bool IsDictionaryType(Type type)
        {
            return type.IsGenericType && typeof(System.Collections.IDictionary).IsAssignableFrom(type);
        }

		/// <summary>
		/// Arrays, pointers and by-ref types report their element type directly. Otherwise the
		/// default members (usually the "Item" indexer) are searched for a readable property,
		/// checking those declared on the type itself before those of each base class; the first
		/// match's type is returned, so List&lt;Order&gt; yields Order. Returns null when there is
		/// none.
		/// </summary>
		public static Type GetCollectionElementType(Type type)
        {
            if (type.HasElementType == true)
                return type.GetElementType();

            MemberInfo[] members = type.GetDefaultMembers();

            if (members != null && members.Length > 0)
            {
                // The outer loop over base types lets a member declared closest to the type win
                // over an inherited member with the same name.
                for (Type currtype = type; currtype != null; currtype = currtype.BaseType)
                {
                    for (int i = 0; i < members.Length; ++i)
                    {
                        var member = members[i];
                        var property = member as System.Reflection.PropertyInfo;
                        if (property != null)
                        {

                            if (property.DeclaringType == currtype)
                            {
                                if (property.CanRead)
                                    return property.PropertyType;
                            }
                        }
                    }
                }
            }

            return null;
        }

		/// <summary>
		/// Only generic IDictionary implementers qualify; the key and value are taken as the first
		/// two generic arguments, so Dictionary&lt;string,int&gt; gives string and int. Otherwise
		/// both outputs are null.
		/// </summary>
		public static bool TryGetDictionaryElementTypes(Type type, out Type keyType, out Type valueType)
        {
			if (type.IsGenericType && typeof(System.Collections.IDictionary).IsAssignableFrom(type))
            {
				var elementTypes = type.GetGenericArguments();
				keyType = elementTypes[0];
				valueType = elementTypes[1];
				return true;
            }
            
			keyType = null;
			valueType = null;
			return false;
		}

        /// <summary>
        /// The lenient form returns null instead of throwing when no int indexer exists.
        /// </summary>
        public static PropertyInfo GetDefaultIndexer(Type type)
        {
            return GetDefaultIndexer(type, false);
        }

        /// <summary>
        /// Accepts only a readable default indexer that takes a single int, preferring one declared
        /// on the most derived type. With ThrowOnError, dictionaries are rejected up front, a
        /// missing indexer throws, and the type must also expose a public Add that takes the
        /// indexer's item type, which is what XmlSerializer needs to rebuild the collection.
        /// </summary>
        public static PropertyInfo GetDefaultIndexer(Type type, bool ThrowOnError)
        {
            if (ThrowOnError == true)
            {
                if (typeof(System.Collections.IDictionary).IsAssignableFrom(type))
                {
                    throw new NotSupportedException("Xml IDictionaries not supported");
                }
            }

            MemberInfo[] members = type.GetDefaultMembers();
			PropertyInfo pinfoDefaultIndexer = null;
            
			if (members != null && members.Length > 0)
            {
                for (Type currtype = type; currtype != null; currtype = currtype.BaseType)
                {
                    for (int i = 0; i < members.Length; ++i)
                    {
                        var member = members[i];
                        var property = member as System.Reflection.PropertyInfo;
                        if (property != null)
                        {
                            if (property.DeclaringType == currtype)
                            {
                                if (property.CanRead)
                                {
                                    var parameters = property.GetGetMethod().GetParameters();
                                    if (parameters.Length == 1 && parameters[0].ParameterType == typeof(int))
                                    {
                                        //Need to find the most "derived" type for the signature we expect
                                        pinfoDefaultIndexer = property;
                                        // This break leaves only the inner members loop; the check
                                        // after it also leaves the base-type loop, so the match
                                        // found at the nearest level is kept.
                                        break;
                                    }

                                }
                            }
                        }
                    }
                    if (pinfoDefaultIndexer != null)
                        break;
                }
            }

            if (pinfoDefaultIndexer == null && ThrowOnError == true)
            {
                throw new InvalidOperationException(String.Format("XmlSerialization Error: NoDefaultAccessors for {0}", type.FullName));
            }

            // This point is reached with a non-null indexer whenever ThrowOnError is set, because
            // the null case has already thrown.
            if (ThrowOnError == true && type.GetMethod("Add", new Type[] { pinfoDefaultIndexer.PropertyType }) == null)
            {
                throw new InvalidOperationException(String.Format("XmlSerialization Error: No Add Method for {0}.{1}", type.FullName, pinfoDefaultIndexer.PropertyType));
            }

            return pinfoDefaultIndexer;
        }

        /// <summary>
        /// True only for the XML Schema namespace and the data contract serialization namespace,
        /// whose names are predefined rather than registered.
        /// </summary>
        public static bool IsBuiltInNamespace(string ns)
        {
            return (ns == XmlSchema.Namespace || ns == "http://schemas.microsoft.com/2003/10/Serialization/");
        }

        /// <summary>
        /// Sources are tried in order and the first hit wins: DataContractAttribute, then
        /// XmlSerializableAttribute converted to a contract, then XmlSchemaProviderAttribute
        /// resolved by invoking its schema method. Inherited attributes are not consulted, so a
        /// subclass needs its own.
        /// </summary>
        public static bool TryGetDCAttribute(Type type, out DataContractAttribute dataContractAttribute)
        {
            //Try the Data Contract First
            var dcAttributes = type.GetCustomAttributes(typeof(DataContractAttribute), false);
            if ((dcAttributes != null) && (dcAttributes.Length > 0))
            {
                dataContractAttribute = (DataContractAttribute)dcAttributes[0];
                return true;
            }

            //Then try our custom XmlSerializableAttribute
            dcAttributes = type.GetCustomAttributes(typeof(XmlSerializableAttribute), false);
            if ((dcAttributes != null) && (dcAttributes.Length > 0))
            {
                dataContractAttribute = ((XmlSerializableAttribute)dcAttributes[0]).ToDataContractAttribute();
                return true;
            }

            //Then try the Microsoft XmlSchemaProviderAttribute
            dcAttributes = type.GetCustomAttributes(typeof(XmlSchemaProviderAttribute), false);
            if ((dcAttributes != null) && (dcAttributes.Length > 0))
            {
                if (ToDataContractAttribute(type, (XmlSchemaProviderAttribute)dcAttributes[0], out dataContractAttribute))
                    return true;
            }

            dataContractAttribute = null;

            return false;
        }

        /// <summary>
        /// Invokes the public or non-public static method named by the attribute with a fresh
        /// XmlSchemaSet and uses the returned qualified name as the contract name. Returns false
        /// when the method is missing or returns something other than an XmlQualifiedName; an
        /// exception from the method reaches the caller wrapped in TargetInvocationException.
        /// </summary>
        private static bool ToDataContractAttribute(Type type, XmlSchemaProviderAttribute xsa, out DataContractAttribute dca)
        {
            MethodInfo methodInfo = type.GetMethod(xsa.MethodName, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public, null, new Type[1]
            {
                typeof (XmlSchemaSet)
            }, null);
            if (null != methodInfo)
            {
                XmlQualifiedName qname = methodInfo.Invoke(null, new object[1]
                {
                    new XmlSchemaSet()
                }) as XmlQualifiedName;
                if (null != qname)
                {
                    // When the schema method returns a name in the XML Schema namespace, compared
                    // ignoring case, the contract takes the CLR type name with a fixed namespace,
                    // so that built-in schema names are not registered under this type.
                    if (string.Compare(qname.Namespace, XmlSchema.Namespace, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        dca = new DataContractAttribute()
                        {
                            Name = type.Name,
                            Namespace = "http://schemas.vendor.example/dc/"
                        };
                    }
                    else
                    {
                        dca = new DataContractAttribute()
                        {
                            Name = qname.Name,
                            Namespace = qname.Namespace
                        };
                    }
                    return true;
                }
            }
            dca = null;
            return false;
        }

        /// <summary>
        /// True for reference types and for Nullable&lt;T&gt;; for example, string and int? give
        /// true and int gives false.
        /// </summary>
        public static bool IsTypeNullable(Type type)
        {
            return !type.IsValueType
                || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>));
        }

        /// <summary>
        /// Peels Nullable&lt;T&gt; layers, so int? becomes int; any other type is returned
        /// unchanged.
        /// </summary>
        public static Type UnwrapNullableType(Type type)
        {
            while (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                type = type.GetGenericArguments()[0];
            }
            return type;
        }

        /// <summary>
        /// Both overloads only consult the intrinsic table in XmlDictionaryGlobals and never touch
        /// the registries.
        /// </summary>
        public static bool TryGetBuiltInDataContractType(string name, string ns, out Type dataContractType)
        {
            return XmlDictionaryGlobals.TryGetIntrinsicType(new XmlQualifiedName(name, ns), out dataContractType);
        }

        public static bool TryGetBuiltInDataContractType(XmlQualifiedName name, out Type dataContractType)
        {
            return XmlDictionaryGlobals.TryGetIntrinsicType(name, out dataContractType);
        }

        #region Assembly Registration

        /// <summary>
        /// Returns the live list rather than a copy; a caller reading it while another thread
        /// registers should lock on the list, as the methods here do.
        /// </summary>
        public static List<Assembly> RegisteredAssemblies
        {
            get { return s_registeredAssemblies; }
        }

        public static bool IsAssemblyRegistered(Assembly assembly)
        {
            bool ret = false;
            lock (s_registeredAssemblies)
            {
                ret = s_registeredAssemblies.Contains(assembly);
            }
            return ret;
        }

        /// <summary>
        /// The lookup ignores case and returns null for an unknown name; it reads under the same
        /// lock that RegisterAssembly writes under.
        /// </summary>
        public static Assembly GetRegisteredAssemblyByShortName(string assemblyName)
        {
            Assembly assembly = null;
            lock (s_registeredAssemblies)
            {
                s_registeredAssembliesByShortName.TryGetValue(assemblyName, out assembly);
            }
            return assembly;
        }

        /// <summary>
        /// Holds the registration lock for the whole scan; RegisterAssembly takes the same lock
        /// again on this thread, which Monitor allows. Errors are logged per assembly so one
        /// failure does not stop the rest. This method is also called before assignability queries
        /// and after a resolve handler succeeds, so it picks up assemblies those handlers loaded.
        /// </summary>
        public static void CheckAppDomainAssemblies()
        {
            lock (s_registeredAssemblies)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    try
                    {
                        if (s_registeredAssemblies.Contains(assembly) == false)
                            RegisterAssembly(assembly);
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex, "Error process AppDomain Assembly {0}", assembly.FullName);
                    }
                }
            }
        }

        /// <summary>
        /// Records the assembly and its simple name inside its lock, and returns at once if the
        /// assembly is already recorded. Type scanning and the event happen after that lock block,
        /// only for assemblies marked with SerializationFactoryAssemblyAttribute, and the event is
        /// raised only if the scan found something.
        /// </summary>
        public static void RegisterAssembly(Assembly assembly)
        {
            List<Type> lstXmlTypes;
            List<Type> lstDCTypes;

            lock (s_registeredAssemblies)
            {
                if (s_registeredAssemblies.Contains(assembly) == true)
                    return;

                s_registeredAssemblies.Add(assembly);

                string shortName;
                // The simple name is the text before the first comma, so a full name such as
                // "Foo.Bar, Version=…" gives "Foo.Bar"; a name with no comma is used whole.
                int commaIndex = assembly.FullName.IndexOf(',');
                if (commaIndex == -1)
                    shortName = assembly.FullName;
                else
                    shortName = assembly.FullName.Substring(0, commaIndex);

                s_registeredAssembliesByShortName[shortName] = assembly;
            }

            //Only assemblies marked for the factory get their classes processed
            if (assembly.GetCustomAttributes(typeof(SerializationFactoryAssemblyAttribute), false).Length > 0)
            {
                ProcessAssemblyClasses(assembly, out lstXmlTypes, out lstDCTypes);

                if (lstXmlTypes.Count > 0 || lstDCTypes.Count > 0)
                {
                    DataContractAssemblyLoadedEventArgs args = new DataContractAssemblyLoadedEventArgs(assembly, lstXmlTypes, lstDCTypes);
                    // Exceptions thrown by the handlers are not caught here and propagate to
                    // whoever registered the assembly.
                    if (DataContractAssemblyLoaded != null)
                        DataContractAssemblyLoaded(args);
                }
            }
        }

        /// <summary>
        /// Scans every type while holding the s_lstRootXmlClasses lock, adding XML root types and
        /// data contract types to the shared registries and to the out lists that RegisterAssembly
        /// passes on to its event. A type can land in both lists. If GetTypes throws, nothing from
        /// the assembly is recorded and the exception reaches the caller.
        /// </summary>
        protected static void ProcessAssemblyClasses(Assembly assembly, out List<Type> lstXmlTypes, out List<Type> lstDCTypes)
        {
            lstXmlTypes = new List<Type>();
            lstDCTypes = new List<Type>();

            lock (s_lstRootXmlClasses)
            {
                foreach (Type type in assembly.GetTypes())
                {
                    // XmlAttributes built from a type reads its XmlSerializer attributes, such as
                    // XmlRoot, XmlType and XmlIgnore.
                    XmlAttributes xmlAttributes = new XmlAttributes(type);
                    if (xmlAttributes.XmlIgnore == false
                        && xmlAttributes.XmlRoot != null)
                    {
                        // The type is listed even when no namespace is found, so it still counts
                        // for GetTypesAssignableTo but cannot be looked up by name.
                        s_lstRootXmlClasses.Add(type);
                        lstXmlTypes.Add(type);

                        // The XmlRoot namespace takes precedence, then the XmlType namespace; for
                        // example, [XmlRoot("Order")] with [XmlType(Namespace="urn:a")] gives the
                        // key "{urn:a}Order".
                        string ns = null;
                        if (!string.IsNullOrEmpty(xmlAttributes.XmlRoot.Namespace))
                        {
                            ns = xmlAttributes.XmlRoot.Namespace;
                        }
                        else if (xmlAttributes.XmlType != null && !string.IsNullOrEmpty(xmlAttributes.XmlType.Namespace))
                        {
                            ns = xmlAttributes.XmlType.Namespace;
                        }

                        if (ns != null)
                        {
                            if (string.IsNullOrEmpty(xmlAttributes.XmlRoot.ElementName))
                                Logger.Warning("Missing XmlRoot.ElementName for {0}. Will cause problems.", type.FullName);

                            // The doubled braces are literal braces in String.Format, giving keys
                            // such as "{urn:a}Order".
                            string xmlname = String.Format("{{{0}}}{1}", ns, xmlAttributes.XmlRoot.ElementName);

                            if (s_dctXmlNamespaceType.ContainsKey(xmlname) == true)
                            {
                                //This can happen if the attribute was clone...if so don't worry about it.
                                Logger.Warning("Duplicate XmlType or XmlRoot for {0} {1}. Should be fixed.", xmlname, type.FullName);
                            }
                            else
                            {
                                s_dctXmlNamespaceType.Add(xmlname, type);
                            }
                        }
                        else
                        {
                            Logger.Warning("No namespace for {0} means it is not registered. May cause problems", type.FullName);
                        }
                    }

                    DataContractAttribute dca;
                    if (TryGetDCAttribute(type, out dca))
                    {
                        s_lstDataContractClasses.Add(type);
                        lstDCTypes.Add(type);

                        string name;
                        // Without an explicit contract name, the CLR type name without its
                        // namespace is used, for example "Order".
                        if (string.IsNullOrEmpty(dca.Name))
                            name = type.Name;
                        else
                            name = dca.Name;

                        // The namespace is not defaulted, so a null contract namespace produces a
                        // key such as "{}Order".
                        string dcname = String.Format("{{{0}}}{1}", dca.Namespace, name);
                        Type existingType;
                        // A type with the same full name as the existing entry overwrites it
                        // silently; a different type keeps the first entry and only logs a
                        // warning.
                        if (s_dctDCNamespaceType.TryGetValue(dcname, out existingType) && type.FullName != existingType.FullName)
                        {
                            Logger.Warning("Duplicate data contract name \"" + dcname +
                                "\", adding type \"" + type.FullName +
                                "\", existing type \"" + existingType.FullName + "\".");
                        }
                        else
                        {
                            s_dctDCNamespaceType[dcname] = type;
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Recursively marks a type as evaluated, gathers candidate types and walks each one not
        /// yet seen. Candidates come from the collection element type, from registered assignable
        /// types when requested, from KnownType attributes (fixed or returned by a public static
        /// method), and from public properties, which for data contracts means only DataMember
        /// ones. lstEvaluatedTypes is both the visited set that stops cycles and the accumulated
        /// result.
        /// </summary>
        private static void WalkType(Type type, bool IncludeTypesAssignable, ref List<Type> lstEvaluatedTypes, ref List<Type> KnownTypes)
        {
            List<Type> AllTypes = new List<Type>();

            if (lstEvaluatedTypes.Contains(type) == true)
                return;
            else
                lstEvaluatedTypes.Add(type);

            if (IsCollectionType(type))
            {
                Type Eletype = GetCollectionElementType(type);
                if (Eletype != null)
                {
                    if (IsIgnoreType(Eletype) == false)
                        AllTypes.Add(Eletype);
                }
            }

            if (IncludeTypesAssignable == true)
                AllTypes.AddRange(GetTypesAssignableTo(type));

            // HasDCAttributes counts only a real DataContractAttribute, not the converted forms
            // that TryGetDCAttribute also accepts.
            var dcAttributes = new List<DataContractAttribute>(type.GetCustomAttributes<DataContractAttribute>(false));
            bool HasDCAttributes = dcAttributes.Count > 0;

            var knownTypeAttributes = new List<KnownTypeAttribute>(type.GetCustomAttributes<KnownTypeAttribute>(false));
            foreach (var attr in knownTypeAttributes)
            {
                if (attr.MethodName != null)
                {
                    MethodInfo methodInfo = type.GetMethod(attr.MethodName, BindingFlags.Static | BindingFlags.Public);
                    if (methodInfo != null)
                    {
                        try
                        {
                            // If the method returns something other than IEnumerable<Type>, val is
                            // null and AddRange throws, which the catch below swallows, so nothing
                            // is added for that attribute.
                            var val = methodInfo.Invoke(null, null) as IEnumerable<Type>;
                            AllTypes.AddRange(val);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else if (attr.Type != null && !AllTypes.Contains(attr.Type))
                {
                    AllTypes.Add(attr.Type);
                }
            }

            foreach (PropertyInfo p in type.GetProperties())
            {
                if (IsIgnoreType(p.PropertyType))
                    continue;

                if (p.GetFirstCustomAttribute<IgnoreDataMemberAttribute>(false) != null)
                    continue;

                DataMemberAttribute attrDM = p.GetFirstCustomAttribute<DataMemberAttribute>(false);
                // For data contract types only DataMember properties count; for other types every
                // public property that is not opted out does.
                if (HasDCAttributes == true)
                {
                    if (attrDM == null)
                        continue;
                }

                //If its a collection, add the Type
                if (IsCollectionType(p.PropertyType))
                {
                    Type Eletype = GetCollectionElementType(p.PropertyType);
                    if (Eletype != null
                        && IsIgnoreType(Eletype) == false
                        && AllTypes.Contains(Eletype) == false)
                    {
                        AllTypes.Add(Eletype);
                    }
                }
                else if (p.PropertyType.IsGenericType)
                {
                    // A generic property type that is not a collection is added as the constructed
                    // type itself, not as its type arguments.
                    AllTypes.Add(p.PropertyType);
                }
                else if (p.PropertyType.IsClass || p.PropertyType.IsInterface)
                {
                    if (AllTypes.Contains(p.PropertyType) == false)
                        AllTypes.Add(p.PropertyType);
                }
            }

            // Types that are already evaluated are skipped here as well as at the top of WalkType,
            // so each type is expanded once per walk.
            foreach (Type t1 in AllTypes)
            {
                if (lstEvaluatedTypes.Contains(t1) == false)
                    WalkType(t1, IncludeTypesAssignable, ref lstEvaluatedTypes, ref KnownTypes);
            }
        }

        /// <summary>
        /// Returns false, changing nothing, for a type without a contract under TryGetDCAttribute.
        /// Otherwise it recurses into the base type first, so base namespaces are added before the
        /// type's own, and the recursion stops at the first base without a contract. It then adds
        /// prefixes from public static XmlNamespaceDeclarations properties declared on the type,
        /// and finally the contract namespace.
        /// </summary>
        private static bool AddDirectTypeNamespaces(Type type, ref XmlNamespaceDictionary xmlDict, out DataContractAttribute attrDCA)
        {
            if (TryGetDCAttribute(type, out attrDCA) == false)
                return false;

            DataContractAttribute baseDCA;
            AddDirectTypeNamespaces(type.BaseType, ref xmlDict, out baseDCA);

			//Look for static properties with the XmlNamespaceDeclarations attribute
			//This is the customization to the .Net XmlSerializer.

            XmlQualifiedName xqName;
            foreach (PropertyInfo pi in type.GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                if (pi.GetFirstCustomAttribute<XmlNamespaceDeclarationsAttribute>(false) != null)
                {
                    try
                    {
                        // Only properties of type XmlSerializerNamespaces are read; a getter that
                        // throws is skipped by the empty catch.
                        if (pi.PropertyType == typeof(XmlSerializerNamespaces))
                        {
                            XmlSerializerNamespaces xsns = pi.GetValue(null, null) as XmlSerializerNamespaces;

							if (xsns != null)
								foreach (XmlQualifiedName qName in xsns.ToArray())
									xmlDict.TryAdd(qName.Name, qName.Namespace, out xqName);
                        }
                    }
                    catch
                    {
                        //Just swallow any errors
                    }
                }
            }

            //Add the default namespace, always 1st
            if (string.IsNullOrEmpty(attrDCA.Namespace) == false)
                xmlDict.TryAddIfNotExists(attrDCA.Namespace, 1, out xqName);
            else
            {
                //Shouldn't happen as earlier checks are made
                Debug.Assert(null == attrDCA.Name, string.Format("Type {0} does not specify a Namespace for the DataContract.", type.FullName));
            }

            return true;
        }

        /// <summary>
        /// Increments Level and stops once it exceeds MaxLevels: starting at 0 with MaxLevels 2,
        /// the root is level 1, its property values are level 2, and their values (level 3) are
        /// skipped. Each runtime type is visited once. A collection adds the arrays namespace plus
        /// the namespaces of its element type and does not look at its items. Any other object adds
        /// its own contract namespaces and recurses into the non-null values of its declared public
        /// instance properties.
        /// </summary>
        private static void WalkObjectNamespace(object obj, bool IsSubObject, bool IncludePropertyValues, int Level, int MaxLevels, ref XmlNamespaceDictionary xmlDict, ref List<Type> lstEvaluatedTypes)
        {
            Type type = obj.GetType();

            //Increase the level...
            Level++;

            if (Level > MaxLevels)
                return;

            //On each type if it is a collection, add it type.

            if (lstEvaluatedTypes.Contains(type) == true)
                return;
            else
                lstEvaluatedTypes.Add(type);

            // The collection test uses the runtime type of the object, while the element type
            // comes from that type's indexer, not from the items.
            if (IsCollectionType(type))
            {
                XmlQualifiedName xqName;
                xmlDict.TryAddIfNotExists("arr", "http://schemas.microsoft.com/2003/10/Serialization/Arrays", out xqName);

                Type Eletype = GetCollectionElementType(type);
                if (Eletype != null)
                {
                    if (IsIgnoreType(Eletype) == false)
                    {
                        DataContractAttribute eleDCA;
                        AddDirectTypeNamespaces(Eletype, ref xmlDict, out eleDCA);
                    }
                    else
                    {
                        XmlQualifiedName xqName2;
                        // An ignored element type such as string or int adds the base
                        // serialization namespace under the prefix "e".
                        xmlDict.TryAddIfNotExists("e", "http://schemas.microsoft.com/2003/10/Serialization/", out xqName2);
                    }
                }

                return;
            }

            DataContractAttribute attrDCA;
            //Add the namespace for the property...
            bool HasDCAttributes = AddDirectTypeNamespaces(type, ref xmlDict, out attrDCA);

            // DeclaredOnly means inherited property values are not walked; base class namespaces
            // still come from the base recursion in AddDirectTypeNamespaces.
            foreach (PropertyInfo pi in type.GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance))
            {
                // A primitive or otherwise ignored property, such as a string, adds the base
                // serialization namespace and is not walked further.
                if (IsIgnoreType(pi.PropertyType))
                {
                    XmlQualifiedName xqName;
                    xmlDict.TryAddIfNotExists("e", "http://schemas.microsoft.com/2003/10/Serialization/", out xqName);
                    continue;
                }

                // The skip is by declared property type, so a property whose declared type was
                // already visited is skipped even if its value is of a derived type.
                if (lstEvaluatedTypes.Contains(pi.PropertyType))
                    continue;

                if (pi.GetFirstCustomAttribute<IgnoreDataMemberAttribute>(false) != null)
                    continue;

                DataMemberAttribute attrDM = pi.GetFirstCustomAttribute<DataMemberAttribute>(false);
                if (HasDCAttributes == true)
                {
                    if (attrDM == null)
                        continue;
                }

                // A getter that throws is treated like a null value, and the property is skipped.
                object propObject = null;
                try
                {
                    propObject = pi.GetValue(obj, null);
                }
                catch (Exception)
                {
                    //Ignore this error...
                }

                if (propObject != null)
                {
                    WalkObjectNamespace(propObject, true, IncludePropertyValues, Level, MaxLevels, ref xmlDict, ref lstEvaluatedTypes);
                }
            }

            return;
        }

        #region Primary Static Methods

        /// <summary>
        /// This overload leaves out abstract types.
        /// </summary>
        public static List<Type> GetTypesAssignableTo(Type PropertyType)
        {
            return GetTypesAssignableTo(PropertyType, false);
        }

        /// <summary>
        /// Refreshes registrations first, then scans both registries for classes derived from
        /// PropertyType, or implementing it when it is an interface. The type itself is excluded,
        /// object returns an empty list without scanning, and a struct matches nothing because it
        /// is neither a class nor an interface. A type found in both registries appears once.
        /// </summary>
        public static List<Type> GetTypesAssignableTo(Type PropertyType, bool IncludeAbstract)
        {
            //Make sure the current know classes are up to date
            CheckAppDomainAssemblies();

            List<Type> lstKnownDCTypes = new List<Type>();

            if (PropertyType == typeof(object))
                return lstKnownDCTypes;

            lock (s_lstRootXmlClasses)
            {
                //Do Xml Assignables
                foreach (Type type in s_lstRootXmlClasses)
                {
                    if (type == PropertyType)
                        continue;//Skip exact types

                    if (
                        (PropertyType.IsClass == true && type.IsSubclassOf(PropertyType))
                        ||
                        (PropertyType.IsInterface == true && PropertyType.IsAssignableFrom(type))
                        )
                    {
                        if (IncludeAbstract == true || type.IsAbstract == false)
                            lstKnownDCTypes.Add(type);
                    }

                }
                //Do DC Assignables
                foreach (Type type in s_lstDataContractClasses)
                {
                    if (type == PropertyType)
                        continue;//Skip exact types

                    if (
                        (PropertyType.IsClass == true && type.IsSubclassOf(PropertyType))
                        ||
                        (PropertyType.IsInterface == true && PropertyType.IsAssignableFrom(type))
                        )
                    {
                        if (IncludeAbstract == true || type.IsAbstract == false)
                            if (lstKnownDCTypes.Contains(type) == false)
                                lstKnownDCTypes.Add(type);
                    }

                }
            }

            return lstKnownDCTypes;
        }

        /// <summary>
        /// Copies whatever KnownTypeBuilder returns into a new list, so the caller owns and may
        /// change the result.
        /// </summary>
        public static List<Type> GetKnownTypes(Type PropertyType, bool IncludeTypesAssignable)
        {
            List<Type> lstKnownDCTypes = new List<Type>();
            lstKnownDCTypes.AddRange(KnownTypeBuilder.GetKnownTypes(PropertyType, IncludeTypesAssignable));
            return lstKnownDCTypes;
        }

        /// <summary>
        /// Matches keys by the "{uri}" prefix, whose closing brace stops partial matches: "urn:a"
        /// finds "{urn:a}Order" but not "{urn:ab}Order". Results are sorted by CLR short name, and
        /// SortedList.Add throws ArgumentException if two matching types share a short name.
        /// </summary>
        public static IList<Type> GetXmlNamespaceTypes(string NamespaceUri)
        {
            SortedList<string, Type> lstTypes = new SortedList<string, Type>();

            lock (s_lstRootXmlClasses)
            {
                string cmpStr = String.Format("{{{0}}}", NamespaceUri);

                foreach (string str in s_dctXmlNamespaceType.Keys)
                {
                    if (str.StartsWith(cmpStr))
                    {
                        Type t = s_dctXmlNamespaceType[str];
                        lstTypes.Add(t.Name, t);
                    }
                }
            }

            return lstTypes.Values;
        }

        /// <summary>
        /// Looks up the name, asks the resolve handlers if it is absent, then looks again. The lock
        /// is released in between so that handlers can register new assemblies.
        /// </summary>
        public static Type GetXmlType(XmlQualifiedName qualName)
        {
            string keyName = String.Format("{{{0}}}{1}", qualName.Namespace, qualName.Name);
            lock (s_lstRootXmlClasses)
            {
                if (s_dctXmlNamespaceType.ContainsKey(keyName) == true)
                    return s_dctXmlNamespaceType[keyName];
            }

            if (ResolveXmlType(qualName))
            {
                lock (s_lstRootXmlClasses)
                {
                    if (s_dctXmlNamespaceType.ContainsKey(keyName) == true)
                        return s_dctXmlNamespaceType[keyName];
                }
            }

            return null;
        }

        public static Type GetXmlType(XName qualName)
        {
            return GetXmlType(new XmlQualifiedName(qualName.LocalName, qualName.NamespaceName));
        }

        public static Type GetDataContractType(XmlQualifiedName qualName)
        {
            return GetDataContractType(qualName, true);
        }

        public static Type GetDataContractType(XmlQualifiedName qualName, bool AttemptResolution)
        {
            XmlQualifiedName realQName = new XmlQualifiedName(qualName.Name, qualName.Namespace);

            Type type;

            bool retArray = false;

            // Strips the seven-character "ArrayOf" prefix and remembers to return an array type:
            // "ArrayOfOrder" in "urn:a" looks up "Order" in "urn:a" and returns Order[]. A name in
            // the arrays namespace is instead looked up in
            // XmlDictionaryGlobals.SerializationNamespace.
            if (realQName.Name.StartsWith("ArrayOf"))
            {
                //Nested arrays probably not supported...maybe it is
                if (realQName.Namespace == XmlDictionaryGlobals.SerializationArrayNamespace.Value)
                    realQName = new XmlQualifiedName(realQName.Name.Substring(7), XmlDictionaryGlobals.SerializationNamespace.Value);
                else
                    realQName = new XmlQualifiedName(realQName.Name.Substring(7), realQName.Namespace);

                retArray = true;
            }

            //Try to see if it is a built-in first
            if (XmlDictionaryGlobals.TryGetIntrinsicType(realQName, out type))
            {
                if (retArray)
                    return type.MakeArrayType();
                else
                    return type;
            }

            //If not, check our registered data contracts
            string keyName = String.Format("{{{0}}}{1}", realQName.Namespace, realQName.Name);

            //We only want what is in the registered data contracts
            lock (s_lstRootXmlClasses)
            {
                if (s_dctDCNamespaceType.ContainsKey(keyName) == true)
                {
                    type = s_dctDCNamespaceType[keyName];
                    if (retArray)
                        return type.MakeArrayType();
                    else
                        return type;
                }
            }

            // The resolver calls back into this method with resolution turned off, so a failed
            // lookup cannot start another resolve round.
            if (AttemptResolution && ResolveDataContractSerializationException(new DataContractSerializationException(realQName.Name, realQName.Namespace)))
            {
                //We only want what is in the registered data contracts
                lock (s_lstRootXmlClasses)
                {
                    if (s_dctDCNamespaceType.ContainsKey(keyName) == true)
                    {
                        type = s_dctDCNamespaceType[keyName];
                        if (retArray)
                            return type.MakeArrayType();
                        else
                            return type;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike the XmlQualifiedName overload, this XName overload does not attempt resolution by
        /// default.
        /// </summary>
        public static Type GetDataContractType(XName qualName)
        {
            return GetDataContractType(new XmlQualifiedName(qualName.LocalName, qualName.NamespaceName), false);
        }

        public static Type GetDataContractType(XName qualName, bool AttemptResolution)
        {
            return GetDataContractType(new XmlQualifiedName(qualName.LocalName, qualName.NamespaceName), AttemptResolution);
        }

        #region Subordinate Static Methods


        /// <summary>
        /// Entry point for the namespace walk: it starts at level 0 with a fresh dictionary bound
        /// to the writer and returns a copy of the namespaces it collected.
        /// </summary>
        public static List<XmlQualifiedName> GetObjectNamespaces(object obj, bool IncludeProperties, int MaxLevel, XmlWriter writer)
        {
            XmlNamespaceDictionary dictNS = new XmlNamespaceDictionary(writer);

            List<Type> lstEvaluatedTypes = new List<Type>();

            WalkObjectNamespace(obj, false, IncludeProperties, 0, MaxLevel, ref dictNS, ref lstEvaluatedTypes);

            List<XmlQualifiedName> retList = new List<XmlQualifiedName>();
            retList.AddRange(dictNS.Namespaces);

            return retList;
        }

        #endregion

        #endregion

        #endregion

        #region Events

        /// <summary>
        /// Each handler receives the qualified name and returns true when it has made the type
        /// available; ResolveXmlType then rescans the loaded assemblies.
        /// </summary>
        public static event XmlResolveEventHandler XmlTypeResolve;

        public static event DataContractResolveEventHandler DataContractResolve;

        #endregion

        #region Event Methods

        /// <summary>
        /// Invokes each handler separately under the resolve lock, so one that throws does not stop
        /// the others. After a handler returns true, this method rescans assemblies and fills
        /// ResolvedType from the handler's DataContract or from a lookup with resolution off, using
        /// the actual name, or the root name if the actual name is empty. It returns true as soon
        /// as the exception reports IsResolved; otherwise it moves on to the next handler, and it
        /// returns false if none succeeds.
        /// </summary>
        public static bool ResolveDataContractSerializationException(DataContractSerializationException exception)
        {
            lock (s_objLockResolve)
            {
                //Try to resolve it...
                if (DataContractResolve != null)
                {
                    //This "IsResolved" flag all tells us to cancel any further event handlers...
                    // threads could technically collide and have the same DataContract resolved twice.
                    DataContractResolveEventArgs args = new DataContractResolveEventArgs(exception);
                    Delegate[] eventHandlers = DataContractResolve.GetInvocationList();
                    for (int i = 0, cnt = eventHandlers.Length; i < cnt; ++i)
                    {
                        try
                        {
                            if (((DataContractResolveEventHandler)eventHandlers[i]).Invoke(args) == true)
                            {
                                //this had to be able to resolve the type...which is may have just loaded...
                                CheckAppDomainAssemblies();

                                if (exception.ResolvedType == null && args.DataContract != null)
                                    exception.ResolvedType = args.DataContract;

                                if (exception.ResolvedType == null)
                                    exception.ResolvedType = GetDataContractType(exception.ActualQualifiedName.IsEmpty ? exception.RootQualifiedName : exception.ActualQualifiedName, false);

                                if (exception.IsResolved == true)
                                    return exception.IsResolved;
                            }
                        }
                        catch (Exception)
                        {
                            //Just swallow them
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The first handler that returns true wins, after a rescan of loaded assemblies; whether
        /// the type is now registered is checked by the second lookup in GetXmlType.
        /// </summary>
        public static bool ResolveXmlType(XmlQualifiedName qualName)
        {
            lock (s_objLockResolve)
            {
                //Try to resolve it...
                if (XmlTypeResolve != null)
                {
                    //This "IsResolved" flag all tells us to cancel any further event handlers...
                    // threads could technically collide and have the same DataContract resolved twice.
                    XmlTypeResolveEventArgs args = new XmlTypeResolveEventArgs(qualName);
                    Delegate[] eventHandlers = XmlTypeResolve.GetInvocationList();
                    for (int i = 0, cnt = eventHandlers.Length; i < cnt; ++i)
                    {
                        try
                        {
                            if (((XmlResolveEventHandler)eventHandlers[i]).Invoke(args) == true)
                            {
                                //this had to be able to resolve the type...which is may have just loaded...
                                CheckAppDomainAssemblies();
                                return true;
                            }
                        }
                        catch (Exception)
                        {
                            //Just swallow them
                        }
                    }
                }
            }

            return false;
        }

        #endregion
    }
}
