using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Data;
using System.Text;

namespace LanvaVan.Shared
{
	/// <summary>
	/// Exports a data table to a comma or tab separated text file.
	/// </summary>
	public class DataTableExporter
    {
        public enum ExportFormat
        {
            CSV,
            Excel
        };

        public DataTableExporter()
        {
        }

        /// <summary>
        /// nrOfSignificants is not used. An empty table throws instead of writing a header-only
        /// file.
        /// </summary>
        public void Export( System.Data.DataTable detailsTable, ExportFormat formatType, string fileName, int nrOfSignificants)
        {
            //Throw an exception, if this export for some reasons will not transfer any data. This is necessary to inform
            //the user, that something is wrong.
            if (detailsTable.Rows.Count == 0)
            {
                throw new Exception(Properties.Resources.NothingToExport);
            }

            //Create a copy of the Details Table.
            //This will be needed further below to convert column names
            DataTable tabDetails = detailsTable.Copy();

            /// Create some arrays to store Data
            /// First one is used to store the headers
            /// Second one is used to store the ID of a single table column.
            int i;
            //Set TableName to fit with later declared StyleSheet (see Export_with_XSLT_Windows function)
            tabDetails.TableName = "Values";
            /// Add every single column name to the screenfields array
            string[] screenfields = new string[tabDetails.Columns.Count];
            // screenfields holds the header text that is written out. strReplace holds the
            // generated element names that the stylesheet selects per row. Both are indexed by
            // column position.
            string[] strReplace = new string[tabDetails.Columns.Count];

            /// Replace a leading minus in column names with the Utils.Symbols.MinusChar character.
            
            /// Replace all column names in the datatable by a predifined column name
            /// This is necessary, because Excel can only handle 256 column means a character is the maximum column name size
            /// When you try it with a  column name having 257 character size, you will get a NullException, when reading in the excel file
            /// After you add a column to the data table datacolumn hashcode is available 
            for (i = 0; i < tabDetails.Columns.Count; i++)
            {
                /// replace single quotes, because they are not allowed for that file format
                screenfields[i] = tabDetails.Columns[i].ColumnName.Replace('\'', '`');
                /// replace minus in all column names, because of conversion problem
                if (screenfields[i].Length > 0 && screenfields[i][0] == '-')
                {
                    // This replaces every '-' in the name, not only the leading one. Example:
                    // "-a-b" becomes three MinusChar-separated parts.
                    screenfields[i] = screenfields[i].Replace('-', Utils.Symbols.MinusChar);
                }
                /// create a new column name, because exel file format has limitations of more than 256 characters
                tabDetails.Columns[i].ColumnName = "COL" + tabDetails.Columns[i].GetHashCode();
                /// Add the id to a array.
                strReplace[i] = tabDetails.Columns[i].ColumnName;
            }

            // An in memory dataset required by the XmlTransform
            DataSet dsExport = new DataSet("Export"); 
            // The DataSet name "Export" and the table name "Values" form the XML path
            // "Export/Values" that the stylesheet iterates over.
            dsExport.Tables.Add(tabDetails);

            Export_with_XSLT_Windows(dsExport, screenfields, strReplace, formatType, fileName);
        }

        /// <summary>
        /// Transforms the data set with a generated stylesheet and writes the result to the file.
        /// </summary>
        /// <param name="dsExport"></param>
        /// <param name="sHeaders"></param>
        /// <param name="sFields"></param>
        /// <param name="FormatType"></param>
        /// <param name="FileName"></param>
        protected void Export_with_XSLT_Windows(DataSet dsExport, string[] sHeaders, string[] sFields, DataTableExporter.ExportFormat FormatType, string FileName)
        {
            //Create a memory stream to store the formatstylesheet in it.
            MemoryStream stream = new MemoryStream(); 
            //Create a xmltextwriter to write the formatstylesheet into the memorystream
            XmlTextWriter xmlwriter = new XmlTextWriter(stream, Encoding.UTF8);
            //Create the formatstylesheet
            CreateStylesheet(xmlwriter, sHeaders, sFields, FormatType);

            //reset our position in the stream to the start
            stream.Seek(0, SeekOrigin.Begin);

            //load the stylesheet we just wrote
            XslCompiledTransform xslt = new XslCompiledTransform();
            // The writer must have been flushed and the stream rewound before this point;
            // otherwise the reader sees an empty or partial stylesheet.
            xslt.Load(new XmlTextReader(stream));

            //our output stream
            StringWriter writer = new StringWriter();

            //xsl the transformation to the output stream
            xslt.Transform(XmlReader.Create(new StringReader(dsExport.GetXml())), null, writer);

            //write the data to the file
            StreamWriter streamwriter = new StreamWriter(FileName);
            // WriteLine appends an extra line break after the last data row. StreamWriter writes
            // UTF-8 without a BOM.
            streamwriter.WriteLine(writer.ToString());
            streamwriter.Close();
            writer.Close();
            stream.Close();
        }

        /// <summary>
        /// Builds an XSLT that emits one quoted header line, then one quoted line per row, with the
        /// delimiter chosen by format. Example for two columns in CSV: "A","B" followed by "1","2".
        /// </summary>
        private void CreateStylesheet(XmlTextWriter writer, string[] sHeaders, string[] sFields, DataTableExporter.ExportFormat FormatType)
        {
            try
            {
                String namespaceXsl  = "http://www.w3.org/1999/XSL/Transform";
                writer.Formatting = System.Xml.Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement("xsl", "stylesheet", namespaceXsl);
                writer.WriteAttributeString("version", "1.0");
                writer.WriteStartElement("xsl:output");
                writer.WriteAttributeString("method", "text");
                // Text output ignores this version attribute; only method="text" affects the
                // result.
                writer.WriteAttributeString("version", "4.0");
                
                writer.WriteEndElement();
                writer.WriteStartElement("xsl:template");

                writer.WriteAttributeString("match", "/");

                for (int i = 0; i < sHeaders.Length; i++)
                {
                    /// Write a single output values surrounded by 
                    writer.WriteString("\"");
                    writer.WriteStartElement("xsl:value-of");
                    // The header is wrapped in single quotes as an XPath string literal. This is
                    // why single quotes were replaced by backticks earlier; one left inside would
                    // end the literal.
                    writer.WriteAttributeString("select", "'" + sHeaders[i] + "'");
                    writer.WriteEndElement();
                    writer.WriteString("\"");
                    
                    /// Add a delemitter either a , or a tab
                    /// This depends on the selected export format. 
                    /// If the last value has been written
                    /// write a line break
                    if (i != sHeaders.Length - 1)
                    {
                        // Excel format uses a literal tab character here, not "\t".
                        writer.WriteString(FormatType == DataTableExporter.ExportFormat.CSV ? "," : "	");
                    }
                }
                ///140606 CASE 0036575
                writer.WriteStartElement("xsl:for-each");
                writer.WriteAttributeString("select", "Export/Values");

                // The line break comes before each row, so the file starts with the header and no
                // row ends with a break.
                writer.WriteString("\r\n");

                /// Write the single values located in the <dataset>
                /// in the way that they fit to a excel file or a csv file
                for (int i = 0; i < sFields.Length; i++)
                {
                    writer.WriteString("\"");
                    writer.WriteStartElement("xsl:value-of");
                    // Values are quoted but not escaped, so a double quote inside a cell value
                    // ends up unbalanced in the output.
                    writer.WriteAttributeString("select", sFields[i]);
                    writer.WriteEndElement();
                    writer.WriteString("\"");
                    if (i != sFields.Length - 1)
                    {
                        writer.WriteString(FormatType == DataTableExporter.ExportFormat.CSV ? "," : "	");
                    }
                }
                writer.WriteEndElement();

                /// Write all remaining xml stylesheet commands, that are 
                /// neccessary to repeat the formatting step
                /// until all items are handled
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Flush();
            }
            catch (Exception e)
            {
                // Rethrowing with "throw e" resets the stack trace to this point.
                throw e;
            }

        }
    }
}
