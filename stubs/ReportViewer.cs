/*
 * Stand-in simple de Microsoft.Reporting.WinForms (el visor de informes RDLC, un renderizador que
 * NuGet no sirve). Solo tiene los miembros que llama Utilidades: LocalReport.Render devuelve, para
 * cualquier formato, un texto hecho con los parámetros y las filas de sus fuentes de datos, y el
 * ReportViewer muestra ese texto. PrintDialog muestra el diálogo de impresión de Windows Forms.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public enum DisplayMode { Normal, PrintLayout }

    public enum ZoomMode { FullPage, PageWidth, Percent }

    public class ReportDataSource
    {
        public ReportDataSource(string name, DataTable value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public DataTable Value { get; set; }
    }

    public class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class LocalReport
    {
        private readonly List<ReportParameter> parametros = new List<ReportParameter>();

        public string ReportDefinition { get; private set; }
        public bool EnableExternalImages { get; set; }
        public IList<ReportDataSource> DataSources { get; } = new List<ReportDataSource>();

        public void LoadReportDefinition(Stream definicion)
        {
            ReportDefinition = new StreamReader(definicion).ReadToEnd();
        }

        public void SetParameters(IEnumerable<ReportParameter> parametros)
        {
            this.parametros.AddRange(parametros);
        }

        public byte[] Render(string format)
        {
            var texto = new StringBuilder();
            foreach (ReportParameter p in parametros)
                texto.AppendLine(p.Name + ": " + p.Value);
            foreach (ReportDataSource fuente in DataSources)
            {
                texto.AppendLine("[" + fuente.Name + "]");
                texto.AppendLine(string.Join("\t", fuente.Value.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
                foreach (DataRow fila in fuente.Value.Rows)
                    texto.AppendLine(string.Join("\t", fila.ItemArray));
            }
            return Encoding.UTF8.GetBytes(texto.ToString());
        }
    }

    public class ReportViewer : Control
    {
        private readonly TextBox pagina = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both };

        public ReportViewer()
        {
            Controls.Add(pagina);
        }

        public bool ShowToolBar { get; set; } = true;
        public LocalReport LocalReport { get; } = new LocalReport();
        public ZoomMode ZoomMode { get; set; } = ZoomMode.Percent;

        public void SetDisplayMode(DisplayMode modo)
        {
            // El texto del informe se muestra igual en cualquier modo.
        }

        public void RefreshReport()
        {
            pagina.WordWrap = ZoomMode == ZoomMode.PageWidth;
            pagina.Text = Encoding.UTF8.GetString(LocalReport.Render("TEXT"));
        }

        public DialogResult PrintDialog()
        {
            using (var dialogo = new PrintDialog())
                return dialogo.ShowDialog();
        }
    }
}
