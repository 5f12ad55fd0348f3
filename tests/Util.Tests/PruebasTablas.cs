/*
 * Checks the table conversions in Utilidades and S_Convertir. These are transposing a DataTable
 * into label-and-values blocks, looking up bulk sizes and units in a conversion table, converting
 * units by a factor, and turning rows into ListView items. Tabla gives three columns A, B and C
 * with two rows. Conversiones gives rows of source unit, target unit, operator and factor.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Util.Tests
{
    public class PruebasTablas
    {
        private static DataTable Tabla()
        {
            DataTable tabla = new DataTable();
            tabla.Columns.Add("A");
            tabla.Columns.Add("B");
            tabla.Columns.Add("C");
            tabla.Rows.Add("a1", "b1", "c1");
            tabla.Rows.Add("a2", "b2", "c2");
            return tabla;
        }

        [Fact]
        public void TransponerTabla_PasaColumnasAFilas()
        {
            // With one block, each source column becomes one row: its name with a colon, then its
            // values. Three columns therefore give three rows, and column B becomes B:, b1, b2.
            DataTable t = new S_Convertir().TransponerTabla(Tabla(), 1, false);

            Assert.Equal(3, t.Rows.Count);
            Assert.Equal(new object[] { "B:", "b1", "b2" }, t.Rows[1].ItemArray);
        }

        [Fact]
        public void TransponerTabla_EnDosColumnasConEspaciador()
        {
            // Two blocks split the three columns over ceil(3/2) = 2 rows, with A and B in block
            // one and C in block two. The spacer adds a DBNull column between the blocks, and the
            // empty slot after C is filled with empty strings.
            foreach (DataTable t in new[] { Utilidades.TransponerTabla(Tabla(), 2, true), new S_Convertir().TransponerTabla(Tabla(), 2, true) })
            {
                Assert.Equal(2, t.Rows.Count);
                Assert.Equal(new object[] { "A:", "a1", "a2", DBNull.Value, "C:", "c1", "c2" }, t.Rows[0].ItemArray);
                Assert.Equal(new object[] { "B:", "b1", "b2", DBNull.Value, "", "", "" }, t.Rows[1].ItemArray);
            }
        }

        private static DataTable Conversiones()
        {
            DataTable tabla = new DataTable();
            tabla.Columns.Add("Desde");
            tabla.Columns.Add("Hasta");
            tabla.Columns.Add("Operando");
            tabla.Columns.Add("Factor");
            tabla.Rows.Add("GR", "KG", "/", "1000");
            tabla.Rows.Add("cc", "LT", "/", "1000");
            tabla.Rows.Add("KG", "GR", "*", "1000");
            tabla.Rows.Add("LT", "KG", "*", "0.92");
            return tabla;
        }

        [Fact]
        public void Granel_LlevaAKilosOLitros()
        {
            // Units match regardless of case. gr finds the GR-to-KG row, so 500 / 1000 = 0.5, and
            // CC finds the cc-to-LT row, so 250 / 1000 = 0.25.
            Assert.Equal(0.5m, Utilidades.GetTamanoGranel(Conversiones(), "500", "gr"));
            Assert.Equal(0.25m, new S_Convertir().getTamanoGranel(Conversiones(), "250", "CC"));
            // A unit with no row, such as UN, keeps both its size and its unit.
            Assert.Equal(3m, Utilidades.GetTamanoGranel(Conversiones(), "3", "UN"));
            Assert.Equal("KG", Utilidades.GetUnidadMedidaGranel(Conversiones(), "GR"));
            Assert.Equal("UN", Utilidades.GetUnidadMedidaGranel(Conversiones(), "UN"));
            // Although one row leads from LT to KG, it is not applied here, so 2 stays 2 and the
            // unit stays LT.
            Assert.Equal(2m, Utilidades.GetTamanoGranel(Conversiones(), "2", "LT"));
            Assert.Equal(2m, new S_Convertir().getTamanoGranel(Conversiones(), "2", "lt"));
            Assert.Equal("LT", Utilidades.GetUnidadMedidaGranel(Conversiones(), "LT"));
        }

        [Fact]
        public void ConvertirUnidadMedida_AplicaElFactorDeLaConversion()
        {
            // kg matches the KG-to-GR row with *, so 2 × 1000 = 2000. Equal units return the
            // amount unchanged, and GR to KG divides, so 1500 / 1000 = 1.5. A pair with no row,
            // such as GR to TON, leaves 7 as it is.
            Assert.Equal(2000m, Utilidades.ConvertirUnidadMedida(Conversiones(), "2", "kg", "GR"));
            Assert.Equal(2m, Utilidades.ConvertirUnidadMedida(Conversiones(), "2", "KG", "kg"));
            Assert.Equal(1.5m, new S_Convertir().convertirUnidadMedida(Conversiones(), "1500", "GR", "KG"));
            Assert.Equal(7m, new S_Convertir().convertirUnidadMedida(Conversiones(), "7", "GR", "TON"));
        }

        [Fact]
        public void ConvertirAListviewItem_TraduceLosBooleanos()
        {
            // Boolean cells become Si or No, and all other cells keep their text, in column order.
            DataTable tabla = new DataTable();
            tabla.Columns.Add("Nombre");
            tabla.Columns.Add("Activo", typeof(bool));
            tabla.Columns.Add("Ciudad");
            tabla.Rows.Add("Ana", true, "Talca");
            tabla.Rows.Add("Luis", false, "Curicó");

            foreach (ListViewItem[] items in new[] { Utilidades.ConvertirAListviewItem(tabla), new S_Convertir().DataTable_a_ListviewItem(tabla) })
            {
                Assert.Equal(new[] { "Ana", "Si", "Talca" }, items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
                Assert.Equal(new[] { "Luis", "No", "Curicó" }, items[1].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
            }
        }
    }
}
