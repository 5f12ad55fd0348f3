/*
 * Groups helpers for a WinForms app that hold no fields, so each method works only on its
 * arguments. It converts DataGridView contents to a DataTable and copies grids. It turns
 * DataTables into ListView items or into transposed grids split into blocks. It sizes grid columns
 * to fill the control width, formats numbers with dot thousands separators and capitalizes text.
 * It sums selected cells and converts quantities through a conversion table whose rows carry
 * Desde, Hasta, Operando and Factor. The two FillAllCells overloads that take a minimum width
 * forward to one private routine, the third repeats that algorithm with a caller-chosen auto-size
 * mode, and HtmlToString moves rendered HTML into a RichTextBox through the clipboard.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Globalization;
using System.Text;

namespace Util
{
    public class S_Convertir
    {
        /// <summary>
        /// Builds a DataTable with one column per grid column, named by the column's Name and typed
        /// by its ValueType, then copies cell values by position.
        /// </summary>
        public DataTable DataGridView_a_DataTable(DataGridView miDataGrid)
        {
            DataTable dtb = new DataTable();
            DataColumn dc;

            foreach (DataGridViewColumn item in miDataGrid.Columns)
            {
                // A column without a ValueType becomes an object column, and a typed checkbox
                // column is forced to bool. Either way the new ValueType is written back onto the
                // grid column itself.
                if (item.ValueType == null) item.ValueType = typeof(object );
                else if (item.CellType == typeof(DataGridViewCheckBoxCell)) item.ValueType = typeof(bool);
                dc = new DataColumn(item.Name, item.ValueType);
                dtb.Columns.Add(dc);
            }

            int cuenta = dtb.Columns.Count;
            DataRow dr;
            foreach (DataGridViewRow row in miDataGrid.Rows)
            {
                // Only rows whose first cell has a value are copied, so a row with an empty first
                // cell is dropped even when its other cells hold data.
                if (row.Cells[0].Value != null)
                {
                    dr = dtb.NewRow();
                    // Null cell values are stored as DBNull.Value, the DataTable marker for a
                    // missing value.
                    for (int i = 0; i <= cuenta - 1; i++) { dr[i] = row.Cells[i].Value ?? DBNull.Value; }
                    dtb.Rows.Add(dr);
                }
            }
            return dtb;
        }

        /// <summary>
        /// Uses 40 pixels as the minimum column width.
        /// </summary>
        public void FillAllCells(DataGridView datagrid, bool forzarFill)
        {
            this.getFillAllCells(datagrid, forzarFill, 40);
        }

        public void FillAllCells(DataGridView datagrid, bool forzarFill, int anchoMinimoColumna)
        {
            this.getFillAllCells(datagrid, forzarFill, anchoMinimoColumna);
        }

        /// <summary>
        /// Sizes the visible columns in two passes. The first raises each MinimumWidth to at least
        /// anchoMinimoColumna and sums, for each column, the larger of MinimumWidth and its
        /// AllCells preferred width. The second spreads any leftover grid width evenly. Example:
        /// Width 500, RowHeadersWidth 40 and three columns needing 100, 80 and 60 give (500 - 240 -
        /// 40) / 3 = 73 extra pixels each, since integer division drops the remainder.
        /// </summary>
        private void getFillAllCells(DataGridView datagrid, bool forzarFill, int anchoMinimoColumna)
        {
            // Resets the grid to no auto-sizing before measuring; each branch below then sets the
            // final mode.
            datagrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;

            int sumaAnchos = 0;
            int cantidadVisible = 0;
            foreach (DataGridViewColumn col in datagrid.Columns)
            {
                if (col.Visible)
                {
                    if ((col.MinimumWidth < anchoMinimoColumna)) col.MinimumWidth = anchoMinimoColumna;
                    if (col.MinimumWidth > col.GetPreferredWidth(DataGridViewAutoSizeColumnMode.AllCells, false))
                        sumaAnchos += col.MinimumWidth;
                    else
                        sumaAnchos += col.GetPreferredWidth(DataGridViewAutoSizeColumnMode.AllCells, false);
                    cantidadVisible++;
                }
            }
            int espacioDisponible = 0;
            // With no visible column nothing is changed, which also keeps the divisions below from
            // dividing by zero.
            if (cantidadVisible > 0)
            {
                // forzarFill always spreads the leftover. When the columns already exceed the grid
                // the share is negative and is clamped to 0, so each column keeps at least its
                // preferred or minimum width.
                if (forzarFill)
                {
                    datagrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                    espacioDisponible = (datagrid.Width - sumaAnchos - datagrid.RowHeadersWidth) / cantidadVisible;
                    if (espacioDisponible < 0) espacioDisponible = 0;
                    foreach (DataGridViewColumn col in datagrid.Columns)
                    {
                        if (col.Visible)
                        {
                            if (col.MinimumWidth > (col.GetPreferredWidth(DataGridViewAutoSizeColumnMode.AllCells, false) + espacioDisponible))
                                col.Width = col.MinimumWidth;
                            else
                                col.Width = col.GetPreferredWidth(DataGridViewAutoSizeColumnMode.AllCells, false) + espacioDisponible;
                        }
                    }
                }
                else
                {
                    // Without forzarFill, the leftover is spread only when the columns plus the
                    // row headers fit. This branch adds the share to the preferred width without
                    // comparing it against MinimumWidth.
                    if ((sumaAnchos + datagrid.RowHeadersWidth) < datagrid.Width)
                    {
                        datagrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                        espacioDisponible = (datagrid.Width - sumaAnchos - datagrid.RowHeadersWidth) / cantidadVisible;
                        if (espacioDisponible < 0) espacioDisponible = 0;
                        foreach (DataGridViewColumn col in datagrid.Columns)
                        {
                            if (col.Visible)
                            {
                                col.Width = col.GetPreferredWidth(DataGridViewAutoSizeColumnMode.AllCells, false) + espacioDisponible;
                            }
                        }
                    }
                    else
                    {
                        // When the columns do not fit, the grid switches to AllCells sizing and
                        // each visible column gets the larger of its minimum and preferred width.
                        datagrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
                        foreach (DataGridViewColumn col in datagrid.Columns)
                        {
                            if (col.Visible)
                            {
                                if (col.MinimumWidth > col.GetPreferredWidth(DataGridViewAutoSizeColumnMode.AllCells, false))
                                    col.Width = col.MinimumWidth;
                                else
                                    col.Width = col.GetPreferredWidth(DataGridViewAutoSizeColumnMode.AllCells, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same algorithm, but it measures with the caller's autoSize mode and sets every visible
        /// MinimumWidth to exactly 40, which can lower a larger existing minimum. The width loops
        /// below run over all columns, hidden ones included. The forced and overflow branches
        /// measure with AllCells rather than autoSize.
        /// </summary>
        public void FillAllCells(DataGridView datagrid, DataGridViewAutoSizeColumnMode autoSize, bool forzar_fill)
        {
            datagrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;

            int sumaAnchos = 0;
            int cantidadVisible = 0;
            foreach (DataGridViewColumn col in datagrid.Columns)
            {
                if (col.Visible)
                {
                    col.MinimumWidth = 40;
                    sumaAnchos += col.GetPreferredWidth(autoSize, false);
                    cantidadVisible++;
                }
            }

            int espacioDisponible = 0;
            if (cantidadVisible > 0)
            {
                if (forzar_fill)
                {
                    datagrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                    espacioDisponible = (datagrid.Width - sumaAnchos - datagrid.RowHeadersWidth) / cantidadVisible;
                    if (espacioDisponible < 0) espacioDisponible = 0;
                    foreach (DataGridViewColumn col in datagrid.Columns)
                        col.Width = col.GetPreferredWidth(DataGridViewAutoSizeColumnMode.AllCells, false) + espacioDisponible;

                }
                else
                {
                    if ((sumaAnchos + datagrid.RowHeadersWidth) < datagrid.Width)
                    {
                        datagrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                        espacioDisponible = (datagrid.Width - sumaAnchos - datagrid.RowHeadersWidth) / cantidadVisible;
                        if (espacioDisponible < 0) espacioDisponible = 0;
                        foreach (DataGridViewColumn col in datagrid.Columns)
                        {
                            col.Width = col.GetPreferredWidth(autoSize, false) + espacioDisponible;
                        }
                    }
                    else
                    {
                        // The cast converts by numeric value; the per-column and grid-wide
                        // auto-size enums share values for their common modes, such as AllCells
                        // and Fill.
                        datagrid.AutoSizeColumnsMode = (DataGridViewAutoSizeColumnsMode)autoSize;
                        foreach (DataGridViewColumn col in datagrid.Columns)
                            col.Width = col.GetPreferredWidth(DataGridViewAutoSizeColumnMode.AllCells, false);

                    }
                }
            }
        }

        /// <summary>
        /// Inserts a dot every three characters of the integer part, counting from the right, and
        /// keeps a leading minus and the comma-decimal part. Example: "-1234567,89" loses its
        /// minus, splits off ",89", groups "1234567" into "1.234.567" and returns "-1.234.567,89".
        /// No digit check is made.
        /// </summary>
        public string ToMoneda(string cadena)
        {
            int cuenta = 0;
            bool contieneMenos = false;
            string decimales = "";
            string conDecimales = "";
            if (cadena.StartsWith("-"))
            {
                // Replace strips every minus, not only the leading one, so the hyphen split below
                // only runs for strings that did not start with a minus.
                cadena = cadena.Replace("-", "");
                contieneMenos = true;
            }

            if (cadena.Contains(","))
            {
                decimales = cadena.Substring(cadena.IndexOf(","), cadena.Length - cadena.IndexOf(","));
                cadena = cadena.Remove(cadena.IndexOf(","), cadena.Length - cadena.IndexOf(","));
            }

            // A hyphen left in the integer part is cut off with everything after it and appended
            // unchanged after grouping, so "1000-50" becomes "1.000-50".
            if (cadena.Contains("-"))
            {
                conDecimales = cadena.Substring(cadena.IndexOf("-"), cadena.Length - cadena.IndexOf("-"));
                cadena = cadena.Remove(cadena.IndexOf("-"), cadena.Length - cadena.IndexOf("-"));
            }

            // Walking right to left, cuenta counts the characters passed; when it reaches 3 a dot
            // goes in at position i. Because i stops at 1, no dot is ever placed before the first
            // character. Each insertion only shifts positions already visited.
            for (int i = cadena.Length; i > 0; i--)
            {
                if (cuenta == 3)
                {
                    cadena = cadena.Insert(i, ".");
                    cuenta = 0;
                }
                cuenta++;
            }

            if (contieneMenos) cadena = "-" + cadena;
            // The comma part is appended before the hyphen part, so "1-2,3" comes back as "1,3-2".
            if (!decimales.Equals("")) cadena = cadena + decimales;
            if (!conDecimales.Equals("")) cadena = cadena + conDecimales;
            return cadena;
        }

        /// <summary>
        /// Lowercases first because TextInfo.ToTitleCase leaves all-uppercase words unchanged; the
        /// current culture's casing rules apply.
        /// </summary>
        public string ToCapital(string cadena)
        {
            cadena = cadena.ToLower();
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(cadena);
        }
        /// <summary>
        /// Inserts a space before each uppercase letter that follows a character which is neither a
        /// space nor uppercase, so "HelloWorld" becomes "Hello World". With preservarAcronimos, a
        /// run of capitals is also split before its last capital when a lowercase letter follows:
        /// "ABCTest" becomes "ABC Test", but without the flag it is returned unchanged.
        /// </summary>
        public string agregarEspaciosEnLetraCapital(string texto, bool preservarAcronimos)
        {
            // Inserto espacios si el texto no es nulo o si este no esta vacio
            if (texto == null || texto == string.Empty) return string.Empty;
            else
            {
                // Twice the length covers the worst case, a space before every character after the
                // first.
                StringBuilder nuevoTexto = new StringBuilder(texto.Length * 2);
                nuevoTexto.Append(texto[0]);

                for (int i = 1; i < texto.Length; i++)
                {
                    if (Char.IsUpper(texto[i]))
                        if ((texto[i - 1] != ' ' && !Char.IsUpper(texto[i - 1])) ||
                            (preservarAcronimos && Char.IsUpper(texto[i - 1]) &&
                             i < texto.Length - 1 && !Char.IsUpper(texto[i + 1])))
                            nuevoTexto.Append(' ');
                    nuevoTexto.Append(texto[i]);
                }
                return nuevoTexto.ToString();
            }
        }

        /// <summary>
        /// Turns columns into rows: each input column becomes a row holding the column name plus a
        /// colon, then that column's value from every input row as text. When dividirResultadosEn
        /// is above 1, the rows are laid out in that many side-by-side blocks, optionally separated
        /// by empty spacer columns.
        /// </summary>
        public DataTable TransponerTabla(DataTable inputTable, int dividirResultadosEn, bool conEspaciador)
        {
            DataTable transposedTable = new DataTable();
            transposedTable.Columns.Add();

            // Adds one unnamed column per input row after the label column, so the table uses
            // default column names.
            foreach (DataRow inRow in inputTable.Rows) { transposedTable.Columns.Add(); }

            for (int count = 0; count <= inputTable.Columns.Count - 1; count++)
            {
                DataRow newRow = transposedTable.NewRow();
                newRow[0] = inputTable.Columns[count].ColumnName + ":";
                for (int cCount = 0; cCount <= inputTable.Rows.Count - 1; cCount++)
                {
                    string colValue = inputTable.Rows[cCount][count].ToString();
                    newRow[cCount + 1] = colValue;
                }
                transposedTable.Rows.Add(newRow);
            }

            if (dividirResultadosEn > 1)
            {

                int cantEspaciadores = 0, cantRegXColumna = 0, colCount = transposedTable.Columns.Count;

                // Rows per block is the ceiling of rows divided by blocks. For 7 rows in 3 blocks,
                // 7 / 3 = 2 with a remainder, so each block gets 3 rows and the last holds only 1.
                cantRegXColumna = transposedTable.Rows.Count / dividirResultadosEn;
                if ((decimal)transposedTable.Rows.Count / dividirResultadosEn % 1 > 0) cantRegXColumna++;                
                DataTable grilla = new DataTable();

                // Block r occupies columns r * colCount through r * colCount + colCount - 1; the
                // spacer columns are appended after all blocks and never given values.
                for (int i = 0; i < (dividirResultadosEn * colCount); i++) grilla.Columns.Add();

                if (conEspaciador)
                {
                    for (int i = 0; i < (dividirResultadosEn - 1); i++)
                    {
                        grilla.Columns.Add();
                        cantEspaciadores++;
                    }
                }


                for (int j = 0; j < cantRegXColumna; j++)
                {
                    DataRow fila = grilla.NewRow();
                    for (int c = 0; c < colCount; c++)
                    {
                        for (int r = 0; r < dividirResultadosEn; r++)
                        {
                            // Output row j of block r shows transposed row j + r *
                            // cantRegXColumna. Positions past the last row, as in a short final
                            // block, get empty strings.
                            if ((j + (r * cantRegXColumna) >= transposedTable.Rows.Count)) fila[c + (r * colCount)] = "";
                            else fila[c + (r * colCount)] = transposedTable.Rows[j + (r * cantRegXColumna)][c].ToString();
                        }
                    }
                    grilla.Rows.Add(fila);
                }
                if (conEspaciador)
                {
                    // Each pass moves the current last column, which is always a not-yet-placed
                    // spacer, to ordinal i * colCount + (i - 1), just after block i. With colCount
                    // 2 and 3 blocks, columns 0-5 plus spacers at 6 and 7 end up as 0, 1, spacer,
                    // 2, 3, spacer, 4, 5.
                    for (int i = 1; i <= cantEspaciadores; i++) grilla.Columns[grilla.Columns.Count - 1].SetOrdinal((i * colCount) + (i - 1));
                }
                return grilla;
            }
            else
            {
                return transposedTable;
            }            
        }

        /// <summary>
        /// Builds one ListViewItem per DataTable row, in row order, with the first column as the
        /// item text and the other columns as subitems.
        /// </summary>
        public ListViewItem[] DataTable_a_ListviewItem(DataTable dt)
        {
            ListViewItem[] items = new ListViewItem[dt.Rows.Count];
            int nroItem = 0;
            foreach (DataRow row in dt.Rows)
            {
                ListViewItem item = new ListViewItem(row[0].ToString());
                for (int i = 1; i < dt.Columns.Count; i++)
                {
                    // Values whose text is exactly "True" or "False", as booleans print, are shown
                    // as "Si" and "No"; a string column holding those words is translated the same
                    // way.
                    if (row[i].ToString().Equals("True"))
                        item.SubItems.Add("Si");
                    else if (row[i].ToString().Equals("False")) item.SubItems.Add("No");
                    else item.SubItems.Add(row[i].ToString());
                }
                items[nroItem] = item;
                nroItem++;
            }
            return items;
        }

        /// <summary>
        /// Returns a two-element list: the sum of the selected cells that parse as decimals, then
        /// the average over all selected cells, both rounded to redondeo places. Empty and null
        /// cells add nothing but still count in the divisor, so 10, 20 and one empty cell give sum
        /// 30 and average 10.
        /// </summary>
        public List<decimal> sumarCeldasDatagrid(DataGridViewSelectedCellCollection celdas, int redondeo)
        {
            decimal cantidad = 0;
            decimal promedio = 0;
            List<decimal> retorno = new List<decimal>();
            List<DataGridViewColumn> noIncluir = new List<DataGridViewColumn>();
            try
            {
                foreach (DataGridViewCell cell in celdas)
                {
                    try
                    {
                        bool incluir = true;
                        foreach (DataGridViewColumn col in noIncluir)
                        {
                            if (cell.OwningColumn == col) incluir = false;
                        }
                        if (incluir && cell.Value != null)
                            if (!cell.Value.ToString().Equals("")) cantidad = cantidad + decimal.Parse(cell.Value.ToString());
                    }
                    catch
                    {
                        // A value that fails decimal.Parse under the current culture puts its
                        // column on the exclusion list, so later cells of that column are skipped.
                        // Values from that column already added stay in the sum.
                        cantidad = cantidad + 0;
                        noIncluir.Add(cell.OwningColumn);
                    }
                }
                cantidad = decimal.Round(cantidad, redondeo);
                // An empty selection makes this division throw. The outer catch swallows it, so
                // the already rounded sum is returned with an average of 0.
                promedio = decimal.Round(cantidad / celdas.Count, redondeo);
            }
            catch { }
            retorno.Add(cantidad);
            retorno.Add(promedio);
            return retorno;
        }        

        /// <summary>
        /// Converts a size to KG or LT. A unit that is already KG or LT returns tamano as parsed;
        /// otherwise each row from that unit to KG or LT recomputes from the original tamano, so
        /// the last matching row wins. Units ignore case, and operators other than "*" or "/" leave
        /// the value as is. A bad number makes decimal.Parse throw to the caller.
        /// </summary>
        public decimal getTamanoGranel(DataTable conversiones, string tamano, string unidadMedida)
        {
            decimal porcion = decimal.Parse(tamano);
            if (!unidadMedida.ToUpper().Equals("KG") & !unidadMedida.ToUpper().Equals("LT"))
                foreach (DataRow fila in conversiones.Rows)
                    if ((fila["Desde"].ToString().ToUpper().Equals(unidadMedida.ToUpper()) & fila["Hasta"].ToString().ToUpper().Equals("KG")) |
                        (fila["Desde"].ToString().ToUpper().Equals(unidadMedida.ToUpper()) & fila["Hasta"].ToString().ToUpper().Equals("LT")))
                    {
                        string operando = fila["Operando"].ToString();
                        string factor = fila["Factor"].ToString();
                        if (operando.Equals("*")) porcion = decimal.Parse(tamano) * decimal.Parse(factor);
                        else if (operando.Equals("/")) porcion = decimal.Parse(tamano) / decimal.Parse(factor);
                    }
            return porcion;
        }

        /// <summary>
        /// Same lookup for any pair of units. Units that are equal, ignoring case, skip the table;
        /// otherwise each row from desde to hasta applies its factor to the original amount, the
        /// last match winning. Example: Desde "G", Hasta "KG", Operando "/", Factor "1000" turns
        /// "2500" into 2.5.
        /// </summary>
        public decimal convertirUnidadMedida(DataTable conversiones, string cantidadOTamano, string desde, string hasta)
        {
            decimal porcion = decimal.Parse(cantidadOTamano);
            if (!desde.ToUpper().Equals(hasta.ToUpper()))
                foreach (DataRow fila in conversiones.Rows)
                    if (fila["Desde"].ToString().ToUpper().Equals(desde.ToUpper()) && fila["Hasta"].ToString().ToUpper().Equals(hasta.ToUpper()))
                    {
                        string operando = fila["Operando"].ToString();
                        string factor = fila["Factor"].ToString();
                        if (operando.Equals("*")) porcion = decimal.Parse(cantidadOTamano) * decimal.Parse(factor);
                        else if (operando.Equals("/")) porcion = decimal.Parse(cantidadOTamano) / decimal.Parse(factor);
                    }
            return porcion;
        }


        /// <summary>
        /// Returns a new, unparented DataGridView with clones of the source columns. Source cell
        /// values are copied into it by position; the source rows themselves are not cloned.
        /// </summary>
        public DataGridView DataGridView_copiar(DataGridView origen)
        {
            DataGridView resultado = new DataGridView();

            if (resultado.ColumnCount == 0) {
                foreach (DataGridViewColumn column in origen.Columns)
                {
                    resultado.Columns.Add(column.Clone() as DataGridViewColumn);
                }
            }

            for (int i = 0; i < origen.Rows.Count; i++)
            {
                // The row template comes from the destination grid so its cells match the cloned
                // columns; it is then filled and added.
                DataGridViewRow row = (DataGridViewRow)resultado.Rows[i].Clone();
                int columnIndex = 0;
                foreach (DataGridViewCell cell in origen.Rows[i].Cells)
                {
                    row.Cells[columnIndex].Value = cell.Value;
                    columnIndex++;
                }
                resultado.Rows.Add(row);
            }
            return resultado;

        }

        /// <summary>
        /// Applies one sort mode to every column, for example NotSortable to turn off header-click
        /// sorting.
        /// </summary>
        public void SetGridViewSortMode(DataGridView dgv, DataGridViewColumnSortMode sortMode)
        {
            foreach (DataGridViewColumn dgvc in dgv.Columns)
                dgvc.SortMode = sortMode;
        }

        /// <summary>
        /// Renders the HTML in an off-screen WebBrowser, selects and copies everything to the
        /// system clipboard, and pastes it into output. This replaces the clipboard's previous
        /// content and the box's current selection.
        /// </summary>
        public void HtmlToString(string html, RichTextBox output)
        {
            WebBrowser wb = new WebBrowser();
            wb.DocumentText = html;
            // Pumps Windows messages until the browser reports the same text back, so the document
            // exists before the commands below run.
            while (wb.DocumentText != html)
                Application.DoEvents();
            wb.Document.ExecCommand("SelectAll", false, null);
            wb.Document.ExecCommand("Copy", false, null);
            output.Paste();
        }

    }
}
