/*
 * Exercises the grid, combo box and text-measuring helpers of Utilidades, along with their
 * counterparts in S_Convertir. Each test builds unbound grids through Grilla, which adds them to
 * one shared visible form, or it binds a DataTable to a grid. The tests then check conversion to
 * DataTable, selection sums, copies, column sizing, sort modes, row coloring and clipboard
 * pasting. xUnit creates a fresh instance for each test and calls Dispose afterwards, so every
 * test gets its own form, and that form is disposed together with the grids it holds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Util.Tests
{
    public class PruebasGrillas : IDisposable
    {
        private readonly Form formulario = new Form { Width = 700, Height = 400 };

        // Una grilla sin enlazar con columnas Id (int), Nombre y Vigente (bool), dentro de un
        // formulario visible.
        private DataGridView Grilla(params object[][] filas)
        {
            // AllowUserToAddRows is off so Rows holds only the given rows, with no placeholder at
            // the end. Tests that need the placeholder turn it back on.
            DataGridView grilla = new DataGridView { Width = 600, Height = 300, AllowUserToAddRows = false };
            grilla.Columns.Add(new DataGridViewTextBoxColumn { Name = "Id", ValueType = typeof(int) });
            grilla.Columns.Add(new DataGridViewTextBoxColumn { Name = "Nombre", ValueType = typeof(string) });
            grilla.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Vigente", ValueType = typeof(bool) });
            // Each call adds another grid to the same form, so one test can hold several grids.
            formulario.Controls.Add(grilla);
            formulario.Show();
            foreach (object[] fila in filas)
                grilla.Rows.Add(fila);
            return grilla;
        }

        public void Dispose()
        {
            formulario.Dispose();
        }

        [Fact]
        public void ConvertirADataTable_DesdeGrillaSinEnlazar()
        {
            // The middle row has no Id, and the resulting table has only two rows. The row without
            // an Id is not copied, and the other two keep their order.
            DataGridView grilla = Grilla(new object[] { 1, "Ana", true }, new object[] { null, "sin id", false }, new object[] { 2, "Luis", false });
            // The combo column is added after the rows and has no ValueType, and its column in the
            // table comes out as string. The value set in row 0 is one of its Items.
            DataGridViewComboBoxColumn combo = new DataGridViewComboBoxColumn { Name = "Ciudad" };
            combo.Items.Add("Talca");
            grilla.Columns.Add(combo);
            grilla.Rows[0].Cells["Ciudad"].Value = "Talca";

            DataTable tabla = Utilidades.ConvertirADataTable(grilla);

            Assert.Equal(new[] { typeof(int), typeof(string), typeof(bool), typeof(string) }, tabla.Columns.Cast<DataColumn>().Select(c => c.DataType));
            Assert.Equal(2, tabla.Rows.Count);
            Assert.Equal(new object[] { 1, "Ana", true, "Talca" }, tabla.Rows[0].ItemArray);

            // A null in the Vigente cell does not drop the row, unlike a null Id; it becomes
            // DBNull.Value.
            DataTable tabla2 = new S_Convertir().DataGridView_a_DataTable(Grilla(new object[] { 3, "Eva", null }));
            Assert.Equal(new object[] { 3, "Eva", DBNull.Value }, tabla2.Rows.Cast<DataRow>().Single().ItemArray);
        }

        [Fact]
        public void GrillaEnlazada_DevuelveSuTablaYSusFilas()
        {
            DataTable datos = new DataTable();
            datos.Columns.Add("Nombre");
            datos.Rows.Add("Ana");
            datos.Rows.Add("Luis");
            DataGridView grilla = new DataGridView();
            formulario.Controls.Add(grilla);
            formulario.Show();
            grilla.DataSource = datos;

            // For a bound grid the helper returns the bound DataTable itself, not a copy. A grid
            // row also maps back to the very same DataRow object of that table.
            Assert.Same(datos, Utilidades.ConvertirADataTable(grilla));
            Assert.Same(datos.Rows[1], Utilidades.ConvertirDataGridViewRowADataRow(grilla.Rows[1]));
        }

        [Fact]
        public void SumarCeldas_IgnoraColumnasNoNumericasYVacias()
        {
            // The rows are 10/x, an empty Id with empty text, and 5 with empty text. With Vigente
            // removed and all cells selected, the text and empty cells add nothing, so the first
            // value is 10 + 5 = 15.
            DataGridView grilla = Grilla(new object[] { 10, "x", true }, new object[] { null, "", true }, new object[] { 5, "", true });
            grilla.Columns.RemoveAt(2);
            grilla.SelectAll();

            Assert.Equal(new[] { 15m, 2.5m, 5m }, Utilidades.SumarCeldasDataGridView(grilla.SelectedCells, 2));
            // S_Convertir returns only two values, and they match the first two values of the
            // Utilidades result.
            Assert.Equal(new[] { 15m, 2.5m }, new S_Convertir().sumarCeldasDatagrid(grilla.SelectedCells, 2));
            grilla.ClearSelection();
            // An empty selection yields zeros instead of an error.
            Assert.Equal(new[] { 0m, 0m, 0m }, Utilidades.SumarCeldasDataGridView(grilla.SelectedCells, 2));
        }

        [Fact]
        public void Copiar_DuplicaColumnasYValores()
        {
            DataGridView origen = Grilla(new object[] { 1, "Ana", true }, new object[] { 2, "Luis", false });
            // The placeholder row is turned back on to check that both copies still carry the two
            // data rows with their values.
            origen.AllowUserToAddRows = true;

            foreach (DataGridView copia in new[] { Utilidades.CopiarDataGridView(origen), new S_Convertir().DataGridView_copiar(origen) })
            {
                Assert.Equal(new[] { "Id", "Nombre", "Vigente" }, copia.Columns.Cast<DataGridViewColumn>().Select(c => c.Name));
                Assert.Equal("Luis", copia.Rows[1].Cells[1].Value);
            }
            DataGridViewRow fila = Utilidades.CopiarDataGridViewRow(origen.Rows[0]);
            Assert.Equal(new object[] { 1, "Ana", true }, fila.Cells.Cast<DataGridViewCell>().Select(c => c.Value));
        }

        [Fact]
        public void FillAllCells_ReparteElAnchoDisponible()
        {
            DataGridView grilla = Grilla(new object[] { 1, "Ana", true });
            Utilidades.FillAllCells(grilla, true);
            // With true, the columns exactly share the client width left after the row headers.
            Assert.Equal(grilla.ClientSize.Width - grilla.RowHeadersWidth, grilla.Columns.Cast<DataGridViewColumn>().Sum(c => c.Width));

            grilla.Width = 300;
            // At 300 pixels with false, each column takes the fixed width of 120 passed as the
            // third argument.
            Utilidades.FillAllCells(grilla, false, 120);
            Assert.All(grilla.Columns.Cast<DataGridViewColumn>(), c => Assert.Equal(120, c.Width));

            // The overload that takes a column mode leaves the grid in Fill mode.
            Utilidades.FillAllCells(grilla, DataGridViewAutoSizeColumnMode.AllCells, true);
            Assert.Equal(DataGridViewAutoSizeColumnsMode.Fill, grilla.AutoSizeColumnsMode);
        }

        [Fact]
        public void S_Convertir_FillAllCells_AjustaSegunElAncho()
        {
            DataGridView grilla = Grilla(new object[] { 1, "Ana", true });
            new S_Convertir().FillAllCells(grilla, true);
            Assert.Equal(DataGridViewAutoSizeColumnsMode.Fill, grilla.AutoSizeColumnsMode);

            // Three columns of 200 would need 600 pixels, more than this 300-pixel grid. Here the
            // grid ends in AllCells mode with every column at 200. Back at 600 pixels, the mode is
            // Fill again.
            grilla.Width = 300;
            new S_Convertir().FillAllCells(grilla, false, 200);
            Assert.Equal(DataGridViewAutoSizeColumnsMode.AllCells, grilla.AutoSizeColumnsMode);
            Assert.All(grilla.Columns.Cast<DataGridViewColumn>(), c => Assert.Equal(200, c.Width));

            grilla.Width = 600;
            new S_Convertir().FillAllCells(grilla, DataGridViewAutoSizeColumnMode.ColumnHeader, false);
            Assert.Equal(DataGridViewAutoSizeColumnsMode.Fill, grilla.AutoSizeColumnsMode);
        }

        [Fact]
        public void SetGridViewSortMode_YColorearNoVigentes()
        {
            DataGridView grilla = Grilla(new object[] { 1, "Ana", true }, new object[] { 2, "Luis", false });
            // Both helpers set the same SortMode on every column.
            Utilidades.SetGridViewSortMode(grilla, DataGridViewColumnSortMode.Programmatic);
            Assert.All(grilla.Columns.Cast<DataGridViewColumn>(), c => Assert.Equal(DataGridViewColumnSortMode.Programmatic, c.SortMode));
            new S_Convertir().SetGridViewSortMode(grilla, DataGridViewColumnSortMode.NotSortable);
            Assert.All(grilla.Columns.Cast<DataGridViewColumn>(), c => Assert.Equal(DataGridViewColumnSortMode.NotSortable, c.SortMode));

            // With the placeholder row on, that row has no Vigente value, yet coloring must still
            // run. Only the row whose Vigente is false gets the color.
            grilla.AllowUserToAddRows = true;
            Utilidades.BuscarYColorearNoVigentes(grilla, "Vigente", Color.Salmon);
            Assert.NotEqual(Color.Salmon, grilla.Rows[0].DefaultCellStyle.BackColor);
            Assert.Equal(Color.Salmon, grilla.Rows[1].DefaultCellStyle.BackColor);
        }

        [Fact]
        public void ImportarPegando_AgregaLasFilasDelPortapapelesYCompletaCamposFaltantes()
        {
            // This is an empty two-column grid whose current cell is on the placeholder row, so
            // pasting starts there.
            DataGridView grilla = Grilla();
            grilla.Columns.RemoveAt(2);
            grilla.AllowUserToAddRows = true;
            grilla.CurrentCell = grilla[0, 0];
            // The clipboard holds two lines: the first has one field, and the second has two
            // fields separated by a tab. The trailing newline adds no row.
            Clipboard.SetText("3\n4\tEva\n");

            Utilidades.ImportarPegando(grilla, new KeyEventArgs(Keys.Control | Keys.V));

            // The missing second field of the first line is filled with an empty value. After the
            // two pasted rows, the placeholder row is still last.
            Assert.Equal(new[] { "3", "" }, grilla.Rows[0].Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)));
            Assert.Equal(new[] { "4", "Eva" }, grilla.Rows[1].Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)));
            Assert.True(grilla.Rows[2].IsNewRow);
        }

        [Fact]
        public void AnchoDespliegueCombobox_AlcanzaParaElTextoMasLargo()
        {
            // With only short items, the result is the combo width plus the vertical scroll bar
            // width, that is 60 plus the scroll bar.
            ComboBox combo = new ComboBox { Width = 60 };
            formulario.Controls.Add(combo);
            formulario.Show();
            combo.Items.Add("corto");
            int conCortos = Utilidades.AnchoDespliegueCombobox(combo);
            string largo = new string('M', 60);
            combo.Items.Add(largo);
            int conLargo = Utilidades.AnchoDespliegueCombobox(combo);

            Assert.Equal(60 + SystemInformation.VerticalScrollBarWidth, conCortos);
            Assert.True(conLargo > 60 + SystemInformation.VerticalScrollBarWidth);
            DataGridViewComboBoxColumn columna = new DataGridViewComboBoxColumn();
            columna.Items.Add(largo);
            Assert.True(Utilidades.AnchoDespliegueCombobox(columna) > 200);
            // The column overload measures items given either through Items or through a
            // DataSource list. A null combo gives 0.
            Assert.True(Utilidades.AnchoDespliegueCombobox(new DataGridViewComboBoxColumn { DataSource = new List<string> { largo } }) > 200);
            Assert.Equal(0, Utilidades.AnchoDespliegueCombobox((ComboBox)null));
        }

        [Fact]
        public void Texto_MideElAnchoYElArea()
        {
            using (Bitmap bmp = new Bitmap(10, 10))
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font fuente = new Font(FontFamily.GenericSansSerif, 10))
            {
                // Texto_getAncho returns the same width as Texto_getArea for the same text, font
                // and Graphics.
                SizeF area = Utilidades.Texto_getArea("WWWW", fuente, g);
                Assert.Equal(area.Width, Utilidades.Texto_getAncho("WWWW", fuente, g));
                Assert.True(area.Width > Utilidades.Texto_getAncho("i", fuente, g));
                Assert.True(area.Height > 0);
            }
        }
    }
}
