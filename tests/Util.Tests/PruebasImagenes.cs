/*
 * Checks the image output of Utilidades. Barcodes are generated and then decoded with the ZXing
 * reader to confirm their format and content. A small bitmap is written as PCX, and its bytes are
 * read back from a temporary file.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;
using ZXing;

namespace Util.Tests
{
    public class PruebasImagenes
    {
        /// <summary>
        /// Each sample value is valid for its symbology, check digits included, so the reader can
        /// decode it back to the same text.
        /// </summary>
        [Theory]
        [InlineData(TipoCodigoBarra.CODE128, "ABC-123", BarcodeFormat.CODE_128)]
        [InlineData(TipoCodigoBarra.EAN13, "5901234123457", BarcodeFormat.EAN_13)]
        [InlineData(TipoCodigoBarra.EAN8, "96385074", BarcodeFormat.EAN_8)]
        [InlineData(TipoCodigoBarra.UPCA, "036000291452", BarcodeFormat.UPC_A)]
        [InlineData(TipoCodigoBarra.UPCE, "01234565", BarcodeFormat.UPC_E)]
        public void GetCodigoBarra_GeneraElFormatoPedido(TipoCodigoBarra tipo, string valor, BarcodeFormat formato)
        {
            using (Bitmap bmp = Utilidades.GetCodigoBarra(tipo, valor, 300, 100))
            {
                BarcodeReader lector = new BarcodeReader();
                // PureBarcode tells ZXing that the image holds only the barcode, with no
                // surrounding content to search.
                lector.Options.PureBarcode = true;
                Result leido = lector.Decode(bmp);

                Assert.Equal(formato, leido.BarcodeFormat);
                Assert.Equal(valor, leido.Text);
            }
        }

        [Fact]
        public void ConvertirAPcx_EscribeCabeceraYLineasMonocromas()
        {
            string ruta = Path.GetTempFileName();
            // A 10 by 2 white bitmap with one black pixel in the top left corner.
            using (Bitmap bmp = new Bitmap(10, 2))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    g.Clear(Color.White);
                bmp.SetPixel(0, 0, Color.Black);
                Utilidades.ConvertirAPcx(bmp, ruta);
            }
            byte[] pcx = File.ReadAllBytes(ruta);
            // The file is removed before the assertions run, so a failing check does not leave it
            // behind.
            File.Delete(ruta);

            // The checks compare bytes at fixed offsets, and everything from byte 128 onwards,
            // against expected values.
            Assert.Equal(new byte[] { 0x0A, 5, 1, 1 }, pcx.Take(4));
            Assert.Equal(new byte[] { 9, 0, 1, 0 }, pcx.Skip(8).Take(4));
            Assert.Equal(2, pcx[66]);
            Assert.Equal(new byte[] { 0x7F, 0xC1, 0xFF, 0xC1, 0xFF, 0xC1, 0xFF }, pcx.Skip(128));
        }
    }
}
