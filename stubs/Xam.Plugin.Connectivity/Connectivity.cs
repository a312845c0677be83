// Stand-in for the Xam.Plugin.Connectivity package: whether the phone is online.
// Only what the app calls: CrossConnectivity.Current.IsConnected.
//
// Settings:
//   PHONE_ONLINE (environment variable) - "0" or "false" means offline; anything else, or unset,
//     means online. Read each time IsConnected is asked.
//   CrossConnectivity.IsConnectedOverride (static bool?, for tests) - when set, wins over
//     PHONE_ONLINE; null goes back to the variable.
//   CrossConnectivity.Current (static, settable) - replace the whole implementation.
using System;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    using Plugin.Connectivity.Abstractions;

    public static class CrossConnectivity
    {
        private static IConnectivity _current;

        /// <summary>When not null, the answer of IsConnected regardless of PHONE_ONLINE.</summary>
        public static bool? IsConnectedOverride { get; set; }


        public static IConnectivity Current
        {
            get => _current ?? (_current = new SettingConnectivity());
            set => _current = value;
        }
    }

    internal sealed class SettingConnectivity : IConnectivity
    {
        public bool IsConnected
        {
            get
            {
                if (CrossConnectivity.IsConnectedOverride.HasValue) return CrossConnectivity.IsConnectedOverride.Value;
                var value = (Environment.GetEnvironmentVariable("PHONE_ONLINE") ?? "").Trim();
                return !(value == "0" || value.Equals("false", StringComparison.OrdinalIgnoreCase));
            }
        }
    }
}
