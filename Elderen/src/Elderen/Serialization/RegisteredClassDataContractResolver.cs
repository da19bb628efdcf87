/*
 * A DataContractResolver that maps serialized type names to CLR types and back. ResolveName defers
 * first to the known-type resolver, strips an "ArrayOf" prefix, and then tries built-in and
 * factory data contract types before the contracts registered in the injected
 * IDataContractTypeManager. TryResolveType takes names from [DataContract] attributes, deriving a
 * namespace when none is set, and resolves collections as arrays of their element type.
 * DataContractResolve answers resolve events from the same registry.
 */
using System;
using System.Collections.Generic;
using Elderen.Diagnostics;
using Elderen.Extensions;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Xml;

namespace Elderen.Serialization
{
   public class RegisteredClassDataContractResolver : DataContractResolver
   {
      /// <summary>
      /// Type names that routinely arrive without a namespace, so no warning is logged for them.
      /// </summary>
      private static readonly HashSet<string> _ignoreEmptyNamespaceTypes = new HashSet<string>(StringComparer.Ordinal)
      {
          "string",
          ":string",
      };

      private readonly IDataContractTypeManager _dcm;

      public RegisteredClassDataContractResolver(IDataContractTypeManager dcm)
      {
         _dcm = dcm ?? throw new ArgumentNullException(nameof(dcm));
      }

      public override Type ResolveName(string typeName, string typeNamespace, Type declaredType, DataContractResolver knownTypeResolver) 
      {
          if (String.IsNullOrEmpty(typeNamespace))
          {
              var foundTypes = SerializationFactory.GetTypesAssignableTo(declaredType);
              // This is only a warning; resolution goes on with the empty namespace.
              if (!_ignoreEmptyNamespaceTypes.Contains(typeName))
              {
                  Logger.Warning($"Trying to resolve type name \"{typeName}\" with no namespace within declaring type \"{declaredType.FullName}\". {new StackTrace()}");
              }
          }

          if (knownTypeResolver != null)
          {
              // Passing null as the resolver keeps the known-type resolver from calling back into
              // this one.
              var declaredRT = knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null);
              if (declaredRT != null)
              {
                  return declaredRT;
              }
          }

          XmlQualifiedName name = new XmlQualifiedName(typeName, typeNamespace);
          bool isArray = false;
          // Substring(7) drops "ArrayOf". Example: "ArrayOfFoo" in the serialization array
          // namespace becomes "Foo" in the serialization namespace, and the type found for it is
          // returned as Foo[].
          if (name.Name.StartsWith("ArrayOf"))
          {
              if (name.Namespace == XmlDictionaryGlobals.SerializationArrayNamespace.Value)
              {
                  name = new XmlQualifiedName(name.Name.Substring(7), XmlDictionaryGlobals.SerializationNamespace.Value);
              }
              else
              {
                  name = new XmlQualifiedName(name.Name.Substring(7), name.Namespace);
              }
              isArray = true;
          }

          Type type;
          if (!SerializationFactory.TryGetBuiltInDataContractType(name, out type))
          {
              type = SerializationFactory.GetDataContractType(name);
          }

          if (type != null)
          {
              if (isArray)
              {
                  return type.MakeArrayType();
              }
              return type;
          }

          // The registry is consulted only after both the built-in and factory lookups return
          // null.
          var match = _dcm.GetRegisteredDataContract(name);
          if (match == null)
          {
              if (knownTypeResolver != null)
              {
                  // Second attempt passes this resolver, so the known-type resolver may call back
                  // into it.
                  type = knownTypeResolver.ResolveName(typeName, typeName, declaredType, this);
                  if (type != null)
                  {
                      if (isArray)
                      {
                          return type.MakeArrayType();
                      }
                      return type;
                  }
              }

              return null;
          }
          
          // A registration whose Item2 is null resolves to null, even for an array name.
          return isArray && match.Item2 != null ? match.Item2.MakeArrayType() : match.Item2;
      }

      public override bool TryResolveType(Type type, Type declaredType, DataContractResolver knownTypeResolver, out XmlDictionaryString typeName,
 out XmlDictionaryString typeNamespace)
      {
         // The known-type resolver is asked first, with null to avoid recursion into this
         // resolver.
         if (knownTypeResolver != null && knownTypeResolver.TryResolveType(type, declaredType, null, out typeName, out typeNamespace))
         {
            return true;
         }

         var dcAttr = type.GetFirstCustomAttribute<System.Runtime.Serialization.DataContractAttribute>(false);
         if (dcAttr != null)
         {
            // An unset Name falls back to the CLR type name, and an unset Namespace to one built
            // from the CLR namespace (Acme for Acme.Foo), with a warning logged.
            typeName = new XmlDictionaryString(XmlDictionary.Empty, String.IsNullOrEmpty(dcAttr.Name) ? type.Name : dcAttr.Name, 0);
            if (String.IsNullOrEmpty(dcAttr.Namespace)) Logger.Warning("Type {0} has null/empty DataContract Namespace", type.FullName);
            typeNamespace = new XmlDictionaryString(XmlDictionary.Empty, String.IsNullOrEmpty(dcAttr.Namespace) ? String.Format("http://schemas.elderen.com/dc/{0}/", type.Namespace) : dcAttr.Namespace, 0);
            return true;
         }

         // A collection is named as an array of its element type, through the known-type resolver;
         // without that resolver it falls through to failure.
         if (SerializationFactory.IsCollectionType(type))
         {
             Type elemType = SerializationFactory.GetCollectionElementType(type);
             if (elemType != null && knownTypeResolver != null)
             {
                 Type arrayType = elemType.MakeArrayType();
                 return knownTypeResolver.TryResolveType(arrayType, declaredType, this, out typeName, out typeNamespace);
             }
         }

         // Both outs must be assigned before returning false.
         typeName = typeNamespace = null;
         Logger.Warning("RegisteredClassDataContractResolver Failed to resolve type {0}", type.FullName);
         return false;
      }

      public bool DataContractResolve(DataContractResolveEventArgs args)
      {
         // Sets args.DataContract to the registered type and returns true; a missing registration
         // or an unloaded type (Item2 null) logs a warning with args.Exception and returns false.
         var match = _dcm.GetRegisteredDataContract(args.QualifiedName);
         if (match == null)
         {
            Logger.Exception(args.Exception, TraceEventType.Warning, $"Failed to get a registered type for datacontract \"{args.QualifiedName.Namespace}:{args.QualifiedName.Name}\": {new StackTrace()}");
            return false;
         }
         else if (match.Item2 == null)
         {
            Logger.Exception(args.Exception, TraceEventType.Warning, $"Failed to load registered type {match.Item1} - \"{args.QualifiedName.Namespace}:{args.QualifiedName.Name}\": {new StackTrace()}");
            return false;
         }

         args.DataContract = match.Item2;
         return true;
      }
   }
}
