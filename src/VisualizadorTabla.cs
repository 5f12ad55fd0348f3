using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Util
{
    // Formulario modal que muestra las filas de una tabla en una grilla de solo lectura. Se muestra
    // solo desde el constructor.
    public class VisualizadorTabla : Form
    {
        public VisualizadorTabla(DataTable datos, Form padre)
        {
            this.Text = "Visualizador de tabla";
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(800, 480);

            DataGridView grilla = new DataGridView();
            grilla.ReadOnly = true;
            grilla.AllowUserToAddRows = false;
            grilla.AllowUserToDeleteRows = false;
            grilla.Dock = DockStyle.Fill;
            grilla.DataSource = datos;
            this.Controls.Add(grilla);

            this.ShowDialog(padre);
        }
    }
}
