/*
 * The constructor builds the whole dialog in code and then blocks in ShowDialog until the user
 * closes it, so creating an instance is the entire call. Passing an exception sets the client
 * height to 250 pixels instead of 130 and adds a read-only box below the text with the exception's
 * message and stack trace.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Util
{
    // Formulario modal que muestra un mensaje con el ícono y el título de su tipo y, si se entrega,
    // el detalle de la excepción. Se muestra solo desde el constructor.
    public class Mensaje : Form
    {
        public Mensaje(TipoMensaje tipo, string mensaje, Exception ex, Form padre)
        {
            // Any type other than Error gets the information title, and the icon below follows the
            // same test.
            this.Text = tipo == TipoMensaje.Error ? "Error" : "Información";
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.ClientSize = new Size(420, ex == null ? 130 : 250);

            PictureBox icono = new PictureBox();
            icono.Image = (tipo == TipoMensaje.Error ? SystemIcons.Error : SystemIcons.Information).ToBitmap();
            icono.Location = new Point(12, 12);
            icono.Size = new Size(32, 32);

            Label texto = new Label();
            texto.Text = mensaje;
            texto.Location = new Point(56, 12);
            texto.Size = new Size(352, 70);

            Button aceptar = new Button();
            aceptar.Text = "Aceptar";
            // DialogResult OK makes a click close the modal form, and AcceptButton lets Enter do
            // the same.
            aceptar.DialogResult = DialogResult.OK;
            // This depends on the height set above: 130 minus 35 gives 95 without an exception,
            // and 250 minus 35 gives 215 with one.
            aceptar.Location = new Point(333, this.ClientSize.Height - 35);
            this.AcceptButton = aceptar;

            this.Controls.Add(icono);
            this.Controls.Add(texto);
            this.Controls.Add(aceptar);

            if (ex != null)
            {
                TextBox detalle = new TextBox();
                detalle.Multiline = true;
                detalle.ReadOnly = true;
                detalle.ScrollBars = ScrollBars.Vertical;
                detalle.Text = ex.Message + Environment.NewLine + ex.StackTrace;
                detalle.Location = new Point(12, 88);
                detalle.Size = new Size(396, 118);
                this.Controls.Add(detalle);
            }

            this.ShowDialog(padre);
        }
    }
}
