// Stand-in for Facebook's Unity SDK (Facebook.Unity): a plain sign-in, no network. The account is
// named by the FACEBOOK_USER setting; with none, the login is cancelled. As the SDK does, it keeps
// a successful login under Application.persistentDataPath for the next start.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result);

    public interface ILoginResult
    {
    }

    public static class FB
    {
        static HideUnityDelegate hideUnity;

        static FB()
        {
            Engine.Unloaded += () =>
            {
                IsInitialized = false;
                AccessToken.CurrentAccessToken = null;
            };
        }

        static string SessionFile { get { return Path.Combine(Application.persistentDataPath, "facebook-session"); } }

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>Finds the session of an earlier login, if one was kept.</summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            hideUnity = onHideUnity;
            IsInitialized = true;
            if (File.Exists(SessionFile)) AccessToken.CurrentAccessToken = new AccessToken(File.ReadAllText(SessionFile));
            onInitComplete();
        }

        public static void ActivateApp()
        {
        }

        /// <summary>The login dialog hides the game (onHideUnity false), then shows it again.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            hideUnity?.Invoke(false);
            string account = Environment.GetEnvironmentVariable("FACEBOOK_USER");
            if (!string.IsNullOrEmpty(account))
            {
                AccessToken.CurrentAccessToken = new AccessToken(account);
                File.WriteAllText(SessionFile, account);
            }
            hideUnity?.Invoke(true);
            callback(new LoginResult());
        }

        sealed class LoginResult : ILoginResult
        {
        }
    }

    public class AccessToken
    {
        internal AccessToken(string account) { TokenString = "facebook-token:" + account; }

        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; private set; }
    }
}
