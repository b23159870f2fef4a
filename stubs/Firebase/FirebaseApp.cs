// Stand-in for Firebase's Unity SDK core (Firebase, Firebase.Unity.Editor, Firebase.Extensions):
// the app, its options (DatabaseUrl from the FIREBASE_DATABASE_URL setting), the editor settings
// GameManager sets, and task continuations on the main thread.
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

namespace Firebase.Extensions
{
    /// <summary>
    /// Runs a continuation on the main thread: it is posted there once the task is done. The task
    /// returned is done once the continuation is posted.
    /// </summary>
    public static class TaskExtension
    {
        public static Task ContinueWithOnMainThread(this Task task, Action<Task> continuation)
        {
            return task.ContinueWith(done => Engine.Post(() => continuation(done)), TaskContinuationOptions.ExecuteSynchronously);
        }

        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            return task.ContinueWith(done => Engine.Post(() => continuation(done)), TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
