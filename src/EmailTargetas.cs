/*
 * Transfer objects passed between Email and its callers: a message with addresses, subject,
 * bodies, date and attachments, plus one attachment's bytes and name.
 */
using System;
using System.Collections.Generic;

namespace Util
{
    public class EmailMensaje
    {
        public System.Net.Mail.MailAddress De { get; set; }
        public List<System.Net.Mail.MailAddress> Para { get; set; }

        private List<System.Net.Mail.MailAddress> _ResponderA;
        /// <summary>
        /// The getter creates an empty list on first read, so CrearMensaje can loop over ResponderA
        /// without a null check. Assigning null resets it to empty on the next read.
        /// </summary>
        public List<System.Net.Mail.MailAddress> ResponderA {
            get
            {
                if (_ResponderA == null)
                    _ResponderA = new List<System.Net.Mail.MailAddress>();
                return _ResponderA;
            }
            set
            {
                _ResponderA = value;
            }
        }
        public string Asunto { get; set; }
        public string Mensaje { get; set; }

        private string _Mensaje_HTML;
        /// <summary>
        /// Reads as an empty string instead of null, and CrearMensaje relies on this to choose the
        /// plain-text body when no HTML is set.
        /// </summary>
        public string Mensaje_HTML
        {
            get
            {
                if (_Mensaje_HTML == null)
                    _Mensaje_HTML = string.Empty;
                return _Mensaje_HTML;
            }
            set
            {
                _Mensaje_HTML = value;
            }
        }

        private List<EmailAdjunto> _Adjuntos;
        /// <summary>
        /// Created empty on first read, like ResponderA. Para has no such default and must be set
        /// before sending.
        /// </summary>
        public List<EmailAdjunto> Adjuntos
        {
            get
            {
                if (_Adjuntos == null)
                    _Adjuntos = new List<EmailAdjunto>();
                return _Adjuntos;
            }
            set
            {
                _Adjuntos = value;
            }
        }

        public DateTime Fecha { get; set; }
    }

    public class EmailAdjunto
    {
        public byte[] Adjunto { get; set; }
        public string NombreArchivo { get; set; }
        public MimeKit.ContentType ContentType { get; set; }
    }
}
