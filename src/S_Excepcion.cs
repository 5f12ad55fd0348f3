/*
 * Shows message boxes rather than carrying error data. The string-typed constructors display an
 * error, information or warning dialog as soon as the object is built, chosen by the codes "E",
 * "I" and "A". Pregunta asks a Yes/No question.
 */
using System.Windows.Forms;
using System;

namespace Util
{
    public class S_Excepcion : Exception
    {
        public S_Excepcion(string tipo, string mensaje)
        {
            this.Mensaje(tipo, mensaje, "");
        }

        public S_Excepcion(string tipo, string mensaje, string titulo)
        {
            this.Mensaje(tipo, mensaje, titulo);
        }

        public S_Excepcion()
        {

        }

        /// <summary>
        /// Hands display to Util.Mensaje, wrapping detalle in a new Exception and passing the
        /// parent form.
        /// </summary>
        public S_Excepcion(TipoMensaje tipo, string mensaje, string detalle, Form padre)
        {
            new Util.Mensaje(tipo, mensaje, new Exception(detalle), padre);
        }

        /// <summary>
        /// Codes other than "E", "I" and "A" show nothing; a null or empty titulo falls back to a
        /// default caption for each type.
        /// </summary>
        private void Mensaje(string tipo, string mensaje, string titulo)
        {
            if (tipo.Equals("E"))
            {
                if (titulo == null || titulo.Equals("")) titulo = "Error";
                MessageBox.Show(mensaje, titulo, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else if (tipo.Equals("I"))
            {
                if (titulo == null || titulo.Equals("")) titulo = "Información";
                MessageBox.Show(mensaje, titulo, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else if (tipo.Equals("A"))
            {
                if (titulo == null || titulo.Equals("")) titulo = "Advertencia";
                MessageBox.Show(mensaje, titulo, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        /// <summary>
        /// Returns DialogResult.Yes or No; an instance from the parameterless constructor can call
        /// it without showing another dialog first.
        /// </summary>
        public DialogResult Pregunta(string mensaje, string titulo)
        {
            if (titulo == null || titulo.Equals("")) titulo = "Pregunta";
            return MessageBox.Show(mensaje, titulo, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
    }
}
