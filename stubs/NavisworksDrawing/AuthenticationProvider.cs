// Stand-in for the coordination-model drawing library: the provider its viewer asks for a sign-in token.
namespace NavisworksDrawing
{
    public abstract class AuthenticationProvider
    {
        /// <summary>Stand-in plumbing: the provider set last.</summary>
        public static AuthenticationProvider Instance { get; private set; }

        public static void SetInstance(AuthenticationProvider provider) => Instance = provider;

        public abstract string GetToken();
    }
}
