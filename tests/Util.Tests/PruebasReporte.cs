/*
 * Runs the test executable again under mono in its report mode, pointing it at a fresh temporary
 * folder. The test then checks what that child process prints and exports. From the child's output
 * it keeps the lines starting with ZOOM and DIALOGO. It checks the order of the zoom modes, the
 * report contents, two export confirmations, a print dialog, and a final error for a missing
 * report file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Util.Tests
{
    public class PruebasReporte
    {
        [Fact]
        public void AbrirReporteRDLC_MuestraExportaYAjustaElZoom()
        {
            string carpeta = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(carpeta);
            // The paths are quoted so that folders with spaces stay single arguments. The second
            // argument tells the child where to export.
            ProcessStartInfo inicio = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Util.Tests.exe") + "\" reporte \"" + carpeta + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            string[] salida;
            using (Process proceso = Process.Start(inicio))
            {
                // All output is read before WaitForExit, so a full output pipe cannot block the
                // child while the parent waits. Trailing carriage returns are trimmed so
                // Windows-style line ends still compare equal.
                salida = proceso.StandardOutput.ReadToEnd().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
                proceso.WaitForExit();
            }
            string[] dialogos = salida.Where(l => l.StartsWith("DIALOGO ")).ToArray();

            Assert.Equal(new[] { "ZOOM Percent", "ZOOM PageWidth", "ZOOM Percent" }, salida.Where(l => l.StartsWith("ZOOM ")));
            // Dialog positions matter: 0 is the report view, 2 and 4 are the export confirmations,
            // 5 is the print dialog, and the last one is the error.
            Assert.StartsWith("DIALOGO Informe de prueba", dialogos[0]);
            Assert.Contains("Titulo: Ventas de marzo | [Ventas] | Producto\tTotal | Harina\t1200 | Azúcar\t950", dialogos[0]);
            Assert.Contains("El archivo fue exportado exitosamente.", dialogos[2]);
            Assert.Contains("El archivo fue exportado exitosamente.", dialogos[4]);
            // The exported PDF and Excel files are read as text and must contain the report rows.
            Assert.Contains("Harina\t1200", File.ReadAllText(Path.Combine(carpeta, "Reporte.pdf")));
            Assert.Contains("Azúcar\t950", File.ReadAllText(Path.Combine(carpeta, "Reporte.xlsx")));
            Assert.StartsWith("DIALOGO Print", dialogos[5]);
            Assert.StartsWith("DIALOGO Error", dialogos.Last());
            Assert.Contains("No se encontró el archivo de reporte 'NoExiste.rdlc' en el proyecto 'Util.Tests'", dialogos.Last());
            Directory.Delete(carpeta, true);
        }
    }
}
