/*
 * Main fills a two-row sales table and a set of parameters, then runs AbrirReporteRDLC inside
 * Dialogos.Ejecutar so that Responder handles every modal dialog it opens. Next it asks for a
 * report resource that does not exist and only closes whatever dialog appears. Each collected
 * dialog text is printed as one "DIALOGO" line on standard output, and Main returns 0 once it
 * finishes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;

namespace Util.Tests
{
    // AbrirReporteRDLC lee el .rdlc del ensamblado de entrada, así que PruebasReporte lo prueba en
    // un proceso propio: "Util.Tests.exe reporte <carpeta>" abre el informe embebido, lee la vista
    // previa, usa cada botón de la barra (exportando a la carpeta) y escribe lo que vio.
    internal static class Programa
    {
        static int Main(string[] args)
        {
            // args[0] is the mode word and the folder is second, so fewer than two arguments throw
            // IndexOutOfRangeException.
            string carpeta = args[1];
            DataTable ventas = new DataTable();
            ventas.Columns.Add("Producto");
            ventas.Columns.Add("Total", typeof(int));
            ventas.Rows.Add("Harina", 1200);
            ventas.Rows.Add("Azúcar", 950);
            // The null value sends that case through AbrirReporteRDLC as well.
            var parametros = new Dictionary<string, string> { { "Titulo", "Ventas de marzo" }, { "Nulo", null } };

            List<string> textos = Dialogos.Ejecutar(() => Utilidades.AbrirReporteRDLC("Util.Tests.Informe.rdlc", "Ventas", ventas, null, "Informe de prueba", parametros),
                d => Responder(d, carpeta));
            textos.AddRange(Dialogos.Ejecutar(() => Utilidades.AbrirReporteRDLC("NoExiste.rdlc", new Dictionary<string, DataTable>())));
            foreach (string texto in textos)
                Console.WriteLine("DIALOGO " + texto.Replace("\r", "").Replace("\n", " | "));
            return 0;
        }

        private static void Responder(Form dialogo, string carpeta)
        {
            if (dialogo.Text == "Informe de prueba")
            {
                // Los botones abren sus propios diálogos: se pulsan después de este Tick.
                dialogo.BeginInvoke(new Action(() =>
                {
                    ReportViewer visor = Dialogos.Buscar<ReportViewer>(dialogo);
                    Console.WriteLine("ZOOM " + visor.ZoomMode);
                    // Zoom is printed before and after each of two presses, which shows how the
                    // button changes ZoomMode.
                    Pulsar(dialogo, "Ajustar Zoom");
                    Console.WriteLine("ZOOM " + visor.ZoomMode);
                    Pulsar(dialogo, "Ajustar Zoom");
                    Console.WriteLine("ZOOM " + visor.ZoomMode);
                    Pulsar(dialogo, "Guardar PDF");
                    Pulsar(dialogo, "Exportar Excel");
                    Pulsar(dialogo, "Imprimir");
                    dialogo.Close();
                }));
            }
            else if (Dialogos.Buscar<Button>(dialogo, b => b.Text == "Save") != null)
            {
                ComboBox nombre = Dialogos.Buscar<ComboBox>(dialogo, c => c.DropDownStyle == ComboBoxStyle.DropDown);
                // The editable combo holds the file name, and putting the folder in front makes
                // the export land there.
                nombre.Text = Path.Combine(carpeta, nombre.Text);
                Dialogos.Buscar<Button>(dialogo, b => b.Text == "Save").PerformClick();
            }
            else
                dialogo.Close();
        }

        private static void Pulsar(Form formulario, string boton)
        {
            Dialogos.Buscar<ToolStrip>(formulario).Items.Cast<ToolStripItem>().First(i => i.Text.Contains(boton)).PerformClick();
        }
    }
}
