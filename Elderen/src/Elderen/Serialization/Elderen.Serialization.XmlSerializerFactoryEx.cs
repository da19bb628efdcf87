/*
 * Extends XmlSerializerFactory so a serializer can be built for a type found by XML name, and so
 * derived types reached through properties are registered. The name-based overloads resolve a type
 * through SerializationFactory.GetXmlType and then fall into CreateSerializer(Type, bool). With
 * walking on, WalkType visits the type graph recursively, using one visited list and one
 * XmlAttributeOverrides set. AddClassPropertyOverrides adds an element or array-item mapping for
 * each XmlRoot-bearing type assignable to a property. The filled overrides and the namespace go to
 * the base CreateSerializer.
 */
using Elderen.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Concurrent;

using System.Xml;
using System.Xml.Serialization;
using System.Xml.Linq;




namespace Elderen.Serialization {
	public class XmlSerializerFactoryEx : XmlSerializerFactory {
		public XmlSerializerFactoryEx()
			: base() {
			// Runs on every construction, before any serializer is created.
			SerializationFactory.CheckAppDomainAssemblies();
		}

		/// <summary>
		/// These three overloads hide the base ones with `new` and only forward, so calls through a
		/// base-typed reference still reach the base directly.
		/// </summary>
		public new XmlSerializer CreateSerializer(Type type) {
			return base.CreateSerializer(type);
		}

		public new XmlSerializer CreateSerializer(Type type, XmlRootAttribute root) {
			return base.CreateSerializer(type, root);
		}

		public new XmlSerializer CreateSerializer(Type type, string defaultNamespace) {
			return base.CreateSerializer(type, defaultNamespace);
		}

		/// <summary>
		/// With WalkTypes false this behaves exactly like CreateSerializer(Type).
		/// </summary>
		public XmlSerializer CreateSerializer(Type type, bool WalkTypes) {
			if (WalkTypes == false)
				return base.CreateSerializer(type);



			XmlAttributeOverrides overrides = new XmlAttributeOverrides();
			List<Type> lstTypesToEvaluate = new List<Type>();
			List<Type> lstEvaluatedTypes = new List<Type>();
			XmlAttributes XAttrs = new XmlAttributes(type);

			if (WalkTypes == true) {
				// Fills overrides for the whole reachable graph. lstEvaluatedTypes ends up holding
				// every type visited, including the root type.
				WalkType(type, ref lstEvaluatedTypes, ref overrides);



				foreach (Type typ in lstEvaluatedTypes) {
					if (typ != type) {
						XmlAttributes xa = new XmlAttributes(typ);
						if ((xa.XmlRoot != null) && (xa.XmlType != null) && xa.XmlType.AnonymousType == false) {
						}
					}
				}
			}



			string NameSpace = null;
			// The root namespace takes priority over the type namespace. If neither is set, null
			// is passed and the base default applies.
			if (XAttrs.XmlRoot != null && !string.IsNullOrEmpty(XAttrs.XmlRoot.Namespace)) {
				NameSpace = XAttrs.XmlRoot.Namespace;
			} else if (XAttrs.XmlType != null && !string.IsNullOrEmpty(XAttrs.XmlType.Namespace)) {
				NameSpace = XAttrs.XmlType.Namespace;
			}



			return CreateSerializer(type, overrides, lstTypesToEvaluate.ToArray(), XAttrs.XmlRoot, NameSpace);
		}

		public XmlSerializer CreateSerializer(XmlQualifiedName qualName) {
			return CreateSerializer(qualName, false);
		}

		public XmlSerializer CreateSerializer(XmlQualifiedName qualName, bool WalkTypes) {
			// Throws XmlTypeSerializationException when the name is unknown rather than returning
			// null.
			Type xType = SerializationFactory.GetXmlType(qualName);
			if (xType == null)
				throw new XmlTypeSerializationException(qualName);
			return CreateSerializer(xType, WalkTypes);
		}

		public XmlSerializer CreateSerializer(XName xName) {
			return CreateSerializer(xName, false);
		}

		public XmlSerializer CreateSerializer(XName xName, bool WalkTypes) {
			// Converts the LINQ name into the XmlQualifiedName form that GetXmlType expects.
			XmlQualifiedName qualName = new XmlQualifiedName(xName.LocalName, xName.NamespaceName);
			Type xType = SerializationFactory.GetXmlType(qualName);
			if (xType == null)
				throw new XmlTypeSerializationException(qualName);

			return CreateSerializer(xType, WalkTypes);
		}

		public XmlSerializer CreateSerializer(XmlReader xmlReader) {
			return CreateSerializer(xmlReader, false);
		}

		public XmlSerializer CreateSerializer(XmlReader xmlReader, bool WalkTypes) {
			// Reads the name of the reader's current node, so the reader must be positioned on the
			// root element before this call.
			XmlQualifiedName qualName = new XmlQualifiedName(xmlReader.LocalName, xmlReader.NamespaceURI);
			Type xType = SerializationFactory.GetXmlType(qualName);
			if (xType == null)
				throw new XmlTypeSerializationException(qualName);

			return CreateSerializer(xType, WalkTypes);
		}

		[Obsolete("Need to verify what is still using this - JQX")]
		public XmlSerializer CreateSerializer(Type type, string DefaultNamespace, bool WalkTypes) {


			XmlAttributeOverrides overrides = new XmlAttributeOverrides();
			List<Type> lstTypesToEvaluate = new List<Type>();
			List<Type> lstEvaluatedTypes = new List<Type>();
			XmlAttributes XAttrs = new XmlAttributes(type);

			if (WalkTypes == true) {
				WalkType(type, ref lstEvaluatedTypes, ref overrides);

				foreach (Type typ in lstEvaluatedTypes) {
					if (typ != type) {
						XmlAttributes xa = new XmlAttributes(typ);
						if ((xa.XmlRoot != null) && (xa.XmlType != null) && xa.XmlType.AnonymousType == false) {
						}
					}
				}
			}


			return CreateSerializer(type, overrides, lstTypesToEvaluate.ToArray(), XAttrs.XmlRoot, DefaultNamespace);
		}


		/// <summary>
		/// Types are added to lstEvaluatedTypes before their properties are scanned, so cyclic
		/// references end the recursion. Types found here are queued in a local list and walked at
		/// the end.
		/// </summary>
		private void WalkType(Type type, ref List<Type> lstEvaluatedTypes, ref XmlAttributeOverrides AttributeOverrides) {
			List<Type> lstTypesToEvaluate = new List<Type>();
			XmlAttributes XAttrs = new XmlAttributes(type);

			if (lstEvaluatedTypes.Contains(type))
				return;

			lstEvaluatedTypes.Add(type);
			KnownTypeAttribute[] attrs = (type.GetCustomAttributes(typeof(KnownTypeAttribute), false) as KnownTypeAttribute[]);
			foreach (KnownTypeAttribute attr in attrs) {
				if (attr.MethodName != null) {
					// Only a public static method is looked up, and it is invoked with no
					// arguments.
					MethodInfo MI = type.GetMethod(attr.MethodName, BindingFlags.Public | BindingFlags.Static);
					if (MI != null) {
						try {
							object results = MI.Invoke(null, null);
							IEnumerable<Type> Types = results as IEnumerable<Type>;

							// Any failure is swallowed, including a result that is not
							// IEnumerable<Type>, which makes AddRange throw. The type then simply
							// gets no known types from that attribute.
							lstTypesToEvaluate.AddRange(Types);
						} catch {
						}
					}
				} else if (attr.Type != null && !lstTypesToEvaluate.Contains(attr.Type)) {
					lstTypesToEvaluate.Add(attr.Type);
				}
			}

			PropertyInfo[] pdl = type.GetProperties();
			foreach (PropertyInfo pi in pdl) {
				if (SerializationFactory.IsIgnoreType(pi.PropertyType) == false) {
					XmlAttributes XAttrsForProperty = new XmlAttributes(pi);
					if (XAttrsForProperty.XmlIgnore == false) {
						if (SerializationFactory.IsCollectionType(pi.PropertyType) == true) {
							// For a collection, the element type is walked and also drives which
							// subtype mappings are added.
							Type piType = SerializationFactory.GetCollectionElementType(pi.PropertyType);
							if (piType != null && !SerializationFactory.IsIgnoreType(piType)) {
								if (!lstTypesToEvaluate.Contains(piType)) {
									lstTypesToEvaluate.Add(piType);
								};

								if (XAttrsForProperty.XmlArray != null) {
									// An [XmlArray] with no item attributes maps subtypes of the
									// element type as array items. Explicit items each get their
									// own subtype mappings.
									if ((XAttrsForProperty.XmlArrayItems == null) ||
										(XAttrsForProperty.XmlArrayItems != null && XAttrsForProperty.XmlArrayItems.Count == 0)) {
										AddClassPropertyOverrides(pi, piType, ref AttributeOverrides, ref lstTypesToEvaluate);
									} else {
										foreach (XmlArrayItemAttribute Item in XAttrsForProperty.XmlArrayItems) {
											if (Item.Type != null) {
												AddClassPropertyOverrides(pi, Item.Type, ref AttributeOverrides, ref lstTypesToEvaluate);
												if (!lstTypesToEvaluate.Contains(Item.Type)) {
													lstTypesToEvaluate.Add(Item.Type);
												}
											}
										}
									}
								} else {
									if ((XAttrsForProperty.XmlElements == null) ||
										(XAttrsForProperty.XmlElements != null && XAttrsForProperty.XmlElements.Count == 0)) {
										AddClassPropertyOverrides(pi, piType, ref AttributeOverrides, ref lstTypesToEvaluate);
									} else {
										foreach (XmlElementAttribute Item in XAttrsForProperty.XmlElements) {
											// An unnamed [XmlElement] with a type expands to that
											// type's subtypes. A named one keeps its own mapping
											// and its type is only walked.
											if ((Item.ElementName == null) || (Item.ElementName.Length == 0)) {
												if (Item.Type != null && SerializationFactory.IsIgnoreType(Item.Type) == false) {
													AddClassPropertyOverrides(pi, Item.Type, ref AttributeOverrides, ref lstTypesToEvaluate);
												}
											} else {
												if (Item.Type != null && !lstTypesToEvaluate.Contains(Item.Type)) {
													lstTypesToEvaluate.Add(Item.Type);
												}

											}


										}
									}
								}
							}
						} else {
							if (pi.PropertyType.IsGenericType == true) {
								// Added without a duplicate check. That is harmless because the
								// recursion below skips visited types.
								lstTypesToEvaluate.Add(pi.PropertyType);
							} else {

								foreach (XmlElementAttribute Item in XAttrsForProperty.XmlElements) {


									if ((Item.ElementName == null) || (Item.ElementName.Length == 0)) {
										if (Item.Type != null && SerializationFactory.IsIgnoreType(Item.Type) == false) {
											AddClassPropertyOverrides(pi, Item.Type, ref AttributeOverrides, ref lstTypesToEvaluate);
										}
									}

								}





								XmlAttributes XAttrsForThis = new XmlAttributes(pi.PropertyType);
								// Non-generic property types are walked only when they carry
								// [XmlType].
								if (XAttrsForThis.XmlType != null)
									lstTypesToEvaluate.Add(pi.PropertyType);
								else {
									if (pi.PropertyType.IsClass == true) {
									}
								}

					
							}
						}
					}
				}
			}

			foreach (Type typ in lstTypesToEvaluate) {
				// Recursion shares the same visited list and overrides, so all mappings for the
				// graph collect in one object.
				if (!lstEvaluatedTypes.Contains(typ))
					WalkType(typ, ref lstEvaluatedTypes, ref AttributeOverrides);
			}
		}





		private void AddClassPropertyOverrides(PropertyInfo pi, ref List<Type> lstEvaluatedTypes, ref XmlAttributeOverrides AttributeOverrides, ref List<Type> lstTypesToEvaluate) {
			// Uses the property's declared type as the base type. The evaluated-types list is not
			// used.
			AddClassPropertyOverrides(pi, pi.PropertyType, ref AttributeOverrides, ref lstTypesToEvaluate);
		}

		private void AddClassPropertyOverrides(PropertyInfo pi, Type PropertyType, ref XmlAttributeOverrides AttributeOverrides, ref List<Type> lstTypesToEvaluate) {




			string PropertyName = pi.Name;
			// The override is keyed by the type the property was read through, so the same
			// property seen via different types gets separate entries.
			Type ReflectedType = pi.ReflectedType;




			// Example: for property Shapes on Drawing, the subtypes Circle [XmlRoot("circle")] and
			// Square [XmlRoot("square")] add elements circle→Circle and square→Square under
			// (Drawing, "Shapes").
			foreach (Type Item in SerializationFactory.GetTypesAssignableTo(PropertyType)) {

				XmlAttributes XAttrs = new XmlAttributes(Item);
				if (XAttrs.XmlIgnore == false) {
					if (XAttrs.XmlRoot != null) {
						if (!lstTypesToEvaluate.Contains(Item)) {
							lstTypesToEvaluate.Add(Item);
						}

						XmlAttributes attr = AttributeOverrides[ReflectedType, PropertyName];

						if (attr == null) {
							// The first subtype seeds the override from the property's own
							// attributes. Later subtypes add to that same entry.
							attr = new XmlAttributes(pi);
							attr.Clean();
							AttributeOverrides.Add(ReflectedType, PropertyName, attr);
						}

						// Whether the property is serialized as an array decides whether an
						// array-item or an element mapping is added.
						if (attr.XmlArray != null) {
							XmlArrayItemAttribute attrib = new XmlArrayItemAttribute(XAttrs.XmlRoot.ElementName, Item);
							// The namespace comes from [XmlType] if present, otherwise from
							// [XmlRoot].
							attrib.Namespace = XAttrs.XmlType != null ? XAttrs.XmlType.Namespace : XAttrs.XmlRoot.Namespace;
							attr.XmlArrayItems.Add(attrib);
						} else {
							XmlElementAttribute attrib = new XmlElementAttribute(XAttrs.XmlRoot.ElementName, Item);
							attrib.Namespace = XAttrs.XmlType != null ? XAttrs.XmlType.Namespace : XAttrs.XmlRoot.Namespace;
							attr.XmlElements.Add(attrib);
						}
					} else {
						// Subtypes without [XmlRoot] get no mapping. The only trace is this
						// message when a debugger is attached.
						if (Debugger.IsAttached) {
							Debugger.Log(1, "XmlSerialization", string.Format("XmlSerialization: Hit type {0} derived from {1} with no XmlRoot\r\n", Item.Name, PropertyType.Name));
						}
					}
				}
			}
		}
	}



}
