// Stand-in for Firebase's Unity SDK core (Firebase, Firebase.Unity.Editor): the app, its options
// (DatabaseUrl from the FIREBASE_DATABASE_URL setting) and the editor settings GameManager sets.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available }

    public sealed class AppOptions
    {
        public string DatabaseUrl { get; internal set; }
    }

    public sealed class FirebaseApp
    {
        static FirebaseApp instance;
        internal string databaseUrl, p12FileName, serviceAccountEmail, p12Password;

        static FirebaseApp()
        {
            Engine.Unloaded += () => instance = null;
        }

        FirebaseApp()
        {
            string url = Environment.GetEnvironmentVariable("FIREBASE_DATABASE_URL");
            Options = new AppOptions { DatabaseUrl = string.IsNullOrEmpty(url) ? null : url };
        }

        public static FirebaseApp DefaultInstance { get { return instance ?? (instance = new FirebaseApp()); } }
        public AppOptions Options { get; private set; }

        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Unity.Editor
{
    /// <summary>The database URL set last decides where the database keeps its data.</summary>
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(FirebaseApp app, string url) { app.databaseUrl = url; }
        public static void SetEditorP12FileName(FirebaseApp app, string fileName) { app.p12FileName = fileName; }
        public static void SetEditorServiceAccountEmail(FirebaseApp app, string email) { app.serviceAccountEmail = email; }
        public static void SetEditorP12Password(FirebaseApp app, string password) { app.p12Password = password; }
    }
}
