/*
 * Checks the library's message dialogs, the text and table viewers and the progress bar form. Most
 * tests pass the code that opens a dialog to Dialogos.Ejecutar, sometimes with a callback that
 * acts on the open dialog. They then read back the returned list of texts, taking each text as a
 * title line, a newline, then the body. The assembly attribute below turns off test
 * parallelization for every test class in this assembly, so shown forms, the clipboard and the
 * shared indicator file are never used by two tests at once.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Util.Tests
{
    public class PruebasDialogos
    {
        [Theory]
        [InlineData("E", "Error")]
        [InlineData("I", "Información")]
        [InlineData("A", "Advertencia")]
        public void S_Excepcion_MuestraElMensajeConElTituloDeSuTipo(string tipo, string titulo)
        {
            var textos = Dialogos.Ejecutar(() => new S_Excepcion(tipo, "Algo pasó"));

            Assert.Single(textos);
            Assert.StartsWith(titulo + "\n", textos[0]);
            Assert.Contains("Algo pasó", textos[0]);
        }

        [Fact]
        public void S_Excepcion_ConTituloPropio_LoUsa()
        {
            // A third constructor argument replaces the title chosen by the type code, so "E" here
            // yields "Facturación" instead of "Error".
            var textos = Dialogos.Ejecutar(() => new S_Excepcion("E", "Algo pasó", "Facturación"));

            Assert.StartsWith("Facturación\n", textos.Single());
        }

        [Fact]
        public void S_Excepcion_Pregunta_DevuelveLaRespuestaDelUsuario()
        {
            // Starting from None makes the last assertion prove that Pregunta returned the value
            // the callback set. The callback answers Yes by setting DialogResult on the open
            // dialog, which also closes a form shown modally.
            DialogResult respuesta = DialogResult.None;
            var textos = Dialogos.Ejecutar(() => respuesta = new S_Excepcion().Pregunta("¿Seguro?", null),
                d => d.DialogResult = DialogResult.Yes);

            Assert.StartsWith("Pregunta\n", textos.Single());
            Assert.Equal(DialogResult.Yes, respuesta);
        }

        [Fact]
        public void S_Excepcion_ConTipoMensaje_MuestraElMensajeUnaSolaVez()
        {
            // The dialog gets both a message and a technical detail. Assert.Single checks that
            // only one dialog opens, and the detail must appear in the same text as the message.
            var textos = Dialogos.Ejecutar(() => new S_Excepcion(TipoMensaje.Error, "No se grabó", "detalle técnico", null));

            Assert.Single(textos);
            Assert.StartsWith("Error\n", textos[0]);
            Assert.Contains("No se grabó", textos[0]);
            Assert.Contains("detalle técnico", textos[0]);
        }

        [Fact]
        public void Mensaje_Informacion_SinExcepcion_MuestraSoloElMensaje()
        {
            // A null exception argument leaves only the message. The callback closes the dialog by
            // clicking its Aceptar button, and the first line must be exactly the title.
            var textos = Dialogos.Ejecutar(() => new Mensaje(TipoMensaje.Informacion, "Listo", null, null),
                d => Dialogos.Buscar<Button>(d, b => b.Text == "Aceptar").PerformClick());

            Assert.Equal("Información", textos.Single().Split('\n')[0]);
            Assert.Contains("Listo", textos[0]);
        }

        [Fact]
        public void Visualizadores_MuestranElTextoYLasFilas()
        {
            string texto = null;
            int filas = 0;
            using (Form padre = new Form())
            {
                // The parent form is shown before the viewers, which receive it as their owner.
                padre.Show();
                Dialogos.Ejecutar(() => Utilidades.VisualizadorTexto("línea 1\r\nlínea 2", padre), d =>
                {
                    TextBox caja = Dialogos.Buscar<TextBox>(d);
                    // The text is kept only when the box is read-only, so a writable box makes the
                    // later equality check fail. The grid branch below does the same with -1.
                    texto = caja.ReadOnly ? caja.Text : null;
                    d.Close();
                });
                DataTable datos = new DataTable();
                datos.Columns.Add("Nombre");
                datos.Rows.Add("Ana");
                datos.Rows.Add("Luis");
                Dialogos.Ejecutar(() => Utilidades.VisualizadorTabla(datos, padre), d =>
                {
                    DataGridView grilla = Dialogos.Buscar<DataGridView>(d);
                    filas = grilla.ReadOnly ? grilla.Rows.Count : -1;
                    d.Close();
                });
            }

            Assert.Equal("línea 1\r\nlínea 2", texto);
            // Rows.Count includes the new-row placeholder when a grid allows adding rows. A count
            // of 2 for two data rows therefore also shows that the viewer grid has no placeholder.
            Assert.Equal(2, filas);
        }

        [Fact]
        public void S_Barra_progreso_MuestraElPorcentajeDeAvance()
        {
            // With a maximum of 3, one step is 1/3 of the way, shown as 33%, and three steps give
            // 100%. cerrarBarra must leave the form disposed.
            S_Barra_progreso barra = new S_Barra_progreso("Procesando");
            barra.Show();
            barra.setMaximo(3);
            barra.aumentarBarra();
            string despues1 = barra.Text;
            barra.aumentarBarra();
            barra.aumentarBarra();
            string alFinal = barra.Text;
            barra.cerrarBarra();

            Assert.Equal("Progreso: 33%", despues1);
            Assert.Equal("Progreso: 100%", alFinal);
            Assert.True(barra.IsDisposed);
        }
    }
}
