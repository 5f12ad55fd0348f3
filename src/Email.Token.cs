using System.Configuration;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Responses;

namespace Util
{
    public partial class Email
    {
        // Devuelve un access token válido: usa el guardado en la BD (renovándolo si está vencido) y,
        // si no sirve, pide al usuario autorizar de nuevo y guarda los tokens nuevos.
        private async Task<string> GetAccessToken()
        {
            getTokens();

            AuthorizationCodeFlow flujo = new AuthorizationCodeFlow(new AuthorizationCodeFlow.Initializer(
                ConfigurationManager.AppSettings["UrlAutorizacionOAuth"] ?? GoogleAuthConsts.OidcAuthorizationUrl,
                ConfigurationManager.AppSettings["UrlTokenOAuth"] ?? GoogleAuthConsts.OidcTokenUrl)
            {
                ClientSecrets = new ClientSecrets { ClientId = config.ClientID, ClientSecret = config.ClientSecret },
                Scopes = new[] { "https://mail.google.com/" },
                DataStore = new InMemoryDataStore()
            });

            TokenResponse token = new TokenResponse
            {
                AccessToken = config.AccessToken,
                RefreshToken = config.RefreshToken,
                IssuedUtc = config.TokenTimestampUTC,
                ExpiresInSeconds = 3600 // la BD no guarda la vigencia: la de los tokens de Google
            };
            UserCredential credencial = new UserCredential(flujo, config.UsuarioMail, token);

            if (await TestToken(credencial))
                return credencial.Token.AccessToken;

            credencial = await new AuthorizationCodeInstalledApp(flujo, new LocalServerCodeReceiver()).AuthorizeAsync(config.UsuarioMail, CancellationToken.None);
            config.AccessToken = credencial.Token.AccessToken;
            config.RefreshToken = credencial.Token.RefreshToken;
            config.TokenTimestampUTC = credencial.Token.IssuedUtc;
            setTokens();

            return config.AccessToken;
        }
    }
}
