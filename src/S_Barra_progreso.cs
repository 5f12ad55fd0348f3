/*
 * An always-on-top, fixed-size dialog that shows a message and a stepping progress bar. Callers
 * create it, call setMaximo, call aumentarBarra once per unit of work, and call cerrarBarra when
 * done. Each step recomputes the percentage shown in the title and repaints at once.
 */
using System;
using System.Windows.Forms;

namespace Util
{
    // Formulario para mostrar una barra de progreso.
    public partial class S_Barra_progreso : Form
    {
        private int contador;
        private int maximo;

        // Constructor.
        public S_Barra_progreso()
        {
            InitializeComponent();
            this.contador = 0;
        }

        // Constructor2.
        public S_Barra_progreso(String mensaje)
        {
            InitializeComponent();
            this.contador = 0;
            this.label1.Text = mensaje;
        }

        // Actualizar mensaje.
        public void setMensaje(String mensaje)
        {
            this.label1.Text = mensaje;
            this.Update();
        }

        // Asignar maximo.
        public void setMaximo(int maximo)
        {
            this.progressBar1.Maximum = maximo;
            this.maximo = maximo;
        }

        // Aumentar barra.
        public void aumentarBarra()
        {
            this.progressBar1.PerformStep();
            this.contador++;

            // maximo starts at zero, so setMaximo must run first. With maximo 3, one step gives
            // 1/3 * 100 = 33.3, which is truncated to 33%.
            int n_progreso = (int)(((float)this.contador / this.maximo) * 100);
            this.Text = "Progreso: " + n_progreso.ToString() + "%";
            this.Update();
        }

        // Cerrar barra.
        public void cerrarBarra()
        {
            this.Dispose();
        }
    }
}
