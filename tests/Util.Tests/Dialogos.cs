using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Util.Tests
{
    // Ayudante de las pruebas: ejecuta una acción que abre diálogos modales y entrega cada diálogo
    // que se abre a "responder", que lo lee y lo cierra (por defecto, solo lo cierra).
    internal static class Dialogos
    {
        public static List<string> Ejecutar(Action accion, Action<Form> responder = null)
        {
            List<Form> vistos = new List<Form>();
            List<string> textos = new List<string>();
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form dialogo = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !vistos.Contains(f));
                if (dialogo == null)
                    return;
                vistos.Add(dialogo);
                textos.Add(Textos(dialogo));
                if (responder != null)
                    responder(dialogo);
                else
                    dialogo.Close();
            };
            timer.Start();
            try
            {
                accion();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            return textos;
        }

        // El título y los textos de todos los controles, uno por línea. El MessageBox de Mono
        // dibuja su texto en vez de ponerlo en un control: se lee de su campo.
        public static string Textos(Control control)
        {
            object pintado = control.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(control);
            return string.Join("\n", new[] { control.Text, (string)pintado }.Where(t => t != null).Concat(control.Controls.Cast<Control>().Select(Textos)));
        }

        public static T Buscar<T>(Control control, Func<T, bool> condicion = null) where T : Control
        {
            foreach (Control hijo in control.Controls)
            {
                if (hijo is T encontrado && (condicion == null || condicion(encontrado)))
                    return encontrado;
                T enHijo = Buscar(hijo, condicion);
                if (enHijo != null)
                    return enHijo;
            }
            return null;
        }
    }
}
