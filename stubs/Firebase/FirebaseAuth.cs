// Stand-in for Firebase Auth (Firebase.Auth): signs in with a Facebook token, no network. The user
// id follows from the token, so the same Facebook account has the same id on every start.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public sealed class Credential
    {
        internal readonly string token;
        internal Credential(string token) { this.token = token; }
    }

    public static class FacebookAuthProvider
    {
        public static Credential GetCredential(string accessToken) { return new Credential(accessToken); }
    }

    public sealed class FirebaseUser
    {
        public string UserId { get; internal set; }
    }

    public sealed class FirebaseAuth
    {
        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

        /// <summary>Fails for a credential without a token.</summary>
        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            if (string.IsNullOrEmpty(credential.token))
            {
                return Task.FromException<FirebaseUser>(new ArgumentException("The credential has no token."));
            }
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(credential.token));
            return Task.FromResult(new FirebaseUser { UserId = Convert.ToHexString(hash).Substring(0, 28) });
        }
    }
}
