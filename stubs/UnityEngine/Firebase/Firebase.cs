// Stand-in for the Firebase Unity SDK (FirebaseApp dependency check, FirebaseAnalytics): every call is written to the log.
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavilableMissing, UnavailablePermission, UnavailableUpdating, UnavailableUpdaterequired, UnavailableOther }

    public sealed class FirebaseApp
    {
        /// <summary>
        /// Always reports Available and only logs, whereas the real SDK checks that the platform
        /// services it needs are present.
        /// </summary>
        public static DependencyStatus CheckDependencies() { Debug.Log("Firebase: CheckDependencies -> Available"); return DependencyStatus.Available; }
        public static Task FixDependenciesAsync() { Debug.Log("Firebase: FixDependenciesAsync"); return Task.CompletedTask; }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string UserPropertySignUpMethod = "sign_up_method";
        public const string EventLogin = "login";

        public static void SetAnalyticsCollectionEnabled(bool enabled) => Debug.Log("FirebaseAnalytics: SetAnalyticsCollectionEnabled " + enabled);
        public static void SetUserProperty(string name, string property) => Debug.Log("FirebaseAnalytics: SetUserProperty " + name + " = " + property);
        public static void SetUserId(string userId) => Debug.Log("FirebaseAnalytics: SetUserId " + userId);
        public static void LogEvent(string name) => Debug.Log("FirebaseAnalytics: LogEvent " + name);
    }
}
