/*
 * Plain settings for one mailbox: IMAP and SMTP hosts and ports, the mail user, and the OAuth2
 * client and token values. Email reads and updates these values.
 */
namespace Util
{
    public class EmailConfig
    {
        public string ServidorEntrante { get; set; }
        public string ServidorSaliente { get; set; }
        public int PuertoEntrante { get; set; }
        public int PuertoSaliente { get; set; }
        public bool SSLentrante { get; set; }
        public bool SSLsaliente { get; set; }
        public string UsuarioMail { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public string ClientID { get; set; }
        public string ClientSecret { get; set; }
        /// <summary>
        /// Issue time of AccessToken, as stored in and read from the database.
        /// </summary>
        public System.DateTime TokenTimestampUTC { get; set; }
    }
}
