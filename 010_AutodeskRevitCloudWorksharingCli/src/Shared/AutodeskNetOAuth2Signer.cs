/*
 * Supplies the OAuth2 Authorization header for REST requests from the current sign-in session.
 * SignAsHeader reads the header string from ManageSSO. If that string does not parse or has an
 * empty parameter, it triggers a sign-in and reads the header again. Payload and custom signing
 * return empty values and invalidation does nothing, so the header is the only signing this class
 * provides.
 */
using Autodesk.Extensions;
using Autodesk.Http;
using Autodesk.Revit.DB.Collaborate;
using Autodesk.Revit.DB.ExceptionHelper;
using DataStorageClient.Exceptions;
using System;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Revit.CloudWorksharing.Clients.Shared
{
    /// <summary>
    /// AutodeskNetOAuth2Signer uses the ADN Auth2 library to sign the request.
    /// </summary>
    public class AutodeskNetOAuth2Signer : IRestRequestSigner
    {
        public Task<Maybe<AuthenticationHeaderValue>> SignAsHeader(IRestClientContext context, CancellationToken cancellationToken)
        {
            var oAuth2Header = ManageSSO.getOAuth2Header();

            // A string holding only a scheme and no token still parses, but its Parameter is
            // blank, so it also leads to sign-in.
            if (!AuthenticationHeaderValue.TryParse(oAuth2Header, out AuthenticationHeaderValue auth) || string.IsNullOrWhiteSpace(auth?.Parameter))
            {
                // The helper, built around an UnauthenticatedClientUserException, is passed to the
                // sign-in call and disposed when the block ends.
                using var exceptionHelper = new NativeExceptionHelper(new("RevitServerUnauthenticatedUserNativeException", new UnauthenticatedClientUserException()));
                string id = String.Empty;
                ManageSSO.logIntoA360(ref id, exceptionHelper);

                oAuth2Header = ManageSSO.getOAuth2Header();
                // Parse, unlike TryParse, throws if the header string read after sign-in still
                // cannot be parsed.
                auth = AuthenticationHeaderValue.Parse(oAuth2Header);
            }

            return Task.FromResult(Maybe.Of(auth));
        }

        public Task<Maybe<string>> SignAsPayload(IRestClientContext context, CancellationToken cancellationToken)
        {
            return Task.FromResult(Maybe.Empty<string>());
        }

        public Task<Maybe<T>> SignAsCustom<T>(IRestClientContext context, CancellationToken cancellationToken) where T : class
        {
            return Task.FromResult(Maybe.Empty<T>());
        }

        public void InvalidateSigning(IRestClientContext context)
        { }
    }
}
