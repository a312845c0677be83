// Stand-in for the Xam.Plugin.LatestVersion package: the app-store lookup of the newest version.
// Only what the app calls: CrossLatestVersion.Current.IsUsingLatestVersion(),
// GetLatestVersionNumber(), OpenAppInStore().
// Answers "this is the latest version" unless a test's own call sets a newer one.
//
// Settings (static only, no environment variable):
//   CrossLatestVersion.SetLatestVersion("2.0") - the store has a newer version than this app;
//     null (the default) means this app is the latest. OpenAppInStore() opens nothing: it prints
//     one line and counts the call in StoreOpenCount.
using System;
using System.Threading.Tasks;

namespace Plugin.LatestVersion.Abstractions
{
    public interface ILatestVersion
    {
        Task<bool> IsUsingLatestVersion();
        Task<string> GetLatestVersionNumber();
        Task OpenAppInStore();
    }
}

namespace Plugin.LatestVersion
{
    using Plugin.LatestVersion.Abstractions;

    public static class CrossLatestVersion
    {
        static string latest;

        public static void SetLatestVersion(string version) => latest = version;

        public static int StoreOpenCount { get; private set; }

        public static ILatestVersion Current { get; } = new StoreLookup();

        sealed class StoreLookup : ILatestVersion
        {
            public Task<bool> IsUsingLatestVersion() => Task.FromResult(latest == null);

            public Task<string> GetLatestVersionNumber() => Task.FromResult(latest);

            public Task OpenAppInStore()
            {
                StoreOpenCount++;
                Console.WriteLine("[store] The app store would open here to update the app.");
                return Task.CompletedTask;
            }
        }
    }
}
