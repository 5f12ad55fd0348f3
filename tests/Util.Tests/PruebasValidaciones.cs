/*
 * Table-driven validation of S_Rut and S_Patente, pairing accepted inputs with near-identical
 * rejected ones.
 */
using Xunit;

namespace Util.Tests
{
    public class PruebasValidaciones
    {
        /// <summary>
        /// The same body 10000013 passes with k and fails with 0. Dots are optional and a lowercase
        /// k is accepted.
        /// </summary>
        [Theory]
        [InlineData("11.111.111-1", true)]
        [InlineData("12345678-5", true)]
        [InlineData("10.000.013-k", true)]
        [InlineData("10000004-0", true)]
        [InlineData("10000013-0", false)]
        [InlineData("12345678-X", false)]
        [InlineData("", false)]
        public void S_Rut_Validar_CompruebaElDigitoVerificador(string rut, bool esperado)
        {
            Assert.Equal(esperado, new S_Rut().Validar(rut));
        }

        /// <summary>
        /// Both plate shapes are covered: two letters and four digits, and four letters and two
        /// digits. Lowercase letters pass, and too few characters fail.
        /// </summary>
        [Theory]
        [InlineData("AA.12.34-8", true)]
        [InlineData("AA1234-7", false)]
        [InlineData("bcdf12-9", true)]
        [InlineData("BCDF12-5", false)]
        [InlineData("BC1-1", false)]
        [InlineData("BY1234-5", true)]
        [InlineData("LE1234-8", true)]
        [InlineData("DV1234-1", true)]
        public void S_Patente_Validar_CompruebaAmbosSistemas(string patente, bool esperado)
        {
            Assert.Equal(esperado, new S_Patente().Validar(patente));
        }
    }
}
