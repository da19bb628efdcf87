/*
 * Serializes a DataSet or a DataTable schema to compact XML. Short strings and non-string columns
 * become attributes, while longer or unbounded strings become elements. Column names are replaced
 * by generated ones: c0, c1 and so on for regular columns, and s0, s1 and so on for names starting
 * with '_'. RenderDataSet renames tables and columns in place, writes data through DataSet.GetXml,
 * then restores the names. The schema writers compute the same short names into a dictionary
 * instead of renaming, so schema and data agree.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.IO;
using System.Linq;
using Elderen.Extensions;
using Elderen.Serialization;

namespace Elderen.Data
{
    public static class DataSetXmlWriter
    {
        internal static void SchemaTree(XmlWriter xd, DataTable dt)
        {
        }
        internal static void WriteSchemaRoot(XmlWriter xd, DataTable ds)
        {
        }


        /// <summary>
        /// Maps each column to an attribute or an element and, when renaming, replaces column names
        /// with short ones ("c" for regular columns, "s" for system columns marked with '_'),
        /// keeping the original name in the caption.
        /// </summary>
        private static void AdjustDataTableForSerialization(DataTable dt, bool RenameColumns, bool hideSystemCols, out int sysColumnCount)
        {
            sysColumnCount = 0;
            foreach (DataColumn dc in dt.Columns)
            {
                // Strings with a MaxLength from 1 to 256 become attributes, every other string
                // becomes an element, and any non-string type becomes an attribute.
                if (dc.DataType == typeof(string))
                {
                    if (dc.MaxLength <= 256 && dc.MaxLength > 0)
                    {
                        dc.ColumnMapping = MappingType.Attribute;
                    }
                    else if (dc.MaxLength == -1)
                    {
                        dc.ColumnMapping = MappingType.Element;
                    }
                    else
                    {
                        dc.ColumnMapping = MappingType.Element;
                    }
                }
                else
                {
                    dc.ColumnMapping = MappingType.Attribute;
                }
                if (RenameColumns)
                {
                    // The caller's caption is saved in an extended property, and the real column
                    // name moves into Caption. AdjustDataTableColumnNamesBack relies on both to
                    // undo the rename.
                    dc.ExtendedProperties["OriginalCaption"] = dc.Caption;
                    dc.Caption = dc.ColumnName;
                    if (!dc.ColumnName.StartsWith("_"))
                    {
                        // Regular columns are numbered by ordinal minus the system columns seen so
                        // far. For columns Id, _Row, Name, the names become c0, s0, c1.
                        dc.ColumnName = string.Format("c{0}", dc.Ordinal - sysColumnCount);

                    }
                    else
                    {
                        dc.ColumnName = string.Format("s{0}", sysColumnCount++);
                        if (hideSystemCols)
                        {
                            // Hidden columns are left out of GetXml output.
                            dc.ColumnMapping = MappingType.Hidden;
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Applies the same attribute/element mapping as AdjustDataTableForSerialization but keeps
        /// the column names. Instead it records, per ordinal, the short name that column would get,
        /// using the same numbering. It never hides system columns, which matches RenderDataSet
        /// keeping them visible whenever a schema is rendered.
        /// </summary>
        private static void AdjustDataTableColumnMappings(DataTable dt, out Dictionary<int, string> dctColumnName, out int sysColumnCount)
        {

            sysColumnCount = 0;
            dctColumnName = new Dictionary<int, string>();
            foreach (DataColumn dc in dt.Columns)
            {

                if (dc.DataType == typeof(string))
                {
                    if (dc.MaxLength <= 256 && dc.MaxLength > 0)
                    {
                        dc.ColumnMapping = MappingType.Attribute;
                    }
                    else if (dc.MaxLength == -1)
                    {
                        dc.ColumnMapping = MappingType.Element;
                    }
                    else
                    {
                        dc.ColumnMapping = MappingType.Element;
                    }
                }
                else
                {
                    dc.ColumnMapping = MappingType.Attribute;
                }
                if (!dc.ColumnName.StartsWith("_"))
                {
                    dctColumnName[dc.Ordinal] = string.Format("c{0}", dc.Ordinal - sysColumnCount);

                }
                else
                {
                    dctColumnName[dc.Ordinal] = string.Format("s{0}", sysColumnCount++);

                }


            }
        }
        /// <summary>
        /// Undoes the renaming: Caption holds the real column name, and the extended property holds
        /// the caller's caption. It assumes every column with a caption was renamed with
        /// RenameColumns true, as RenderDataSet does.
        /// </summary>
        private static void AdjustDataTableColumnNamesBack(DataTable dt)
        {
            foreach (DataColumn dc in dt.Columns)
            {
                if (!string.IsNullOrEmpty(dc.Caption))
                {
                    dc.ColumnName = dc.Caption;
                    dc.Caption = (string)dc.ExtendedProperties["OriginalCaption"];
                    dc.ExtendedProperties.Remove("OriginalCaption");
                }
            }
        }

        /// <summary>
        /// Writes the attributes of one xs:element or xs:attribute declaration. The declaration is
        /// named with colNameOverride when given, and the real column name is kept in
        /// msdata:columnName.
        /// </summary>
        private static void AddColumnProperties(XmlWriter xw, DataColumn col, string colNameOverride = null)
        {
            xw.WriteAttributeString("name", (!string.IsNullOrEmpty(colNameOverride)?colNameOverride:col.ColumnName));

            if (col.Caption != null)
            {
                xw.WriteAttributeString("columnName", XmlDictionaryGlobals.MicrosoftDataNamespace.Value, col.ColumnName);
            }
            XmlQualifiedName qname;
            Type colType = col.DataType;
            // For an intrinsic type, the namespace is swapped for the writer's in-scope prefix so
            // that ToString yields prefix:name rather than the URI. Unmapped types fall back to
            // xs:string.
            if (XmlDictionaryGlobals.TryGetIntrinsicQualifiedName(colType, out qname))
            {
                string prefix = xw.LookupPrefix(qname.Namespace);
                if (!string.IsNullOrEmpty(prefix))
                {
                    qname = new XmlQualifiedName(qname.Name, prefix);
                }
            }
            else
            {
                qname = new XmlQualifiedName("string","xs");

            }
            // Bounded strings get their type from the simpleType restriction written at the end
            // instead. The type attribute is written only for non-strings and for strings with
            // MaxLength -1.
            if (colType != typeof(string) || col.MaxLength == -1)
            {
                xw.WriteAttributeString("type", qname.ToString());
            }


            // Nullable element columns get minOccurs=0, and non-nullable attribute columns get
            // use=required, because XSD attributes are optional by default.
            if (col.ColumnMapping == MappingType.Element)
            {
                if (col.AllowDBNull)
                {
                    xw.WriteAttributeString("minOccurs", "0");
                }
            }
            else if (!col.AllowDBNull)
            {
                xw.WriteAttributeString("use", "required");
            }
            if (col.ReadOnly)
            {
                xw.WriteAttributeString("msdata", "ReadOnly", XmlDictionaryGlobals.MicrosoftDataNamespace.Value, "true");
            }
            if (col.Caption != col.ColumnName)
            {
                xw.WriteAttributeString("msdata", "Caption", XmlDictionaryGlobals.MicrosoftDataNamespace.Value, col.Caption);
            }
            xw.WriteAttributeString("msdata", "Ordinal", XmlDictionaryGlobals.MicrosoftDataNamespace.Value, col.Ordinal.ToString());
            // For example, a string column with MaxLength 50 gets a restriction on its type with a
            // maxLength value of 50.
            if (colType == typeof(string) && col.MaxLength != -1)
            {
                xw.WriteStartElement("simpleType", XmlDictionaryGlobals.SchemaNamespace.Value);
                xw.WriteStartElement("restriction", XmlDictionaryGlobals.SchemaNamespace.Value);
                xw.WriteAttributeString("base", qname.ToString());
                xw.WriteStartElement("maxLength", XmlDictionaryGlobals.SchemaNamespace.Value);
                xw.WriteAttributeString("value", col.MaxLength.ToString());
                xw.WriteEndElement();
                xw.WriteEndElement();
                xw.WriteEndElement();
            }
        }
        /// <summary>
        /// Builds a standalone schema fragment for one table. The xs:schema root is parsed first so
        /// the writer can resolve the xs and msdata prefixes. The table is wrapped in a
        /// DS_&lt;TableName&gt; element flagged IsDataSet; for example, Orders gives DS_Orders. The
        /// result is that wrapper, the first child of the schema root.
        /// </summary>
        public static XElement RenderDataTableSchemaElement(this DataTable dt)
        {
            XDocument schemaDocument = XDocument.Parse("<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' xmlns:msdata='urn:schemas-microsoft-com:xml-msdata' xmlns:msdatatypes='http://schemas.microsoft.com/2003/10/Serialization/' xmlns:sqltypes='http://schemas.microsoft.com/sqlserver/2004/sqltypes' />");
            using (XmlWriter xw = schemaDocument.Root.CreateWriter())
            {
                xw.WriteStartElement("element", XmlDictionaryGlobals.SchemaNamespace.Value);
                xw.WriteAttributeString("name", "DS_" + dt.TableName);
                xw.WriteAttributeString("msdata", "IsDataSet", XmlDictionaryGlobals.MicrosoftDataNamespace.Value, "true");

                xw.WriteStartElement("complexType", XmlDictionaryGlobals.SchemaNamespace.Value);
                xw.WriteStartElement("choice", XmlDictionaryGlobals.SchemaNamespace.Value);
                xw.WriteAttributeString("minOccurs", "0");
                xw.WriteAttributeString("maxOccurs", "unbounded");

                Dictionary<int, string> colMappings;
                int sysColumnCount;
                // This also resets each column's ColumnMapping, so dt itself is changed by the
                // call.
                AdjustDataTableColumnMappings(dt, out colMappings, out sysColumnCount);

                RenderDataTableSchema(dt, xw, colMappings, false);

                xw.WriteEndElement();
                xw.WriteEndElement();
                // The key constraint must follow the closed complexType inside the wrapper
                // element.
                RenderDataTablePrimaryKey(dt, xw, colMappings);
                xw.WriteEndElement();
                xw.Flush();
                xw.Close();
            }
            return schemaDocument.Root.Elements().First();
        }

        /// <summary>
        /// Writes one table's xs:element. Element-mapped columns go in an xs:sequence, attribute
        /// columns are declared after it, and hidden columns are skipped. colMappings needs an
        /// entry for every such column's ordinal, or the lookup throws KeyNotFoundException.
        /// </summary>
        public static void RenderDataTableSchema(this DataTable dt, XmlWriter xw, Dictionary<int, string> colMappings, bool includeSchemaNamespaces = false)
        {
            xw.WriteStartElement("element", XmlDictionaryGlobals.SchemaNamespace.Value);
            if (includeSchemaNamespaces)
            {
                xw.WriteXmlnsAttribute("i", XmlDictionaryGlobals.SchemaInstanceNamespace.Value, true);
                xw.WriteXmlnsAttribute("msdatatypes", XmlDictionaryGlobals.SerializationNamespace.Value, true);
                xw.WriteXmlnsAttribute("msdata", XmlDictionaryGlobals.MicrosoftDataNamespace.Value, true);
                xw.WriteXmlnsAttribute("sqltypes", XmlDictionaryGlobals.SqlServerNamespace.Value, true);
            }
            // Only the part after the last dot names the element, matching the short name
            // RenderDataSet gives the table. For example, "dbo.Orders" gives the name Orders and
            // the fullname dbo.Orders. A name without a dot is used whole.
            var qualifiedName = dt.TableName.Split('.');
            xw.WriteAttributeString("name", qualifiedName[qualifiedName.Length - 1]);
            xw.WriteAttributeString("fullname", dt.TableName);

            xw.WriteStartElement("complexType", XmlDictionaryGlobals.SchemaNamespace.Value);
            xw.WriteStartElement("sequence", XmlDictionaryGlobals.SchemaNamespace.Value);
            foreach (DataColumn dc in dt.Columns)
            {
                if (dc.ColumnMapping == MappingType.Element)
                {
                    xw.WriteStartElement("xs", "element", XmlDictionaryGlobals.SchemaNamespace.Value);
                    AddColumnProperties(xw, dc, colMappings[dc.Ordinal]);
                    xw.WriteEndElement();
                }
            }
            xw.WriteEndElement();

            foreach (DataColumn dc in dt.Columns)
            {
                if (dc.ColumnMapping == MappingType.Attribute)
                {
                    xw.WriteStartElement("xs", "attribute", XmlDictionaryGlobals.SchemaNamespace.Value);
                    AddColumnProperties(xw, dc, colMappings[dc.Ordinal]);
                    xw.WriteEndElement();
                }
            }
            xw.WriteEndElement();
            xw.WriteEndElement();
        }


        /// <summary>
        /// Emits an xs:unique named &lt;Name&gt;_PK that selects the table's rows, with one field
        /// per key column. Nothing is written for a table without a primary key.
        /// </summary>
        public static void   RenderDataTablePrimaryKey(this DataTable dt, XmlWriter xw,Dictionary<int,string> colMappings)
        {
            var qualifiedName = dt.TableName.Split('.');
            var m_Name = qualifiedName[qualifiedName.Length - 1];
            if ((dt.PrimaryKey != null) && (dt.PrimaryKey.Length != 0))
            {
                xw.WriteStartElement("xs", "unique", XmlDictionaryGlobals.SchemaNamespace.Value);
                xw.WriteAttributeString("name", $"{m_Name}_PK");
                xw.WriteAttributeString("msdata", "PrimaryKey", XmlDictionaryGlobals.MicrosoftDataNamespace.Value, "true");
                xw.WriteStartElement("xs", "selector", XmlDictionaryGlobals.SchemaNamespace.Value);
                xw.WriteAttributeString("xpath", ".//mstns:" + m_Name);
                xw.WriteEndElement();
                foreach (DataColumn col in dt.PrimaryKey)
                {
                    xw.WriteStartElement("xs", "field", XmlDictionaryGlobals.SchemaNamespace.Value);
                    if (col.ColumnMapping == MappingType.Attribute)
                    {
                        // Field paths use the short names, with @ for attributes, e.g. @c0 for an
                        // attribute column and c2 for an element column.
                        xw.WriteAttributeString("xpath", "@" + colMappings[col.Ordinal]);
                    }
                    else
                    {
                        xw.WriteAttributeString("xpath", colMappings[col.Ordinal]);
                    }
                    xw.WriteEndElement();
                }
                xw.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the dataset element whose choice lists every table. After closing choice and
        /// complexType, it adds each table's key constraint.
        /// </summary>
        private static void RenderDataSetSchema(DataSet ds, XmlWriter xw)
        {
            xw.WriteStartElement("element", XmlDictionaryGlobals.SchemaNamespace.Value);
            // EncodeLocalName escapes characters that are not valid in an XML name.
            xw.WriteAttributeString("name", XmlConvert.EncodeLocalName(ds.DataSetName));
            xw.WriteStartElement("complexType", XmlDictionaryGlobals.SchemaNamespace.Value);
            xw.WriteStartElement("choice", XmlDictionaryGlobals.SchemaNamespace.Value);
            xw.WriteAttributeString("minOccurs", "0");
            xw.WriteAttributeString("maxOccurs", "unbounded");
            // write tables
            List<Dictionary<int, string>> columnMappings = new List<Dictionary<int, string>>();
            for (int i = 0; i < ds.Tables.Count; i++)
            {
                Dictionary<int, string> colMappings;
                int sysColumnCount;
                AdjustDataTableColumnMappings(ds.Tables[i], out colMappings, out sysColumnCount);
                columnMappings.Add(colMappings);
                RenderDataTableSchema(ds.Tables[i], xw,colMappings, false);
            }
            xw.WriteEndElement();
            xw.WriteEndElement();
            for (int i = 0; i < ds.Tables.Count; i++)
            {
                RenderDataTablePrimaryKey(ds.Tables[i], xw, columnMappings[i]);
            }
            xw.WriteEndElement();
        }

        /// <summary>
        /// Writes a &lt;dataset&gt; element with namespace declarations, an optional xs:schema, and
        /// the table data as raw XML from GetXml.
        /// </summary>
        public static void RenderDataSet(this DataSet ds, XmlWriter xw, bool RenderSchema)
        {
            xw.WriteStartElement("dataset");
            xw.WriteXmlnsAttribute("i", XmlDictionaryGlobals.SchemaInstanceNamespace.Value, true);

            xw.WriteXmlnsAttribute("xs", XmlDictionaryGlobals.SchemaNamespace.Value, true);

            xw.WriteXmlnsAttribute("msdatatypes", XmlDictionaryGlobals.SerializationNamespace.Value, true);

            xw.WriteXmlnsAttribute("msdata", XmlDictionaryGlobals.MicrosoftDataNamespace.Value, true);

            xw.WriteXmlnsAttribute("sqltypes", XmlDictionaryGlobals.SqlServerNamespace.Value, true);



            if (RenderSchema)
            {
                xw.WriteStartElement("xs", "schema", XmlDictionaryGlobals.SchemaNamespace.Value);

                RenderDataSetSchema(ds, xw);

                xw.WriteEndElement();
            }



            // adjust all tables for serialization
            int colCount;
            // Maps each stripped short table name back to its full dotted name for restoring
            // afterwards. Tables are renamed because GetXml names row elements after TableName, so
            // short names must not collide.
            Dictionary<string, string> orgTableNames = new Dictionary<string, string>();

            foreach (DataTable dt in ds.Tables)
            {
                var qualifiedName = dt.TableName.Split('.');
                if (qualifiedName.Length>1)
                {
                    // sort out schema just in case
                    orgTableNames[qualifiedName[qualifiedName.Length - 1]] = dt.TableName;
                    dt.TableName = qualifiedName[qualifiedName.Length - 1];
                }


                // With a schema, system columns stay visible under s-names. Without one, they are
                // hidden and GetXml omits them.
                AdjustDataTableForSerialization(dt, true, !RenderSchema, out colCount);
            }
            // The GetXml text is written unescaped inside the dataset element. Renaming must
            // happen before this call and be undone after it.
            xw.WriteRaw(ds.GetXml());
            xw.WriteEndElement();
            // Restores column names, captions and the original dotted table names, leaving the
            // DataSet as it was before the call.
            foreach (DataTable dt in ds.Tables)
            {
                AdjustDataTableColumnNamesBack(dt);
                if (orgTableNames.ContainsKey(dt.TableName))
                {
                    dt.TableName = orgTableNames[dt.TableName];
                }
            }
        }
        /// <summary>
        /// Renders into a string and parses it back; closing the writer first completes the output.
        /// A null dataSet throws ArgumentNullException.
        /// </summary>
        public static XElement ToXElement(this DataSet dataSet, bool IncludeSchema)
        {
            if (dataSet == null) throw new ArgumentNullException("dataSet");
            StringWriter sw = new StringWriter();

            XmlWriter xw = XmlWriter.Create(sw);
            RenderDataSet(dataSet, xw, IncludeSchema);
            xw.Flush();
            xw.Close();
            return XElement.Parse(sw.ToString());
        }
        /// <summary>
        /// Works like ToXElement but loads the text into a new XmlDocument and returns its root
        /// element, which remains owned by that document.
        /// </summary>
        public static XmlElement ToXmlElement(this DataSet dataSet, bool IncludeSchema)
        {
            if (dataSet == null) throw new ArgumentNullException("dataSet");
            StringWriter sw = new StringWriter();
            XmlWriter xw = XmlWriter.Create(sw);
            RenderDataSet(dataSet, xw, IncludeSchema);
            xw.Flush();
            XmlDocument xd = new XmlDocument();
            xd.LoadXml(sw.ToString());
            return xd.DocumentElement;
        }
    }
}
