/*
 * Builds a DataSet from XML that carries an XSD data set schema, either embedded in the document
 * or passed in as table schema elements. DataSetFromXml is the hub: the string, byte-array and
 * XmlElement overloads parse into an XElement and forward to it. It creates each DataTable through
 * DataTableFromSchema and DataColumnFromSchema, fills rows from attributes and child elements
 * while converting text to each column's type, then adds relations from xs:keyref constraints and
 * msdata:Relationship annotations, but only when the schema was embedded. The static constructor
 * cache is shared across threads under a lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Elderen.Diagnostics;
using Elderen.Serialization;

namespace Elderen.Data
{
    /// <summary>
    /// Class for serializing DataTables
    /// </summary>
    public static class DataSetXmlReader
    {
        /// <summary>
        /// Namespaces of the msdata annotations and of XSD itself, taken from XmlDictionaryGlobals;
        /// the schema lookups below are qualified with them.
        /// </summary>
        private static XNamespace msdataNS = XmlDictionaryGlobals.MicrosoftDataNamespace.Value;
        private static XNamespace xsNS = XmlDictionaryGlobals.SchemaNamespace.Value;

        /// <summary>
        /// Namespaces tried, with the unqualified name in between, when locating the data container
        /// element of each table; see the lookup order in DataSetFromXml.
        /// </summary>
        private static XNamespace xsElderenDataClass = "http://schemas.elderen.com/resource/data/";
        private static XNamespace xsElderenReportingData = "http://schemas.elderen.com/dc/Reporting/Data/";

        /// <summary>
        /// Expects a BinaryReader-style length-prefixed UTF-8 string holding the XML text, not raw
        /// XML bytes.
        /// </summary>
        [Obsolete("Inner use of DataSetFromXml is obsolete.")]
        public static DataSet DataSetFromArray(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            string xml = null;
            using (MemoryStream ms = new MemoryStream(data))
            using (BinaryReader br = new BinaryReader(ms, Encoding.UTF8))
            {
                // ReadString reads a 7-bit encoded length prefix and then that many bytes; bytes
                // after the string are ignored, and a buffer that is too short throws
                // EndOfStreamException.
                xml = br.ReadString();
            }

            // Goes through the string overload, so an empty string read here throws
            // ArgumentNullException.
            return DataSetFromXml(xml);
        }

        [Obsolete("Should not be rendering Datasets as straight string - Should use XElement")]
        public static DataSet DataSetFromXml(string data)
        {
            // Null and empty are rejected alike; malformed XML makes XElement.Parse throw
            // XmlException.
            if (string.IsNullOrEmpty(data))
            {
                throw new ArgumentNullException("data");
            }
            return DataSetFromXml(XElement.Parse(data));
        }

        public static DataSet DataSetFromXml(XmlElement data, IEnumerable<XElement> tableSchemas = null)
        {
            // Copies the DOM element by serializing OuterXml and reparsing it as an XElement, so
            // later changes to either tree do not affect the other.
            return DataSetFromXml(XElement.Parse(data.OuterXml), tableSchemas);
        }

        /// <summary>
        /// Per-type cache of the public constructor that takes a single string, used by
        /// TryConvertValue for types whose TypeCode is Object. The lock object guards only this
        /// dictionary.
        /// </summary>
        private static Dictionary<Type, ConstructorInfo> s_dctCI = new Dictionary<Type, ConstructorInfo>();
        private static object s_dctCILock = new object();
        private static ConstructorInfo GetStringConstructorInfo(Type type)
        {
            ConstructorInfo stringConstructorInfo = null;

            // The lookup runs under the lock but reflection runs outside it; two threads may both
            // compute the same constructor, and the later write overwrites with an equal value. A
            // cached null counts as a missing entry and is looked up again.
            lock (s_dctCILock)
            if (s_dctCI.ContainsKey(type))
            {
                stringConstructorInfo = s_dctCI[type];
            }

            if (stringConstructorInfo == null)
            {
                stringConstructorInfo = type.GetConstructor(new[] { typeof(String) });
                lock (s_dctCILock)
                s_dctCI[type] = stringConstructorInfo;
            }

            return stringConstructorInfo;
        }

        /// <summary>
        /// Converts element or attribute text to a column type. String columns get the text
        /// unchanged, even when it is empty; other empty text returns false so the cell keeps its
        /// default. Primitive TypeCodes go through Convert.ChangeType with the invariant culture:
        /// "3.5" to Double gives 3.5, while "abc" to Int32 throws inside, is caught, and yields
        /// false. Object-typed values need a string constructor, and exceptions thrown by that
        /// constructor are not caught here and reach the caller.
        /// </summary>
        private static bool TryConvertValue(string Value, Type type, TypeCode typeCode, out object Object)
        {
            Object = null;

            if (typeCode == TypeCode.String)
            {
                Object = Value;
                return true;
            }

            if (!string.IsNullOrEmpty(Value))
            {
                if (typeCode != TypeCode.Object)
                {
                    try
                    {
                        Object = Convert.ChangeType(Value, typeCode, CultureInfo.InvariantCulture);
                        return true;
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    ConstructorInfo stringConstructorInfo = GetStringConstructorInfo(type);

                    // was getting some wierd validation error about EXPO_CLASS, we should be trying to map out the schema & element type before getting here...
                    if (stringConstructorInfo != null)
                    {
                        Object = stringConstructorInfo.Invoke(new object[] { Value });
                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Convenience overload that derives the TypeCode from the type, as used for schema default
        /// values.
        /// </summary>
        private static bool TryConvertValue(string Value, Type type, out object Object) => TryConvertValue(Value, type, Type.GetTypeCode(type), out Object);

        /// <summary>
        /// Looks only at direct children of the element, not deeper descendants.
        /// </summary>
        public static bool ContainsSchema(XElement xElement)
        {
            if (xElement == null)
            {
                throw new ArgumentNullException("xElement");
            }
            return xElement.Element(xsNS + "schema") != null;
        }


        /// <summary>
        /// Returns null rather than throwing when there is no xs:schema child.
        /// </summary>
        public static XElement GetSchema(XElement xElement)
        {
            if (xElement == null)
            {
                throw new ArgumentNullException("xElement");
            }
            return xElement.Element(xsNS + "schema");
        }

        /// <summary>
        /// The first child of xsSchema is taken as the data set element and its tables are read
        /// from it. Because table schemas are passed on, the main overload treats the schema as
        /// external: no relations are built and the data set name comes from the tables.
        /// </summary>
        public static DataSet DataSetFromXml(XElement xElement, XElement xsSchema)
        {
            var tableSchemas = GetTableSchemas(xsSchema.Elements().First());  // HACK - ASSUMES ONLY ONE TABLE
            return DataSetFromXml(xElement, tableSchemas);
        }



        /// <summary>
        /// With tableSchemas null, the schema is the element itself if it is xs:schema, or else its
        /// xs:schema child, and the schema's first child is the data set element whose name becomes
        /// DataSetName. With tableSchemas given, schema stays null, which changes naming and skips
        /// relation loading below. Each table is created and its rows are read from a container
        /// element. After the relations are added, the changes are accepted so every row starts
        /// Unchanged.
        /// </summary>
        public static DataSet DataSetFromXml(XElement xElement, IEnumerable<XElement> tableSchemas = null)
        {
            var result = new DataSet();
            XElement schema = null;
            int i;

            // attempt to load table with included, embedded schema
            if (tableSchemas == null)
            {
                var name = xsNS + "schema";
                XElement schemaFragment = xElement.Name == name ? xElement : xElement.Element(name);
                // A plain Exception is thrown when neither tableSchemas nor an embedded schema is
                // available.
                if (schemaFragment == null)
                    throw new Exception("No dataset schema provided and none present");
                schema = schemaFragment.Elements().First(); // HACK - ASSUMES ONLY ONE DATASET SCHEMA

                tableSchemas = GetTableSchemas(schema);

                // set datasetname based on the schema.  This may change later this is built from table schema not found in external schema
                var datasetname = schema.Attribute(XName.Get("name"));
                if (datasetname != null)
                {
                    result.DataSetName = datasetname.Value;
                }
            }

            i = 0; // HACK - This is a bad way to make our stubs with "_{0}" names load sucessfully.  It should look at the schema to get the appropriate name...
            foreach (var tSchema in tableSchemas)
            {
                var table = DataTableFromSchema(tSchema);
                result.Tables.Add(table);

                // Converters are resolved once per column and indexed by Ordinal, so the per-row
                // loops avoid reflection lookups; only Object-typed columns get a constructor or
                // Parse method, and a string constructor takes priority over Parse.
                var columnTypeCodes = new TypeCode[table.Columns.Count];
                var typeConstructors = new ConstructorInfo[table.Columns.Count];
                var typeParseMethods = new MethodInfo[table.Columns.Count];

                // Maps both ColumnName and the schema name kept as Alias to the column, so data
                // may use either. Dictionary.Add throws ArgumentException if an alias equals
                // another column's name or another alias.
                var allFields = new Dictionary<string, DataColumn>(); // currently includes aliases

                foreach (DataColumn dataColumn in table.Columns)
                {
                    var typeCode = Type.GetTypeCode(dataColumn.DataType);
                    columnTypeCodes[dataColumn.Ordinal] = typeCode;
                    if (typeCode == TypeCode.Object)
                    {
                        var stringConstructor = dataColumn.DataType.GetConstructor(new[] { typeof(string) });
                        if (stringConstructor != null)
                        {
                            typeConstructors[dataColumn.Ordinal] = stringConstructor;
                        }
                        else
                        {
                            var parse = dataColumn.DataType.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
                            if (parse != null)
                            {
                                typeParseMethods[dataColumn.Ordinal] = parse;
                            }
                        }
                    }
                    allFields.Add(dataColumn.ColumnName, dataColumn);
                    if (dataColumn.ExtendedProperties.ContainsKey("Alias"))
                    {
                        allFields.Add((string)dataColumn.ExtendedProperties["Alias"], dataColumn);
                    }
                }
                // BeginLoadData suspends notifications, index maintenance and constraint checks
                // until EndLoadData, which checks them again and can throw if loaded rows break a
                // constraint.
                table.BeginLoadData();

                // Rows are matched by the schema name attribute, which may differ from the
                // DataTable's TableName when a fullname attribute is present.
                var tablename = GetTableName(tSchema);

                // With an external schema the container is expected to be named "DS_" plus the
                // table name, e.g. table "Orders" gives "DS_Orders". DataSetName is overwritten
                // for each table, so the last table's name remains. With an embedded schema the
                // data set element's name is used for every table.
                var datasetName = schema == null ? "DS_" + tablename : result.DataSetName;

                if (schema == null)
                {
                    // no existing schema, built it, HACK use dataset name
                    result.DataSetName = datasetName;
                }

                // load data including all child elements
                var xTable = xElement.Element(xsElderenDataClass + datasetName);
                // Container lookup order is the data class namespace, then no namespace, then the
                // reporting namespace; the first match wins. A table with no container is left
                // empty.
                if (xTable == null)
                {
                    // without namespace - the "new" way
                    xTable = xElement.Element(datasetName);
                }
                if (xTable == null)
                {
                    // with reporting namespace
                    xTable = xElement.Element(xsElderenReportingData + datasetName);
                }

                if (xTable != null)
                {
                    // Row elements must share the container's namespace and have the table name as
                    // their local name; other children are ignored.
                    var tableNamespace = xTable.Name.Namespace;
                    foreach (var rEle in xTable.Elements(tableNamespace + tablename))
                    {
                        // NewRow fills each cell with the column's DefaultValue, so any cell that
                        // is not set, or whose text fails to convert, keeps that value.
                        var row = table.NewRow();

                        // load attributes
                        foreach (var att in rEle.Attributes())
                        {
                            // Attributes are matched by local name only; an unknown name logs a
                            // warning and is skipped.
                            var column = allFields.ContainsKey(att.Name.LocalName) ? allFields[att.Name.LocalName] : null;
                            if (column == null)
                            {
                                Logger.Warning("Unable to locate column {0} for DataTable {1}", att.Name.LocalName, table.TableName);
                                continue;
                            }
                            try
                            {
                                object convertedObject;
                                var constructor = typeConstructors[column.Ordinal];
                                var parseMethod = typeParseMethods[column.Ordinal];

                                // Constructor and Parse failures are swallowed, and when
                                // TryConvertValue returns false nothing is set, so bad text leaves
                                // the default in place rather than failing the load.
                                if (constructor != null)
                                {
                                    try
                                    {
                                        row[column.Ordinal] = constructor.Invoke(new[] { att.Value });
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                else if (parseMethod != null)
                                {
                                    try
                                    {
                                        row[column.Ordinal] = parseMethod.Invoke(null, new[] { att.Value });
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                else if (TryConvertValue(att.Value, column.DataType, columnTypeCodes[column.Ordinal], out convertedObject))
                                {
                                    row[column.Ordinal] = convertedObject;
                                }
                            }
                            catch
                            {
                            }
                        }
                        // load elements
                        foreach (var colEle in rEle.Elements())
                        {
                            // Child elements use their concatenated text value. They go only
                            // through TryConvertValue, so for Object-typed columns the constructor
                            // from GetStringConstructorInfo is used and a Parse method is never
                            // tried.
                            var column = allFields.ContainsKey(colEle.Name.LocalName) ? allFields[colEle.Name.LocalName] : null;
                            if (column == null)
                            {
                                Logger.Warning("Unable to locate column {0} for DataTable {1}", colEle.Name.LocalName, table.TableName);
                                continue;
                            }
                            try
                            {
                                object convertedObject;
                                if (TryConvertValue(colEle.Value, column.DataType, columnTypeCodes[column.Ordinal], out convertedObject))
                                {
                                    row[column.Ordinal] = convertedObject;
                                }
                            }
                            catch
                            {
                            }
                        }
                        // Every row element adds a row, even when none of its values could be
                        // matched or converted.
                        table.Rows.Add(row);
                    }

                    i++;
                }
                table.EndLoadData();
            }

            // add relationships
            if (schema != null)
            {
                // Only keyref constraints of the embedded schema become relations; each keyref's
                // refer attribute names an xs:unique that supplies the parent columns.
                var foreignKeySchemas = GetForeignKeySchemas(schema);
                foreach (var fkSchema in foreignKeySchemas)
                {
                    // The first three characters of the selector xpath and any namespace prefix
                    // are dropped, and the rest is used as the table name. For example, ".//Orders" gives "Orders".
                    var keyselector = fkSchema.Element(xsNS + "selector").Attribute("xpath").Value.Substring(3);
                    // Everything up to the first ':' is dropped, so ".//mstns:Orders" becomes
                    // "mstns:Orders" and then "Orders"; with no colon, IndexOf returns -1 and the
                    // whole string stays.
                    keyselector = keyselector.Substring(keyselector.IndexOf(':') + 1);

                    var childColumns = new List<DataColumn>();
                    foreach (var field in GetKeyFieldSchemas(fkSchema))
                    {
                        // Field xpath values are used verbatim as column names, so the indexer
                        // returns null for a field such as "@Id" or for a name that is not a
                        // ColumnName.
                        childColumns.Add(result.Tables[keyselector].Columns[field.Attribute("xpath").Value]);
                    }
                    // locate the refered table
                    var primaryKeySchema = GetPrimaryKeySchema(schema, fkSchema.Attribute("refer").Value);
                    {
                        // The referenced xs:unique is found by name through Single, which throws
                        // if no unique or more than one has that name. Its selector is trimmed the
                        // same way to get the parent table.
                        var keyselector2 = primaryKeySchema.Element(xsNS + "selector").Attribute("xpath").Value.Substring(3);
                        keyselector2 = keyselector2.Substring(keyselector2.IndexOf(':') + 1);

                        var parentColumns = new List<DataColumn>();
                        foreach (var field in GetKeyFieldSchemas(primaryKeySchema))
                        {
                            parentColumns.Add(result.Tables[keyselector2].Columns[field.Attribute("xpath").Value]);
                        }
                        // This DataRelation constructor also creates constraints, so adding it
                        // puts a UniqueConstraint on the parent columns and a ForeignKeyConstraint
                        // on the child columns; existing rows that violate them can make
                        // Relations.Add throw.
                        var relation = new DataRelation(fkSchema.Attribute("name").Value, parentColumns.ToArray(), childColumns.ToArray());
                        result.Relations.Add(relation);
                    }
                }

                // might need to do something like this to handle relationship schemas...
                var relationShips = GetRelationshipSchemas((XElement)xElement.FirstNode.NextNode);
                if (relationShips != null)
                {
                    foreach (var relationShip in relationShips)
                    {
                        // Keys are space-separated column names paired by position, e.g. childkey
                        // "OrderId LineNo" with parentkey "Id Line" pairs OrderId with Id and
                        // LineNo with Line.
                        var childtable = relationShip.Attribute(msdataNS + "child").Value;
                        var childColumns = new List<DataColumn>();
                        var childkeys = relationShip.Attribute(msdataNS + "childkey").Value.Split(' ');
                        for (i = 0; i < childkeys.Length; i++)
                        {
                            childColumns.Add(result.Tables[childtable].Columns[childkeys[i]]);
                        }

                        var parenttable = relationShip.Attribute(msdataNS + "parent").Value;
                        var parentColumns = new List<DataColumn>();
                        var parentkeys = relationShip.Attribute(msdataNS + "parentkey").Value.Split(' ');
                        for (i = 0; i < parentkeys.Length; i++)
                        {
                            parentColumns.Add(result.Tables[parenttable].Columns[parentkeys[i]]);
                        }
                        var relation = new DataRelation(relationShip.Attribute("name").Value, parentColumns.ToArray(), childColumns.ToArray());
                        result.Relations.Add(relation);
                    }
                }
            }


            // AcceptChanges marks all loaded rows Unchanged, so the result reports no pending
            // changes until it is edited.
            result.AcceptChanges();

            // Workaround - for weird issue where dataset reader breaks on table names with : in the name
            foreach (DataTable dataTable in result.Tables)
            {
                foreach (DataColumn dataColumn in dataTable.Columns)
                {
                    // Where Caption reads null, it is replaced by the column name passed through
                    // XmlConvert.DecodeName, which reverses _xHHHH_ escapes in XML names.
                    if (dataColumn.Caption == null)
                    {
                        dataColumn.Caption = XmlConvert.DecodeName(dataColumn.ColumnName);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the name of the xs:element at zero-based position columnPosition among all
        /// descendants, nested ones included; e.g. position 2 is the third such element. Returns
        /// null when there are fewer.
        /// </summary>
        private static string GetColumnName(XElement schema, int columnPosition)
        {
            var eFields = schema.Descendants(xsNS + "element").Select(Element => Element);
            int i = 0;
            foreach (var field in eFields)
            {
                if (i == columnPosition)
                {
                    return field.Attribute("name").Value;
                }
                i++;
            }
            return null;
        }

        /// <summary>
        /// Searches descendant xs:element and xs:attribute nodes by name. Each candidate must have
        /// a name attribute or the filter throws, and two matches make Single throw.
        /// </summary>
        internal static XElement GetColumnSchema(XElement tableSchema, string columnName)
        {
            var fields = tableSchema.Descendants().Where(Element => (Element.Name == (xsNS + "element")
                                                                     || Element.Name == (xsNS + "attribute"))
                                                                     && (Element.Attribute("name").Value == columnName));
            if (fields.Count() == 0)
            {
                return null;
            }
            return fields.Single();
        }

        /// <summary>
        /// A lazy query in document order that includes nested declarations; DataTableFromSchema
        /// copies it into a list before use.
        /// </summary>
        internal static IEnumerable<XElement> GetColumnSchemas(XElement tableSchema)
        {
            return tableSchema.Descendants().Where(Element => (Element.Name == (xsNS + "element")
                                                         || Element.Name == (xsNS + "attribute")));
        }


        /// <summary>
        /// Only direct xs:field children of the key are returned.
        /// </summary>
        private static IEnumerable<XElement> GetKeyFieldSchemas(XElement keySchema)
        {
            return keySchema.Elements(xsNS + "field");
        }

        /// <summary>
        /// Finds keyref constraints anywhere below the given node.
        /// </summary>
        private static IEnumerable<XElement> GetForeignKeySchemas(XElement _schema)
        {
            if (_schema == null) { throw new InvalidOperationException("Schema is missing"); }

            return _schema.Descendants(xsNS + "keyref").Select(Element => Element);
        }
        /// <summary>
        /// Each xs:unique found must carry msdata:PrimaryKey, because its Value is read directly;
        /// the first one equal to "true" is returned, or null.
        /// </summary>
        private static XElement GetPrimaryKeySchema(XElement _schema)
        {
            if (_schema == null) { throw new InvalidOperationException("Schema is missing"); }

            return _schema.Descendants(xsNS + "unique").Where(Element => Element.Attribute(msdataNS + "PrimaryKey").Value == "true").FirstOrDefault();
        }
        private static XElement GetPrimaryKeySchema(XElement _schema, string keyName)
        {
            if (_schema == null) { throw new InvalidOperationException("Schema is missing"); }

            return _schema.Descendants(xsNS + "unique").Where(Element => Element.Attribute("name").Value == keyName).Single();
        }
        /// <summary>
        /// Matches an xs:unique whose single selector xpath is exactly ".//mstns:" plus the table
        /// name, e.g. ".//mstns:Orders" for "Orders". Other prefixes or forms do not match, and
        /// null is returned when none does.
        /// </summary>
        private static XElement GetPrimaryKeySchemaViaSelector(XElement _schema, string tableName)
        {
            if (_schema == null) { throw new InvalidOperationException("Schema is missing"); }

            return _schema.Descendants(xsNS + "unique").Where
                (uniqueEle => (uniqueEle.Elements(xsNS + "selector").FirstOrDefault() != null
                                && uniqueEle.Elements(xsNS + "selector").Single().Attribute("xpath") != null
                                && uniqueEle.Elements(xsNS + "selector").Single().Attribute("xpath").Value == (".//mstns:" + tableName))).FirstOrDefault();
        }

        /// <summary>
        /// Returns null for a null node or for one whose local name is not annotation; otherwise
        /// returns its msdata:Relationship descendants.
        /// </summary>
        private static IEnumerable<XElement> GetRelationshipSchemas(XElement annotation)
        {
            if (annotation == null) { return null; }

            if (annotation.Name.LocalName == "annotation")
            {
                return annotation.Descendants(msdataNS + "Relationship").Select(Element => Element);
            }
            return null;
        }

        /// <summary>
        /// The string converts to an XName with no namespace, so only unqualified row elements
        /// match.
        /// </summary>
        private static IEnumerable<XElement> GetRows(XElement data, string tableName)
        {
            return data.Elements().Where(Element => Element.Name == tableName);
        }
        /// <summary>
        /// Position 0 matches elements named "_0", and position 12 matches "_12".
        /// </summary>
        private static IEnumerable<XElement> GetRows(XElement data, int tablePosition)
        {
            return data.Elements().Where(Element => Element.Name == "_" + tablePosition.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Returns an empty string, never null, when the schema element has no name attribute;
        /// GetTableFullName does the same for fullname.
        /// </summary>
        internal static string GetTableName(XElement tableSchema)
        {
            XAttribute tableNameAtt = tableSchema.Attribute("name");
            if (tableNameAtt == null)
            {
                return string.Empty;
            }
            return tableNameAtt.Value;
        }
        internal static string GetTableFullName(XElement tableSchema)
        {
            XAttribute tableFullNameAtt = tableSchema.Attribute("fullname");
            if (tableFullNameAtt == null)
            {
                return string.Empty;
            }
            return tableFullNameAtt.Value;
        }
        /// <summary>
        /// More than one matching element makes Single throw; none returns null.
        /// </summary>
        internal static XElement GetTableSchema(XElement _schema, string tableName)
        {
            if (string.IsNullOrEmpty(tableName)) { throw new ArgumentNullException("tableName"); }
            if (_schema == null) { throw new InvalidOperationException("Schema is missing"); }

            var results = _schema.Descendants(xsNS + "element").Where
                              (Element =>
                               {
                                   // An element counts as a table when it has neither a type nor
                                   // an inline simple type, and is not the data set element.
                                   if ((Element.Attribute("type") == null && Element.Element(xsNS + "simpleType") == null) && Element.Attribute(msdataNS + "IsDataSet") == null)
                                   {
                                       return Element.Attribute("name").Value == tableName;
                                   }
                                   return false;
                               });


            if (results.Count() > 0)
            {
                return results.Single();
            }
            return null;
        }
        /// <summary>
        /// The query is lazy and runs again on each enumeration.
        /// </summary>
        internal static IEnumerable<XElement> GetTableSchemas(XElement _schema)
        {
            if (_schema == null) { throw new InvalidOperationException("Schema is missing"); }

            // Tables are the xs:element descendants with no type attribute or inline simple type,
            // other than the data set element. Nested elements are included, in document order.
            return _schema.Descendants(xsNS + "element").Where(Element => Element.Attribute("type") == null && Element.Element(xsNS + "simpleType") == null && Element.Attribute(msdataNS + "IsDataSet") == null);
        }

        /// <summary>
        /// Builds one DataColumn from an xs:element or xs:attribute. The type comes from the type
        /// attribute, or from an inline restriction base, which also supplies maxLength; absent or
        /// unresolvable types fall back to String. msdata:columnName overrides the column name, and
        /// the schema name is kept as the Alias extended property.
        /// </summary>
        private static DataColumn DataColumnFromSchema(XElement _colSchema)
        {
            var attName = _colSchema.Attribute("name");
            var attColumnName = _colSchema.Attribute(msdataNS + "columnName");
            var attDataType = _colSchema.Attribute("type");
            var attRestrictions = _colSchema.Descendants(xsNS + "restriction").FirstOrDefault();
            var attDataColumnCaption = _colSchema.Attribute(msdataNS + "Caption");
            var attDataColumnDataType = _colSchema.Attribute(msdataNS + "DataType");
            var attDataColumnMinOccurs = _colSchema.Attribute("minOccurs");
            var attDefaultValue = _colSchema.Attribute("default");

            XElement attMaxLength = null;
            XAttribute attMaxLengthValue = null;

            // maxLength is read only when there is an inline restriction and no type attribute, so
            // a column with a type attribute never gets MaxLength set.
            if (attDataType == null && attRestrictions != null)
            {
                attDataType = attRestrictions.Attribute("base");

                attMaxLength = attRestrictions.Descendants(xsNS + "maxLength").FirstOrDefault();
                if (attMaxLength != null)
                {
                    attMaxLengthValue = attMaxLength.Attribute("value");
                }
            }

            Type ns;
            DataColumn column;

            if (attDataType == null)
            {
                ns = typeof(string);
            }
            else
            {
                // really dumb, should just use qualified name
                var ns_fullName = attDataType.Value.Split(':');
                // Two parts are a prefix and a local name resolved through the element's in-scope
                // prefixes, e.g. "xs:int". Three parts, as in "a:b:int", take "a:b" as the
                // namespace text and "int" as the local name. Anything else becomes String. An
                // unknown prefix makes GetNamespaceOfPrefix return null, which throws here.
                if (ns_fullName.Length == 2)
                {
                    if (!XmlDictionaryGlobals.TryGetIntrinsicType(new XmlQualifiedName(ns_fullName[1], _colSchema.GetNamespaceOfPrefix(ns_fullName[0]).NamespaceName), out ns))
                    {
                        ns = typeof(string);
                    }
                }
                else if (ns_fullName.Length == 3)
                {
                    if (!XmlDictionaryGlobals.TryGetIntrinsicType(new XmlQualifiedName(ns_fullName[2], ns_fullName[0] + ":" + ns_fullName[1]), out ns))
                    {
                        ns = typeof(string);
                    }
                }
                else
                {
                    ns = typeof(string);
                }
            }

            // HACK - "Guid" shouldnt be specified in a DataType yet its been shipping for a while...
            if (attDataColumnDataType != null && attDataColumnDataType.Value.Contains("Guid"))
            {
                // Any msdata:DataType text containing "Guid" overrides the type resolved above.
                ns = typeof(Guid);
            }

            column = new DataColumn
                (
                 // handle cases of column namespacing awkwardness, should be handled better than this hacky shit...
                 attColumnName != null ? attColumnName.Value : attName.Value, ns
                );
            
            // DataSetFromXml and the primary key lookup match data and key fields against both
            // ColumnName and this Alias.
            if (attColumnName != null)
            {
                column.ExtendedProperties["Alias"] = attName.Value;
            }

            if (_colSchema.Name.LocalName == "element")
            {
                column.ColumnMapping = MappingType.Element;
            }
            else
            {
                column.ColumnMapping = MappingType.Attribute;
            }

            if (attDataColumnCaption != null)
            {
                column.Caption = attDataColumnCaption.Value;
            }

            if (attDataColumnMinOccurs != null)
            {
                // minOccurs "0" allows nulls and any other value forbids them; without minOccurs,
                // AllowDBNull keeps its default of true.
                column.AllowDBNull = attDataColumnMinOccurs.Value == "0";
            }

            // not sure if this should be text or something else
            // was getting some wierd validation error about EXPO_CLASS, we should be trying to map out the schema & element type before getting here...
            object objDefaultValue;
            // A default that fails to convert is ignored, but for Object-typed columns a throwing
            // string constructor propagates out of this method.
            if (attDefaultValue != null && TryConvertValue(attDefaultValue.Value, column.DataType, out objDefaultValue))
            {
                column.DefaultValue = objDefaultValue; // see if it converts to the apropriate datatype...
            }

            int iMaxLength;
            // maxLength text that is not an integer is ignored.
            if (attMaxLengthValue != null && int.TryParse(attMaxLengthValue.Value, out iMaxLength))
            {
                column.MaxLength = iMaxLength;
            }
            return column;
        }
        /// <summary>
        /// Creates an empty DataTable from a table element, or from the first table of a whole
        /// xs:schema, with columns ordered and the primary key applied; the caller loads the rows.
        /// </summary>
        private static DataTable DataTableFromSchema(XElement schema)
        {
            if (schema == null)
            {
                throw new ArgumentNullException("schema");
            }

            var dataTable = new DataTable();
            if (schema.Name == XName.Get("schema", XmlDictionaryGlobals.SchemaNamespace.Value))
            {
                schema = GetTableSchemas(schema).First();
            }

            var attName = schema.Attribute("name");
            var attFullName = schema.Attribute("fullname");

            // The xs:unique constraints are searched three levels up, which in the usual layout
            // (data set element, complexType, choice or sequence, table element) is the data set
            // element. This needs at least three ancestors and a name attribute.
            var primaryKeySchema = GetPrimaryKeySchemaViaSelector(schema.Parent.Parent.Parent, attName.Value);

            // The fullname attribute takes priority over name.
            dataTable.TableName = attFullName == null ? attName.Value : attFullName.Value;

            // BeginInit defers the primary key setup until EndInit.
            dataTable.BeginInit();

            // columns...
            var nullOrdinalDefinedColumns = new List<DataColumn>();
            // Columns with a parseable msdata:Ordinal come first, sorted by that value, then the
            // rest in schema order; e.g. ordinals 2 and 0 plus one column without an ordinal give
            // 0, 2, then the unnumbered one. Gaps and duplicates are not checked, and List.Sort
            // does not keep the order of equal ordinals.
            var columnSchemas = new List<XElement>(GetColumnSchemas(schema));
            var ordinalDefinedColumns = new List<Tuple<int, DataColumn>>();
            foreach (var columnSchema in columnSchemas)
            {
                var column = DataColumnFromSchema(columnSchema);

                var attOrdinal = columnSchema.Attribute(msdataNS + "Ordinal");
                int ordinal = -1;
                if (attOrdinal != null && int.TryParse(attOrdinal.Value, out ordinal))
                {
                    ordinalDefinedColumns.Add(new Tuple<int, DataColumn>(ordinal, column));
                }
                else
                {
                    nullOrdinalDefinedColumns.Add(column);
                }
            }

            ordinalDefinedColumns.Sort((t1, t2) => t1.Item1.CompareTo(t2.Item1));
            foreach (var ordinalColumn in ordinalDefinedColumns.Select(t => t.Item2))
            {
                dataTable.Columns.Add(ordinalColumn);
            }

            foreach (var column in nullOrdinalDefinedColumns)
            {
                dataTable.Columns.Add(column);
            }

            //HandlePrimaryKeys
            if (primaryKeySchema != null)
            {
                var keyFields = new List<DataColumn>();
                foreach (var fieldEle in primaryKeySchema.Descendants(xsNS + "field").Where(fieldEle => fieldEle.Attribute("xpath") != null))
                {
                    var value = fieldEle.Attribute("xpath").Value;
                    // Attribute-form key fields like "@Id" are reduced to "Id". A field names a column
                    // by its schema name (the Alias) or its ColumnName, and is looked up among the
                    // columns built above.
                    // Fields naming no column are skipped, so the key may end up with fewer columns
                    // or none.
                    if (value.StartsWith("@"))
                    { value = value.Substring(1); }

                    var keyColumn = ordinalDefinedColumns.Select(t => t.Item2).Concat(nullOrdinalDefinedColumns).FirstOrDefault(c => c.ColumnName == value || value.Equals(c.ExtendedProperties["Alias"]));
                    if (keyColumn != null)
                    {
                        keyFields.Add(keyColumn);
                    }
                }
                // The key is set even when no field matched, which gives an empty key.
                dataTable.PrimaryKey = keyFields.ToArray();
            }

            dataTable.EndInit();

            return dataTable;
        }
    }
}
