using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Elderen.Serialization;

namespace Elderen.Extensions {
  /// <summary>
  /// Facilitates copying of object
  /// </summary>
  public static class CloneExtensions {
    // MethodInfo for DeepCloneImpl private static method
    private static MethodInfo _deepCloneImpl = typeof(CloneExtensions).GetMethod("DeepCloneImpl", BindingFlags.Static | BindingFlags.NonPublic);

    /// <summary>
    /// Deep clone for objects of types which have a parameterless constructor
    /// </summary>
    /// <typeparam name="T">Type of object - must be a class implements IDeepCloneable</typeparam>
    /// <param name="instance">Object being cloned</param>
    /// <returns>New object which is a deep copy of the original object</returns>
    public static T DeepClone<T>(this T instance) where T : class, IDeepCloneable, new() {
      if (instance == null) {
        return null;
      }

      return DeepCloneImpl(instance, new T(), new VisitedGraph());
    }

    /// <summary>
    /// Deep clone
    /// </summary>
    /// <typeparam name="T">Type of object - must be a class implements IDeepCloneable</typeparam>
    /// <param name="instance">Instance object being cloned</param>
    /// <param name="copy">Instance to be auto generated as deep copy - must be created via in place construction by caller</param>
    /// <param name="visitedGraph">Cycle detection map</param>
    /// <param name="ignoreType">Base type at which copying of members stops</param>
    /// <returns>The copy, filled with the deep copied members of the instance</returns>
    public static T DeepClone<T>(this T instance, T copy, VisitedGraph visitedGraph = null, Type ignoreType = null) where T : class, IDeepCloneable {
      if (instance == null) {
        return null;
      }
      if (visitedGraph == null) {
        visitedGraph = new VisitedGraph();
      }

      return DeepCloneImpl(instance, copy, visitedGraph, ignoreType);
    }

    /// <summary>
    /// Copy
    /// </summary>
    /// <typeparam name="T">Type of object - must be a class implements IDeepCloneable</typeparam>
    /// <param name="instance">Instance to be copied from the source object</param>
    /// <param name="copy">Source object instance</param>
    /// <returns>The instance, filled with the deep copied members of the source object</returns>
    public static T CopyFrom<T>(this T instance, T copy) where T : class, IDeepCloneable {
      if (instance == null) {
        return null;
      }

      VisitedGraph visitedGraph = new VisitedGraph();

      return DeepCloneImpl(copy, instance, visitedGraph);
    }

    /// <summary>
    /// Used to deep clone based on a field or property, when the deep clone calls
    /// a nested type - which could include generics, collections and so
    /// forth
    /// </summary>
    /// <param name="valueType">Type we are trying to clone</param>
    /// <param name="instance">Object instance we are trying to clone</param>
    /// <param name="visited">Object graph of all object to instances visited thus far</param>
    /// <returns>The newly constructed object if a supported deep copy method could be found, otherwise null</returns>
    private static object DeepClone(Type valueType, object instance, VisitedGraph visited) {
      // 1. Is there a copy constructor (valueType)? -> DeepClone(value)
      ConstructorInfo copyConstructor = valueType.GetConstructor(new Type[] { valueType });
      if (copyConstructor != null) {
        // copyConstructor.Invoke() calls copy constructor of valType with param "instance"
        return copyConstructor.Invoke(new object[] { instance });
      }

      ConstructorInfo defaultConstructor = valueType.GetConstructor(new Type[] { });

      // 2. Is there a default constructor () -> DeepCloneImpl(value, new runtime type or valType())
      if (defaultConstructor != null) {
        // if no copy constructor found, call deep clone implementation
        MethodInfo deepCloneImplementation = _deepCloneImpl.MakeGenericMethod(valueType);
        // The fresh instance is of the runtime type of instance when that type has a public
        // parameterless constructor, so a derived value keeps its own members; otherwise the
        // declared type is used.
        Type cloneType = instance.GetType().GetConstructor(Type.EmptyTypes) != null ? instance.GetType() : valueType;
        object activator = Activator.CreateInstance(cloneType);
        // Arguments line up with DeepCloneImpl's parameters; ignoreType is null so every level of
        // the hierarchy is copied.
        return deepCloneImplementation.Invoke(null, BindingFlags.NonPublic, null, new object[] { instance, activator, visited, null }, null);
      }

      // 3. No Constructor found...
      return null;
    }

    /// <summary>
    /// Used to deep clone the value of a field and assign the clone to the field
    /// </summary>
    /// <param name="field">The field we are cloning</param>
    /// <param name="instance">Instance of the object to which the cloned value is assigned</param>
    /// <param name="value">Value of the field being cloned</param>
    /// <param name="visited">Object graph of all object to instances visited thus far</param>
    /// <returns>The newly constructed object if a supported deep copy method could be found, otherwise null</returns>
    private static object DeepClone(FieldInfo field, object instance, object value, VisitedGraph visited) {
      // Try various means of deep cloning...
      object convertedField = DeepClone(field.FieldType, value, visited);
      if (convertedField != null) {
        field.SetValue(instance, convertedField);
        return convertedField;
      }

      return null;
    }

    /// <summary>
    /// Used to deep clone the value of a property and assign the clone to the property
    /// </summary>
    /// <param name="property">The property we are cloning</param>
    /// <param name="instance">Instance of the object to which the cloned value is assigned</param>
    /// <param name="value">Value of the property being cloned</param>
    /// <param name="visited">Object graph of all object to instances visited thus far</param>
    /// <returns>The newly constructed object if a supported deep copy method could be found, otherwise null</returns>
    private static object DeepClone(PropertyInfo property, object instance, object value, VisitedGraph visited) {
      // Read-only or write-only properties are left untouched on the copy.
      if (!property.CanRead || !property.CanWrite) {
        return null;
      }

      // try different way to deep clone...
      object newObject = DeepClone(property.PropertyType, value, visited);

      if (!(newObject != null)) {
        return null;
      }

      property.SetValue(instance, newObject, null);
      return newObject;
    }

    /// <summary>
    /// Records the instance before any member is copied, so a member that leads back to this object
    /// gets this copy instead of recursing forever. The ContainsKey check keeps an entry an outer
    /// call already made for the same instance.
    /// </summary>
    private static T DeepCloneImpl<T>(this T instance, T copy, VisitedGraph visited, Type ignoreType = null) where T : class {
      if (!visited.ContainsKey(instance)) {
        visited.Add(instance, copy);
      }

      Type type = instance.GetType();

      // Fields and properties come from the runtime type, not from T, so members of a derived type
      // are copied even when T is a base type.
      FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance); // go through all fields

      // Only readable, writable, non-indexed properties are copied; indexers need arguments that
      // GetValue with null cannot supply.
      List<PropertyInfo> properties = new List<PropertyInfo>(type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where((t) => t.CanRead && t.CanWrite && (t.GetIndexParameters() == null || t.GetIndexParameters().Length == 0)));

      // Walks from the runtime type up the base chain, stopping at object or at ignoreType, so
      // members declared at or above ignoreType are left as they are on the copy. Each pass
      // handles only members declared by the current type, so every member is copied once.
      for (; type != null && type != typeof(object) && type != ignoreType; type = type.BaseType) {
        foreach (FieldInfo field in fields) {
          if (field.DeclaringType != type) {
            continue;
          }

          // Value types and primitives are assigned directly; boxing through SetValue gives the
          // copy its own value, but reference fields inside a struct stay shared.
          if (SerializationFactory.IsPrimitive(field.FieldType) || field.FieldType.IsValueType) {
            field.SetValue(copy, field.GetValue(instance));
          } else if (field.FieldType.IsEnum) {
            field.SetValue(copy, field.GetValue(instance));
          } else {
            object fieldValue = field.GetValue(instance);
            if (fieldValue == null) {
              field.SetValue(copy, null);
            } else if (visited.ContainsKey(fieldValue)) {
              // Ensure that we don't enter infinite recursion to
              // cycles in the object graph...
              field.SetValue(copy, visited[fieldValue]);
            } else if (SerializationFactory.IsCollectionType(field.FieldType)) {
              object copyVal = CopyCollection(fieldValue, visited);
              visited.Add(fieldValue, copyVal);
              field.SetValue(copy, copyVal);
            } else {
              Type[] interfaceTypes = field.FieldType.GetInterfaces();

              // The interface test uses the declared member type, so a value whose runtime type
              // implements IDeepCloneable is not treated that way when the declared type does not.
              if (interfaceTypes.FirstOrDefault((t) => t == typeof(IDeepCloneable)) != null) {
                // The callee may have recorded this value itself, hence the ContainsKey check
                // before Add; Add on a key already present would throw.
                object copyVal = ((IDeepCloneable)fieldValue).DeepClone(visited);
                if (!visited.ContainsKey(fieldValue)) {
                  visited.Add(fieldValue, copyVal);
                }
                field.SetValue(copy, copyVal);
              } else if (interfaceTypes.FirstOrDefault((t) => t == typeof(ICloneable)) != null) {
                object copyVal = ((ICloneable)fieldValue).Clone();
                // Clone is assumed not to register the value, so Add is unguarded here.
                visited.Add(fieldValue, copyVal);
                field.SetValue(copy, copyVal);
              } else if (DeepClone(field, copy, fieldValue, visited) == null) {
                throw new NotSupportedException($"Field {field.Name} of {field.FieldType.Name} from type {instance.GetType().FullName} does not have supported constructor");
              }
            }
          }
        }

        foreach (PropertyInfo property in properties) {
          // Checking that the property is for this iteration of the type loop...
          if (property.DeclaringType != type) {
            continue;
          }

          if (SerializationFactory.IsPrimitive(property.PropertyType) || property.PropertyType.IsValueType) {
            property.SetValue(copy, property.GetValue(instance, null), null);
          } else if (property.PropertyType.IsEnum) {
            property.SetValue(copy, property.GetValue(instance, null), null);
          } else if (Nullable.GetUnderlyingType(property.PropertyType) != null) {
            property.SetValue(copy, property.GetValue(instance, null), null);
          } else {
            object propertyValue = property.GetValue(instance, null);
            if (propertyValue == null) {
              property.SetValue(copy, null, null);
            } else if (visited.ContainsKey(propertyValue)) {
              property.SetValue(copy, visited[propertyValue], null);
            } else if (SerializationFactory.IsDictionaryType(property.PropertyType)) {
              object copyVal = CopyDictionary((IDictionary)propertyValue, visited);
              visited.Add(propertyValue, copyVal);
              property.SetValue(copy, copyVal, null);
            } else if (SerializationFactory.IsCollectionType(property.PropertyType)) {
              object copyVal = CopyCollection(propertyValue, visited);
              visited.Add(propertyValue, copyVal);
              property.SetValue(copy, copyVal, null);
            } else {
              Type[] interfaceTypes = property.PropertyType.GetInterfaces();
              if (interfaceTypes.FirstOrDefault((t) => t == typeof(IDeepCloneable)) != null) {
                object copyVal = ((IDeepCloneable)propertyValue).DeepClone(visited);
                if (!visited.ContainsKey(propertyValue)) {
                  visited.Add(propertyValue, copyVal);
                }
                property.SetValue(copy, copyVal, null);
              } else if (interfaceTypes.FirstOrDefault((t) => t == typeof(ICloneable)) != null) {
                object deepCopy = ((ICloneable)propertyValue).Clone();
                visited.Add(propertyValue, deepCopy);
                property.SetValue(copy, deepCopy, null);
              } else if (DeepClone(property, copy, propertyValue, visited) == null) {
                throw new NotSupportedException($"Property {property.Name} of {property.PropertyType.Name} from type {instance.GetType().FullName} does not have supported constructor");
              }
            }
          }

        }
      }
      return copy;
    }

    /// <summary>
    /// Builds a new collection of the same runtime type by calling its public Add for each item.
    /// The type needs a parameterless constructor and an Add taking the element type, or
    /// NotSupportedException is thrown.
    /// </summary>
    private static object CopyCollection(object objFromArray, VisitedGraph visited) {
      Type type = objFromArray.GetType();
      Type elementType = SerializationFactory.GetCollectionElementType(type);

      if (type.GetConstructor(new Type[] { }) == null) {
        throw new NotSupportedException($"Collection type {type.Name} does not have supported constructor");
      }

      MethodInfo addMethod = null;
      if (!(objFromArray is IEnumerable enumerableObject)) {
        throw new NotSupportedException($"Collection type {type} is not IEnumerable");
      }
      addMethod = type.GetMethod("Add", new Type[] { elementType });
      if (addMethod == null) {
        throw new NotSupportedException($"Collection type {type.Name} not have an add for type {elementType.Name}");
      }

      object newCollection = Activator.CreateInstance(type);

      // Primitive elements are added as they are, without touching the visited graph.
      if (SerializationFactory.IsPrimitive(elementType)) {
        foreach (object item in enumerableObject) {
          addMethod.Invoke(newCollection, new object[] { item });
        }
        return newCollection;
      }

      Type[] interfaceTypes = elementType.GetInterfaces();
      bool isDeepCloneable = interfaceTypes.FirstOrDefault((t) => t == typeof(IDeepCloneable)) != null;
      bool isCloneable = interfaceTypes.FirstOrDefault((t) => t == typeof(ICloneable)) != null;

      MethodInfo deepCloneImplementation = null;

      // The element type's constructor is only checked for elements without clone support; the
      // copy itself is built from each item's runtime type.
      if (!(isDeepCloneable || isCloneable)) {
        if (elementType.GetConstructor(new Type[] { }) == null) {
          throw new NotSupportedException($"Collection type {type.Name} element type {elementType.Name} does not have supported constructor");
        }
        deepCloneImplementation = _deepCloneImpl.MakeGenericMethod(elementType);
      }

      foreach (object item in enumerableObject) {
        // An item already visited is added as its mapped copy, like the dictionary and member
        // paths.
        if (visited.ContainsKey(item)) {
          addMethod.Invoke(newCollection, new object[] { visited[item] });
        } else if (isDeepCloneable) {
          object copyVal = ((IDeepCloneable)item).DeepClone(visited);
          if (!visited.ContainsKey(item)) {
            visited.Add(item, copyVal);
          }
          addMethod.Invoke(newCollection, new object[] { copyVal });
        } else if (isCloneable) {
          object deepInstance = ((ICloneable)item).Clone();
          visited.Add(item, deepInstance);
          addMethod.Invoke(newCollection, new object[] { deepInstance });
        } else {
          // Builds the new element from the item's runtime type, passed to a method made generic
          // on the element type; a null item fails here.
          object activator = Activator.CreateInstance(item.GetType());
          object instance = deepCloneImplementation.Invoke(null, BindingFlags.NonPublic, null, new object[] { item, activator, visited, null }, null);
          addMethod.Invoke(newCollection, new object[] { instance });
        }
      }

      return newCollection;
    }

    /// <summary>
    /// Same strategy as CopyCollection, but keys are always reused as they are and only values are
    /// cloned.
    /// </summary>
    private static object CopyDictionary(IDictionary objFromDictionary, VisitedGraph visited) {
      Type type = objFromDictionary.GetType();
      if (!SerializationFactory.TryGetDictionaryElementTypes(type, out Type keyType, out Type elementType)) {
        throw new NotSupportedException($"Dictionary type {type.Name} - does not have key/value types");
      }

      if (type.GetConstructor(new Type[] { }) == null) {
        throw new NotSupportedException($"Dictionary type {type.Name} does not have supported constructor");
      }

      if (!(objFromDictionary is IDictionary dictionaryObject)) {
        throw new NotSupportedException($"Dictionary type {type} is not IDictionary");
      }

      object newDictionary = Activator.CreateInstance(type) as IDictionary;

      // Primitive values are copied by key lookup; keys are never cloned.
      if (SerializationFactory.IsPrimitive(elementType)) {
        foreach (object key in objFromDictionary.Keys) {
          (newDictionary as IDictionary).Add(key, objFromDictionary[key]);
        }

        return newDictionary;
      }

      Type[] interfaceTypes = elementType.GetInterfaces();
      bool isDeepCloneable = interfaceTypes.FirstOrDefault((t) => t == typeof(IDeepCloneable)) != null;
      bool isCloneable = interfaceTypes.FirstOrDefault((t) => t == typeof(ICloneable)) != null;

      MethodInfo deepCloneImplementation = null;

      if (!(isDeepCloneable || isCloneable)) {
        if (elementType.GetConstructor(new Type[] { }) == null) {
          throw new NotSupportedException($"Dictionary type {type.Name} element type {elementType.Name} does not have supported constructor");
        }
        deepCloneImplementation = _deepCloneImpl.MakeGenericMethod(elementType);
      }

      for (IDictionaryEnumerator enumerator = dictionaryObject.GetEnumerator(); enumerator.MoveNext();) {
        // A null value is added as it is, since dictionary keys in the visited graph
        // cannot be null.
        if (enumerator.Value == null) {
          (newDictionary as IDictionary).Add(enumerator.Key, null);
        } else if (visited.ContainsKey(enumerator.Value)) {
          (newDictionary as IDictionary).Add(enumerator.Key, visited[enumerator.Value]);
        } else if (isDeepCloneable) {
          object copyVal = ((IDeepCloneable)enumerator.Value).DeepClone(visited);
          if (!visited.ContainsKey(enumerator.Value)) {
            visited.Add(enumerator.Value, copyVal);
          }
          (newDictionary as IDictionary).Add(enumerator.Key, copyVal);
        } else if (isCloneable) {
          object deepInstance = ((ICloneable)enumerator.Value).Clone();
          visited.Add(enumerator.Value, deepInstance);
          (newDictionary as IDictionary).Add(enumerator.Key, deepInstance);
        } else {
          object activator = Activator.CreateInstance(enumerator.Value.GetType());
          object instance = deepCloneImplementation.Invoke(null, BindingFlags.NonPublic, null, new object[] { enumerator.Value, activator, visited, null }, null);
          (newDictionary as IDictionary).Add(enumerator.Key, instance);
        }
      }

      return newDictionary;
    }
  }
}
