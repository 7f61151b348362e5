using System;
using System.Linq;
using System.Data;
using System.Windows.Forms;

namespace LanvaVan.Shared
{
    public class DataGridViewExporter : DataTableExporter
    {
        /// <summary>
        /// Convert DataGridView to DataTable
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private static DataTable GetTableFromGrid(DataGridView input)
        {
            var table = new DataTable();
            table.TableName = input.Name;
            // Columns are added in display order, so the exported column order matches what the
            // user sees rather than the internal order.
            table.BeginInit();

            foreach (DataGridViewColumn c in input.Columns.Cast<DataGridViewColumn>().OrderBy(column => column.DisplayIndex))
            {
                try
                {
                    table.Columns.Add(c.Name);
                }
                catch (DuplicateNameException)
                {
                    // A duplicate name gets a default column name after the message box, so the
                    // table keeps one column per grid cell.
                    MessageBox.Show(Properties.Resources.DuplicateNameMakeUnique);
                    table.Columns.Add();
                }
            }
            table.EndInit();
            table.BeginLoadData();
            // Add rows
            foreach (DataGridViewRow r in input.Rows)
            {
                if (!r.IsNewRow)
                {
                    DataRow rw = table.NewRow();
                    // Cells are sorted by the same display index as the columns, so cell i lands
                    // in column i.
                    IOrderedEnumerable<DataGridViewCell> cells = r.Cells.Cast<DataGridViewCell>().OrderBy(cell => cell.OwningColumn.DisplayIndex);
                    // cells is re-sorted on every Count and ElementAt call, which makes each row cost
                    // roughly quadratic work in the number of columns.
                    for (int i = 0; i < cells.Count(); i++)
                    {
                        try
                        {
                            // Numeric text is stored as a double; anything that does not convert
                            // keeps its original value. A null value stays empty.
                            rw[i] = cells.ElementAt(i).Value == null ? (object)DBNull.Value : Convert.ToDouble(cells.ElementAt(i).Value);
                        }
                        catch
                        {
                            rw[i] = cells.ElementAt(i).Value;
                        }
                    }
                    table.Rows.Add(rw);
                }
            }
            table.EndLoadData();
            return table;
        }


        public void Export(DataGridView detailsTable, ExportFormat formatType, string fileName, int nrOfSignificants)
        {
            //Throw an exception, if this export for some reasons will not transfer any data. This is necessary to inform
            //the user, that something is wrong.
            if (detailsTable.Rows.Count == 0)
            {
                throw new Exception(Properties.Resources.NothingToExport);
            }

            //Convert the grid to a table.
            //This will be needed further below to convert column names
            DataTable tabDetails = GetTableFromGrid(detailsTable);

            /// Create some arrays to store Data
            /// First one is used to store the headers
            /// Second one is used to store the ID of a single table column.
            int i;
            //Set TableName to fit with later declared StyleSheet (see Export_with_XSLT_Windows function)
            tabDetails.TableName = "Values";
            /// Add every single column name to the screenfields array
            string[] screenfields = new string[tabDetails.Columns.Count];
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
                    screenfields[i] = screenfields[i].Replace('-', Utils.Symbols.MinusChar);
                }
                /// create a new column name, because exel file format has limitations of more than 256 characters
                tabDetails.Columns[i].ColumnName = "COL" + tabDetails.Columns[i].GetHashCode();
                /// Add the id to a array.
                strReplace[i] = tabDetails.Columns[i].ColumnName;
            }

            // An in memory dataset required by the XmlTransform
            DataSet dsExport = new DataSet("Export");
            dsExport.Tables.Add(tabDetails);

            Export_with_XSLT_Windows(dsExport, screenfields, strReplace, formatType, fileName);
        }
    }
}
