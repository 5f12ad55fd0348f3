/*
 * Integration tests for Email against local mail servers (SMTP on 2587, IMAP on 2993), the OAuth
 * endpoints named in the app settings, and the test database. Autorizar stores tokens with a
 * chosen issue time, so a test can start from either a fresh or an expired token. The
 * ValidarConexionOAuth tests check reuse, refresh and fallback to authorization. The mail tests
 * send through EnviarEmail and read back with GetEmails, filtering on a new GUID mark so each test
 * sees only its own messages in the shared INBOX.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Util.Tests
{
    // Corren contra los stand-ins de Gmail (SMTP e IMAP), del inicio de sesión de Google y de SQL
    // Server, que inicia el comando de pruebas.
    public class PruebasCorreo
    {
        private const string Usuario = "usuario@pruebas.cl";
        private const string ClienteId = "cliente-pruebas.apps.googleusercontent.com";

        /// <summary>
        /// Each call makes a new Email with its own connection, so tokens pass between instances
        /// only through the database.
        /// </summary>
        private static Email Correo()
        {
            return new Email(new EmailConfig
            {
                ServidorSaliente = "localhost", PuertoSaliente = 2587, ServidorEntrante = "localhost", PuertoEntrante = 2993,
                UsuarioMail = Usuario, ClientID = ClienteId, ClientSecret = "secreto-pruebas"
            }, S_ConexionBD.getConexion());
        }

        private static EmailConfig Guardados()
        {
            Email email = Correo();
            email.getTokens();
            return email.EmailConfig;
        }

        // Hace de usuario en el navegador (Mono 6.8 no abre uno: ver README): pide un código al
        // stand-in del inicio de sesión, lo canjea y guarda los tokens con la hora de emisión dada.
        private static async Task<EmailConfig> Autorizar(DateTime emision)
        {
            // Redirects are not followed, so the code can be read from the Location header instead
            // of being carried to the redirect URI.
            using (HttpClient http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                string redireccion = "http://127.0.0.1:9/authorize/";
                HttpResponseMessage consentimiento = await http.GetAsync(ConfigurationManager.AppSettings["UrlAutorizacionOAuth"] +
                    "?response_type=code&client_id=" + ClienteId + "&redirect_uri=" + Uri.EscapeDataString(redireccion));
                string codigo = Uri.UnescapeDataString(Regex.Match(consentimiento.Headers.Location.Query, "code=([^&]+)").Groups[1].Value);
                // OAuth requires the same redirect_uri in the code exchange as in the
                // authorization request.
                HttpResponseMessage respuesta = await http.PostAsync(ConfigurationManager.AppSettings["UrlTokenOAuth"], new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "grant_type", "authorization_code" }, { "code", codigo }, { "redirect_uri", redireccion },
                    { "client_id", ClienteId }, { "client_secret", "secreto-pruebas" }
                }));
                JObject token = JObject.Parse(await respuesta.Content.ReadAsStringAsync());
                Email email = Correo();
                email.EmailConfig.AccessToken = (string)token["access_token"];
                email.EmailConfig.RefreshToken = (string)token["refresh_token"];
                // The issue time comes from the caller, not from the response. With the
                // 3600-second lifetime that GetAccessToken assumes, a time two hours back is
                // already expired.
                email.EmailConfig.TokenTimestampUTC = emision;
                email.setTokens();
                return email.EmailConfig;
            }
        }

        // Sin tokens que sirvan, ValidarConexionOAuth manda al usuario a autorizar: en Mono 6.8 el
        // navegador no se puede abrir y el intento llega como NotSupportedException con la URL.
        private static void AssertPideAutorizacion(Exception ex)
        {
            Assert.IsType<NotSupportedException>(ex);
            Assert.Contains(ConfigurationManager.AppSettings["UrlAutorizacionOAuth"] + "?response_type=code&client_id=" + ClienteId, ex.Message);
            // The port is not checked here, only the escaped loopback address and the scope.
            Assert.Contains("&redirect_uri=http%3A%2F%2F127.0.0.1%3A", ex.Message);
            Assert.Contains("&scope=https%3A%2F%2Fmail.google.com%2F", ex.Message);
        }

        [Fact]
        public async Task ValidarConexionOAuth_SinTokens_PideAutorizarAlUsuario()
        {
            // This clears anything left by an earlier test so that no stored token can be used.
            Correo().ClearTokens();

            AssertPideAutorizacion(await Record.ExceptionAsync(() => Correo().ValidarConexionOAuth()));
        }

        [Fact]
        public async Task ValidarConexionOAuth_UsaElTokenGuardadoYRenuevaElVencido()
        {
            EmailConfig vigente = await Autorizar(DateTime.UtcNow);
            Assert.Equal(vigente.AccessToken, await Correo().ValidarConexionOAuth());

            // This token was issued two hours ago, so ValidarConexionOAuth must renew it. A new
            // access token is returned and saved, the refresh token is kept, and the stored time
            // falls within the last five minutes.
            EmailConfig vencido = await Autorizar(DateTime.UtcNow.AddHours(-2));
            string renovado = await Correo().ValidarConexionOAuth();
            EmailConfig guardado = Guardados();

            Assert.NotEqual(vencido.AccessToken, renovado);
            Assert.Equal(renovado, guardado.AccessToken);
            Assert.Equal(vencido.RefreshToken, guardado.RefreshToken);
            Assert.True(guardado.TokenTimestampUTC > DateTime.UtcNow.AddMinutes(-5));
        }

        [Fact]
        public async Task ValidarConexionOAuth_ConRefreshTokenDesconocido_PideAutorizarDeNuevo()
        {
            Email email = Correo();
            email.EmailConfig.AccessToken = "ya29.viejo";
            // The server does not know this refresh token, so renewal fails and the call must fall
            // back to asking for authorization.
            email.EmailConfig.RefreshToken = "1//desconocido";
            email.EmailConfig.TokenTimestampUTC = DateTime.UtcNow.AddHours(-2);
            email.setTokens();

            AssertPideAutorizacion(await Record.ExceptionAsync(() => Correo().ValidarConexionOAuth()));
        }

        [Fact]
        public void SetTokens_QueFalla_NoDejaSuTransaccionEnLaConexionCompartida()
        {
            using (SqlConnection conexion = S_ConexionBD.getConexion())
            {
                conexion.Open();
                // With no UsuarioMail set, setTokens fails on an open shared connection, and the
                // check after it shows that no transaction is left pending there.
                Email email = new Email(new EmailConfig { ClientID = ClienteId }, conexion);

                Assert.Throws<Exception>(() => email.setTokens());
                Assert.Null(S_ConexionBD.GetTransaccion(conexion));
            }
        }

        [Fact]
        public async Task EnviarEmail_LlegaConDestinatariosRespuestaHtmlYAdjunto()
        {
            await Autorizar(DateTime.UtcNow);
            // The "N" format gives 32 hex digits without dashes, which makes a mark unique to this
            // run.
            string marca = Guid.NewGuid().ToString("N");
            EmailMensaje enviado = new EmailMensaje
            {
                De = new MailAddress(Usuario, "Usuario Pruebas"),
                Para = new List<MailAddress> { new MailAddress(Usuario), new MailAddress("otro@pruebas.cl", "Otro") },
                ResponderA = new List<MailAddress> { new MailAddress("respuestas@pruebas.cl") },
                Asunto = "Cotización " + marca,
                Mensaje_HTML = "<p>Adjunto la <b>cotización</b></p>"
            };
            enviado.Adjuntos.Add(new EmailAdjunto { NombreArchivo = "cotizacion.pdf", Adjunto = Encoding.ASCII.GetBytes("%PDF-1.4 prueba") });

            await Correo().EnviarEmail(enviado);
            EmailMensaje recibido = (await Correo().GetEmails("INBOX", null, marca, null, false, null)).Single();

            Assert.Equal(Usuario, recibido.De.Address);
            // Recipients come back in the order they were sent.
            Assert.Equal(new[] { Usuario, "otro@pruebas.cl" }, recibido.Para.Select(p => p.Address));
            Assert.Contains("<b>cotización</b>", recibido.Mensaje_HTML);
            EmailAdjunto adjunto = recibido.Adjuntos.Single();
            Assert.Equal("cotizacion.pdf", adjunto.NombreArchivo);
            Assert.Equal("%PDF-1.4 prueba", Encoding.ASCII.GetString(adjunto.Adjunto));
            // Reply-To is checked on the message that CrearMensaje builds, rather than on the
            // message read back.
            Assert.Equal("respuestas@pruebas.cl", Correo().CrearMensaje(enviado).ReplyTo.Mailboxes.Single().Address);
        }

        [Fact]
        public async Task GetEmails_FiltraYMarcaComoLeidos()
        {
            await Autorizar(DateTime.UtcNow);
            string marca = Guid.NewGuid().ToString("N");
            foreach (string nombre in new[] { "ana", "luis" })
                await Correo().EnviarEmail(new EmailMensaje
                {
                    De = new MailAddress(nombre + marca + "@pruebas.cl"),
                    Para = new List<MailAddress> { new MailAddress(Usuario) },
                    Asunto = "Pedido de " + nombre + " " + marca,
                    Mensaje = "Texto de " + nombre + " " + marca
                });

            // With true, only unread messages come back and they get marked as read, so the same
            // call right after finds none. The later calls pass false and still find the messages.
            Assert.Equal(2, (await Correo().GetEmails("INBOX", null, marca, null, true, null)).Count);
            Assert.Empty(await Correo().GetEmails("INBOX", null, marca, null, true, null));
            // The second argument filters by sender, the third by subject and the fourth by body
            // text.
            Assert.Equal("ana" + marca + "@pruebas.cl", (await Correo().GetEmails("INBOX", "ana" + marca, null, null, false, null)).Single().De.Address);
            Assert.Equal("Pedido de luis " + marca, (await Correo().GetEmails("INBOX", null, "luis " + marca, null, false, null)).Single().Asunto);
            Assert.StartsWith("Texto de ana " + marca, (await Correo().GetEmails("INBOX", null, null, "de ana " + marca, false, null)).Single().Mensaje);
            // The last argument is a since date: today keeps both messages, and two days ahead
            // keeps none.
            Assert.Equal(2, (await Correo().GetEmails("INBOX", null, marca, null, false, DateTime.Today)).Count);
            Assert.Empty(await Correo().GetEmails("INBOX", null, marca, null, false, DateTime.Today.AddDays(2)));
            // An unknown folder surfaces as MailKit's FolderNotFoundException, without wrapping.
            await Assert.ThrowsAsync<MailKit.FolderNotFoundException>(() => Correo().GetEmails("Archivo", null, marca, null, false, null));
        }
    }
}
