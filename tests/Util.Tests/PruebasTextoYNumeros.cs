/*
 * Tests the text and number helpers of Utilidades and their S_Convertir counterparts: thousands
 * grouping, capitalisation, decimal parsing, camel-case splitting and Latin-1 bytes round-tripped
 * through a temp file. Decimal inputs are built from the current separator, so results hold under
 * any culture.
 */
using System.IO;
using Xunit;

namespace Util.Tests
{
    public class PruebasTextoYNumeros
    {
        /// <summary>
        /// Read once for the class and joined into the decimal inputs below.
        /// </summary>
        private static readonly string sep = Utilidades.getSeparadorDecimales();

        [Fact]
        public void ConvertirAMoneda_SeparaMilesYConservaSignoYDecimales()
        {
            Assert.Equal("1.234.567", Utilidades.ConvertirAMoneda("1234567"));
            // The output always uses a comma for decimals and a point for thousands, whatever
            // separator the input used.
            Assert.Equal("-1.234,5", Utilidades.ConvertirAMoneda("-1234" + sep + "5"));
            // A hyphen inside the number is kept, and only the digits before it are grouped.
            Assert.Equal("12.345-67", Utilidades.ConvertirAMoneda("12345-67"));
            Assert.Equal("-1.234.567,89", new S_Convertir().ToMoneda("-1234567,89"));
            Assert.Equal("999", new S_Convertir().ToMoneda("999"));
        }

        [Fact]
        public void ConvertirACapital_PoneMayusculaInicialEnCadaPalabra()
        {
            Assert.Equal("Hola Mundo", Utilidades.ConvertirACapital("hOLA mUNDO"));
            Assert.Equal("Hola Mundo", new S_Convertir().ToCapital("HOLA MUNDO"));
        }

        [Fact]
        public void ConvertirADecimal_DevuelveCeroSiNoEsNumero()
        {
            Assert.Equal(12.5m, Utilidades.ConvertirADecimal("12" + sep + "5"));
            // Text that does not parse yields 0 rather than throwing.
            Assert.Equal(0m, Utilidades.ConvertirADecimal("doce"));
        }

        [Fact]
        public void AgregarEspaciosEnLetraCapital_SeparaPalabrasYRespetaAcronimos()
        {
            Assert.Equal("Mi Nombre XML Nuevo", Utilidades.AgregarEspaciosEnLetraCapital("MiNombreXMLNuevo", true));
            // With false, an acronym stays joined to the capitalised word that follows it.
            Assert.Equal("Mi Nombre XMLNuevo", new S_Convertir().agregarEspaciosEnLetraCapital("MiNombreXMLNuevo", false));
            Assert.Equal(string.Empty, Utilidades.AgregarEspaciosEnLetraCapital(null, true));
        }

        [Fact]
        public void Bytes_UsanLatin1YSeGuardanEnArchivo()
        {
            byte[] bytes = Utilidades.GetBytesDesdeString("ñá");
            string ruta = Path.GetTempFileName();
            Utilidades.GuardarBytesEnArchivo(ruta, bytes);

            // Under Latin-1, each of these characters is one byte.
            Assert.Equal(new byte[] { 0xF1, 0xE1 }, bytes);
            Assert.Equal("ñá", Utilidades.GetStringDesdeBytes(Utilidades.GetBytesDesdeArchivo(ruta)));
            File.Delete(ruta);
        }
    }
}
