using System.Drawing;
using System.Windows.Forms;

namespace Util
{
    // Formulario modal que muestra un texto de solo lectura. Se muestra solo desde el constructor.
    public class VisualizadorTexto : Form
    {
        public VisualizadorTexto(string texto, Form padre)
        {
            this.Text = "Visualizador de texto";
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(640, 480);

            TextBox caja = new TextBox();
            caja.Multiline = true;
            caja.ReadOnly = true;
            caja.ScrollBars = ScrollBars.Both;
            caja.Dock = DockStyle.Fill;
            caja.Text = texto;
            this.Controls.Add(caja);

            this.ShowDialog(padre);
        }
    }
}
