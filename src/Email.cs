/*
 * Sends and reads mail for one mailbox over SMTP and IMAP, authenticating both with OAuth2 access
 * tokens. The mailbox settings and current tokens live in a shared EmailConfig; getTokens fills
 * its token fields from the DatosComunes database, and setTokens and ClearTokens write token
 * changes back. EnviarEmail turns an EmailMensaje into a MimeMessage through CrearMensaje and
 * sends it. GetEmails runs the reverse path: it searches a folder, converts each hit into an
 * EmailMensaje with its attachments, and marks it read. Each network call opens and closes its own
 * client, so no connection is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Oauth2.v2;
using Google.Apis.Oauth2.v2.Data;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Net.Smtp;
using MailKit.Search;
using MimeKit;

namespace Util
{
    public partial class Email
    {
        /// <summary>
        /// Same instance exposed as EmailConfig, so token values written here by getTokens or
        /// TestToken are visible to callers and are what setTokens saves.
        /// </summary>
        private EmailConfig config;
        /// <summary>
        /// Caller-owned connection used by getTokens and setTokens; setTokens opens it only if it
        /// arrives closed and then closes it again.
        /// </summary>
        private SqlConnection conexionBD;

        public Email(EmailConfig configuracionServidorCorreo, SqlConnection conexionBD)
        {
            this.config = configuracionServidorCorreo;
            this.EmailConfig = this.config;
            this.conexionBD = conexionBD;
        }

        public EmailConfig EmailConfig { get; }

        public async Task<string> ValidarConexionOAuth()
        {
            return await GetAccessToken();
        }

       

        /// <summary>
        /// Returns true only when a non-empty token can actually authenticate against the SMTP
        /// server; every exception, including a failed refresh, save or login, is written to the
        /// console and turns into false.
        /// </summary>
        private async Task<bool> TestToken(UserCredential credencial)
        {
            bool tokenOK = false;
            try
            {
                if (credencial.Token.AccessToken != string.Empty)
                {
                    // A stale token is refreshed first, and the new token and its issue time are
                    // copied into config and saved through setTokens, so the database stays in
                    // step with what is used next.
                    if (credencial.Token.IsStale)
                    {
                        if (await credencial.RefreshTokenAsync(CancellationToken.None))
                        {
                            config.AccessToken = credencial.Token.AccessToken;
                            config.TokenTimestampUTC = credencial.Token.IssuedUtc;
                            setTokens();
                        }
                    }
                }

                // Checked again because the refresh above may have replaced the token.
                if (credencial.Token.AccessToken != string.Empty)
                {
                    using (var clientSmtp = new SmtpClient())
                    {
                        clientSmtp.SslProtocols = SslProtocols.Tls12;
                        
                        await clientSmtp.ConnectAsync(config.ServidorSaliente, config.PuertoSaliente, MailKit.Security.SecureSocketOptions.StartTls);
                        // Authenticates with config.AccessToken, which this method updates only
                        // after a successful refresh; the test ends with a clean QUIT disconnect
                        // and sends nothing.
                        await clientSmtp.AuthenticateAsync(new MailKit.Security.SaslMechanismOAuth2(config.UsuarioMail, config.AccessToken));
                        await clientSmtp.DisconnectAsync(true);
                        tokenOK = true;
                    } 
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error validando token: " + ex.Message);
            } 


            return tokenOK;
        }

        /// <summary>
        /// Builds the MIME message before any network work, so a malformed EmailMensaje (for
        /// example a null Para list) fails before a connection is made.
        /// </summary>
        public async Task EnviarEmail(EmailMensaje email)
        {
            MimeMessage mensaje = CrearMensaje(email);

            using (var clientSmtp = new SmtpClient())
            {
                clientSmtp.SslProtocols = SslProtocols.Tls12;
                // Only TLS 1.2 is allowed, and STARTTLS upgrades the plain connection on the
                // outgoing port before any credentials are sent.
                clientSmtp.Connect(config.ServidorSaliente, config.PuertoSaliente, MailKit.Security.SecureSocketOptions.StartTls);

                // Obtain new access token with refresh token
                string accessToken = await GetAccessToken();

                // The SASL XOAUTH2 mechanism pairs the mailbox user with the bearer token; the
                // server rejects the login if the token has expired.
                MailKit.Security.SaslMechanismOAuth2 oauth2 = new MailKit.Security.SaslMechanismOAuth2(config.UsuarioMail, accessToken);
                clientSmtp.Authenticate(oauth2);

                clientSmtp.Send(mensaje);
                clientSmtp.Disconnect(true);
            }
        }

        /// <summary>
        /// Returns the messages in nombreBandeja that match every non-empty filter, and marks each
        /// returned message as read on the server.
        /// </summary>
        public async Task<List<EmailMensaje>> GetEmails(string nombreBandeja, string de, string asunto, string mensaje, bool sinLeer, object fechaDesde)
        {
            using (var clientImap = new ImapClient())
            {
                string accessToken = await GetAccessToken();
                var oauth2 = new MailKit.Security.SaslMechanismOAuth2(config.UsuarioMail, accessToken);
                
                await clientImap.ConnectAsync(config.ServidorEntrante, config.PuertoEntrante, MailKit.Security.SecureSocketOptions.SslOnConnect);
                await clientImap.AuthenticateAsync(oauth2);

                var bandeja = await clientImap.GetFolderAsync(nombreBandeja);
                // Opened read-write because each fetched message gets the Seen flag at the end of
                // the loop.
                await bandeja.OpenAsync(FolderAccess.ReadWrite);


                // An empty SearchQuery matches every message, and each filter below narrows it
                // with And. With no filters and sinLeer false, the whole folder is returned.
                SearchQuery queryToImap = new SearchQuery();

                if (!string.IsNullOrEmpty(de))
                    queryToImap = queryToImap.And(SearchQuery.FromContains(de));

                if (!string.IsNullOrEmpty(asunto))
                    queryToImap = queryToImap.And(SearchQuery.SubjectContains(asunto));

                if (!string.IsNullOrEmpty(mensaje))
                    queryToImap = queryToImap.And(new TextSearchQuery(MailKit.Search.SearchTerm.BodyContains, mensaje));

                // fechaDesde is untyped, so any value Convert.ToDateTime accepts works (a DateTime
                // or a parsable string); a value it cannot convert throws here.
                if (fechaDesde != null)
                    queryToImap = queryToImap.And(SearchQuery.DeliveredAfter(Convert.ToDateTime(fechaDesde)));


                if (sinLeer)
                    queryToImap = queryToImap.And(SearchQuery.NotSeen);

                List<EmailMensaje> mensajes = new List<EmailMensaje>();

                IList<UniqueId> uids = await bandeja.SearchAsync(queryToImap);
                foreach (var uid in uids)
                {
                    MimeMessage mimeMsg = await bandeja.GetMessageAsync(uid);

                    EmailMensaje emen = new EmailMensaje();

                    // Takes only the first From entry and casts it to a mailbox, so a message with
                    // an empty From list makes First throw and ends the whole call.
                    emen.De = new System.Net.Mail.MailAddress(((MimeKit.MailboxAddress)mimeMsg.From.First()).Address, ((MimeKit.MailboxAddress)mimeMsg.From.First()).Name);

                    List<System.Net.Mail.MailAddress> paras = new List<System.Net.Mail.MailAddress>();
                    foreach (MailboxAddress ad in mimeMsg.To.Mailboxes)
                        paras.Add(new System.Net.Mail.MailAddress(ad.Address, ad.Name));
                    emen.Para = paras;

                    emen.Asunto = mimeMsg.Subject;

                    // GetTextBody returns null when the message has no part in that format, so a
                    // plain-text-only mail leaves Mensaje_HTML null and an HTML-only mail leaves
                    // Mensaje null.
                    emen.Mensaje = mimeMsg.GetTextBody(MimeKit.Text.TextFormat.Plain);
                    emen.Mensaje_HTML = mimeMsg.GetTextBody(MimeKit.Text.TextFormat.Html);
                    // DateTimeOffset.DateTime keeps the sender's local clock time and drops the
                    // offset.
                    emen.Fecha = mimeMsg.Date.DateTime;

                    List<EmailAdjunto> adjuntos = new List<EmailAdjunto>();
                    var attachments = mimeMsg.Attachments.ToList();

                    try
                    {
                        foreach (MimePart part in mimeMsg.BodyParts.OfType<MimePart>())
                        {
                            if (part.ContentType.MimeType.Contains("application"))
                            {
                                // Parts with an attachment disposition are skipped here because
                                // the second pass below adds them, so none is added twice.
                                if (part.ContentDisposition == null || !part.ContentDisposition.IsAttachment)
                                {
                                    using (MemoryStream memory = new MemoryStream())
                                    {
                                       
                                        // Read the content of the attachment
                                        await part.Content.DecodeToAsync(memory);
                                            adjuntos.Add(new EmailAdjunto()
                                            {
                                                NombreArchivo = part.FileName,
                                                Adjunto = memory.ToArray()
                                            });
                                    }
                                }
                            }
                         
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure in this pass is only logged; parts already decoded stay in the
                        // list and the second pass still runs.
                        Console.WriteLine(ex.Message + "\n" + ex.StackTrace);
                    }

                    // Second pass: real attachments. A plain part is decoded from its transfer
                    // encoding, while an attached email is written out whole as raw message bytes.
                    foreach (var attachment in attachments)
                    {
                        using (MemoryStream memory = new MemoryStream())
                        {
                            if (attachment is MimePart)
                            {
                                var part = (MimePart)attachment;

                                // Read the content of the attachment
                                await part.Content.DecodeToAsync(memory);
                               
                                adjuntos.Add(new EmailAdjunto()
                                {
                                    NombreArchivo = part.FileName,
                                    Adjunto = memory.ToArray()
                                });
                            }
                            else if (attachment is MessagePart)
                            {
                                var rfc822 = (MessagePart)attachment;

                                // Retrieve the content of the file
                                await rfc822.Message.WriteToAsync(memory);

                                // Attached emails often lack a disposition file name, so the
                                // Content-Type name is the fallback; both may be absent, leaving
                                // the name null.
                                var fileName = rfc822.ContentDisposition?.FileName ?? rfc822.ContentType.Name;
                                
                                adjuntos.Add(new EmailAdjunto()
                                {
                                    NombreArchivo = fileName,
                                    Adjunto = memory.ToArray()
                                });
                            }
                        }
                    }

                    emen.Adjuntos = adjuntos;

                    mensajes.Add(emen);
                    // Flagged only after the message is fully converted, so a message whose
                    // conversion throws stays unread on the server.
                    await bandeja.AddFlagsAsync(uid, MailKit.MessageFlags.Seen, true);
                }

                await clientImap.DisconnectAsync(true);

               
            

                return mensajes;
            }
        }

        /// <summary>
        /// Loads the stored tokens for config.UsuarioMail through getUsuariosOauth, run as the
        /// usuarioapp database user. Only the first row is read. With no row, config keeps its
        /// current values. Any error is logged and swallowed, so callers cannot tell a failed read
        /// from a missing row.
        /// </summary>
        internal void getTokens()
        {
            try
            {
                DataTable dtOauth = ConsultaBD.BuscarCualquierColumna("Nombre Usuario", this.config.UsuarioMail, string.Empty, string.Empty, string.Empty, "DatosComunes.dbo.getUsuariosOauth", "Nombre Usuario", true, "execute as user='usuarioapp'", this.conexionBD);
                if (dtOauth.Rows.Count > 0)
                {
                    config.AccessToken = dtOauth.Rows[0]["Access Token"].ToString();
                    config.RefreshToken = dtOauth.Rows[0]["Refresh Token"].ToString();
                    config.TokenTimestampUTC = Convert.ToDateTime(dtOauth.Rows[0]["Timestamp UTC"].ToString());
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + "\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Saves the user's client id, tokens and timestamp through setUsuariosOauth on the shared
        /// connection, and turns any failure into an Exception with a Spanish message.
        /// </summary>
        internal void setTokens()
        {
            SqlConnection conexion = this.conexionBD;
            SqlTransaction transaccion = null;
            bool commitTransaccion = false;
            bool cierreConexion = false;
            bool suplantando = false;

            try
            {
                if (conexion.State == System.Data.ConnectionState.Closed)
                {
                    conexion.Open();
                    cierreConexion = true;
                }

                // If S_ConexionBD.GetTransaccion returns a transaction for this connection, the
                // save joins it and leaves commit or rollback to its owner; otherwise a local
                // transaction is started and committed here.
                transaccion = S_ConexionBD.GetTransaccion(conexion);
                if (transaccion == null)
                {
                    transaccion = conexion.BeginTransaction();
                    commitTransaccion = true;
                }

                using (SqlCommand command = new SqlCommand())
                {
                    command.Connection = conexion;
                    command.Transaction = transaccion;
                    command.CommandType = System.Data.CommandType.Text;
                    // EXECUTE AS switches the session's security context to usuarioapp. It is
                    // reverted before commit so the shared connection does not keep that identity
                    // afterwards.
                    command.CommandText = "execute as user='usuarioapp'";
                    command.ExecuteNonQuery();
                    suplantando = true;

                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.CommandText = "DatosComunes.dbo.setUsuariosOauth";
                    command.Parameters.Add("@NOMBREUSUARIO", System.Data.SqlDbType.VarChar).Value = config.UsuarioMail;
                    command.Parameters.Add("@CLIENTID", System.Data.SqlDbType.VarChar).Value = config.ClientID;
                    command.Parameters.Add("@ACCESSTOKEN", System.Data.SqlDbType.VarChar).Value = config.AccessToken;
                    command.Parameters.Add("@REFRESHTOKEN", System.Data.SqlDbType.VarChar).Value = config.RefreshToken;
                    command.Parameters.Add("@TIMESTAMPUTC", System.Data.SqlDbType.DateTime).Value = config.TokenTimestampUTC;
                    command.ExecuteNonQuery();

                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = "revert";
                    command.ExecuteNonQuery();
                    suplantando = false;

                    // After a successful Commit the transaction's Connection becomes null, which
                    // stops the finally block from rolling it back.
                    if (commitTransaccion)
                        transaccion.Commit();
                }
            }
            catch (SqlException ex)
            {
                Console.WriteLine(ex.Message + "\n" + ex.StackTrace);
                // 2627 is SQL Server's duplicate-key violation. 50000 is the number SQL Server
                // gives to errors raised with a custom message, so that text is passed on
                // unchanged.
                if (ex.Number == 2627)
                    throw new Exception("Usuario de correo ya existe!", ex);
                else if (ex.Number == 50000)
                    throw new Exception(ex.Message, ex);
                else
                    throw new Exception("Error al guardar el token del usuario de correo", ex);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + "\n" + ex.StackTrace);
                throw new Exception("Error al guardar el token del usuario de correo", ex);
            }
            finally
            {
                // Si falló a medias: vuelve al usuario original y deshace la transacción propia
                if (suplantando)
                    try { new SqlCommand("revert", conexion, transaccion).ExecuteNonQuery(); } catch { }
                // Runs only when this method started the transaction and the commit was not
                // reached, so a borrowed transaction is never rolled back here.
                if (commitTransaccion && transaccion.Connection != null)
                    try { transaccion.Rollback(); } catch { }
                if (cierreConexion && conexion != null)
                    if (conexion.State != System.Data.ConnectionState.Closed) conexion.Close();
            }
        }

        /// <summary>
        /// Calls clearTokensOauth with no parameters on a fresh connection from S_ConexionBD in its
        /// own transaction, so it neither uses nor joins conexionBD.
        /// </summary>
        public void ClearTokens()
        {
            SqlConnection conexion = null;
            SqlTransaction transaccion = null;
            try
            {
                conexion = S_ConexionBD.getConexion();
                conexion.Open();
                transaccion = conexion.BeginTransaction();

                SqlCommand command = new SqlCommand();
                command.Connection = conexion;
                command.Transaction = transaccion;
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = "execute as user='usuarioapp'";
                command.ExecuteNonQuery();

                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.CommandText = "DatosComunes.dbo.clearTokensOauth";
                command.ExecuteNonQuery();

                transaccion.Commit();
            }
            catch (SqlException ex)
            {
                // Rollback sits inside try because transaccion is still null when opening the
                // connection or starting the transaction fails.
                try { transaccion.Rollback(); } catch { }
                Console.WriteLine(ex.Message);
                if (ex.Number == 2627)
                    throw new Exception("Token ya existe!", ex);
                else if (ex.Number == 50000)
                    throw new Exception(ex.Message, ex);
                else
                    throw new Exception("Error al limpiar los tokens de usuario", ex);
            }
            catch (Exception ex)
            {
                try { transaccion.Rollback(); } catch { }
                Console.WriteLine(ex.Message);
                throw new Exception("Error al limpiar los tokens de usuario", ex);
            }
            finally
            {
                if (conexion != null)
                    conexion.Close();
            }
        }

        /// <summary>
        /// Builds the MIME message: sender, recipients, reply-to list, one text body and the
        /// attachments. Para must not be null, because nothing gives it a default.
        /// </summary>
        internal MimeMessage CrearMensaje(EmailMensaje email)
        {
            var message = new MimeMessage();
            message.From.Add(new MailboxAddress(email.De.DisplayName, email.De.Address));

            foreach (System.Net.Mail.MailAddress address in email.Para)
            {
                message.To.Add(new MimeKit.MailboxAddress(address.DisplayName, address.Address));
            }

            foreach (System.Net.Mail.MailAddress address in email.ResponderA)
            {
                message.ReplyTo.Add(new MimeKit.MailboxAddress(address.DisplayName, address.Address));
            }

            message.Subject = email.Asunto;

            TextPart bodyTexto;

            // The Mensaje_HTML getter never returns null, so an unset HTML body reads as empty and
            // the plain-text Mensaje is sent instead.
            if (email.Mensaje_HTML != string.Empty)
            {
                bodyTexto = new TextPart("html")
                {
                    Text = email.Mensaje_HTML
                };
            }
            else
            {
                bodyTexto = new TextPart()
                {
                    Text = email.Mensaje
                };
            }
           
            // The body is always multipart/mixed with the text part first, even when there are no
            // attachments.
            Multipart multipart = new Multipart("mixed");
            multipart.Add(bodyTexto);

            AttachmentCollection archivosAdjuntos = new AttachmentCollection();
            foreach (EmailAdjunto adjunto in email.Adjuntos)
            {
                
                // AttachmentCollection.Add infers each part's MIME type from the file name's
                // extension, so a name like report.pdf becomes application/pdf.
                archivosAdjuntos.Add(adjunto.NombreArchivo , adjunto.Adjunto);
            }

            foreach (MimePart archivoAdjunto in archivosAdjuntos)
            {
                multipart.Add(archivoAdjunto);
            }

            message.Body = multipart;

            return message;
        }
    }
}
