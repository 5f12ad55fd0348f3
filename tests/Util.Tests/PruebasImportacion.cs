/*
 * Checks the importers of Utilidades: delimited text files read into a DataTable, HTML tables
 * parsed from a string, and a page fetched over HTTP. Archivo creates the temporary files. The
 * HTTP test serves one response from a local HttpListener on a free port.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Util.Tests
{
    public class PruebasImportacion
    {
        /// <summary>
        /// Writes the content as UTF-8 to a new temporary file and returns its path. The files are
        /// not deleted afterwards.
        /// </summary>
        private static string Archivo(string contenido)
        {
            string ruta = Path.GetTempFileName();
            File.WriteAllText(ruta, contenido, Encoding.UTF8);
            return ruta;
        }

        [Fact]
        public void ImportarCSV_ConEncabezadoYDelimitadorDeTexto()
        {
            // The quoted first value contains the delimiter yet stays one field. The header line
            // names the columns, and the trailing newline adds no row.
            string ruta = Archivo("Nombre;Ciudad\n\"Pérez; Juan\";Talca\nAna;Chillán\n");

            DataTable tabla = Utilidades.ImportarCSVaDataTable(ruta, ";", "\"", 0, true);

            Assert.Equal(new[] { "Nombre", "Ciudad" }, tabla.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new object[] { "Pérez; Juan", "Talca" }, tabla.Rows[0].ItemArray);
            Assert.Equal(2, tabla.Rows.Count);
        }

        [Fact]
        public void ImportarCSV_SinEncabezadoSaltandoFilas()
        {
            string ruta = Archivo("titulo,x\n1,2\n3,4\n");

            // Skipping one line drops titulo,x, and with the header flag off, both remaining lines
            // become data. The two fields on each line give two columns.
            DataTable tabla = Utilidades.ImportarCSVaDataTable(ruta, ",", string.Empty, 1, false);

            Assert.Equal(2, tabla.Columns.Count);
            Assert.Equal(new[] { "1,2", "3,4" }, tabla.Rows.Cast<DataRow>().Select(r => r[0] + "," + r[1]));
        }

        [Fact]
        public void ImportarTablaHTML_TomaEncabezadosYFilas()
        {
            // The th cells name the columns, and each row of td cells becomes a data row. A table
            // with only headers gives no rows, and a table with no th cells treats its first row
            // as data.
            DataTable tabla = Utilidades.ImportarTablaHTMLaDataTable(
                "<table><tr><th>Código</th><th>Nombre</th></tr><tr><td>1</td><td>Ana</td></tr><tr><td>2</td><td>Luis</td></tr></table>");

            Assert.Equal(new[] { "Código", "Nombre" }, tabla.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new object[] { "2", "Luis" }, tabla.Rows[1].ItemArray);
            Assert.Empty(Utilidades.ImportarTablaHTMLaDataTable("<table><tr><th>Código</th></tr></table>").Rows);
            Assert.Equal(new object[] { "1", "Ana" }, Utilidades.ImportarTablaHTMLaDataTable("<table><tr><td>1</td><td>Ana</td></tr></table>").Rows[0].ItemArray);
        }

        [Fact]
        public void GetHTMLfromURL_LeeLaPaginaEnUTF8()
        {
            // Port 0 lets the system pick a free port. The listener is then stopped so
            // HttpListener can bind that same port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            int puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            using (HttpListener servidor = new HttpListener())
            {
                servidor.Prefixes.Add("http://127.0.0.1:" + puerto + "/");
                servidor.Start();
                // The background task answers exactly one request, and GetContext blocks until the
                // call below arrives.
                Task.Run(() =>
                {
                    HttpListenerContext contexto = servidor.GetContext();
                    // The body holds non-ASCII letters, so the equality check only passes if the
                    // page is decoded as UTF-8.
                    byte[] cuerpo = Encoding.UTF8.GetBytes("<html>ñandú</html>");
                    contexto.Response.OutputStream.Write(cuerpo, 0, cuerpo.Length);
                    contexto.Response.Close();
                });

                Assert.Equal("<html>ñandú</html>", Utilidades.GetHTMLfromURL("http://127.0.0.1:" + puerto + "/pagina"));
            }
        }
    }
}
