using System;

namespace JalneTix.Constants
{
    public static class AppSettings
    {
        /// <summary>
        /// Base address every request is sent to; the path and query of the address the app names are kept.
        /// Set by the environment variable API_BASE_URL.
        /// </summary>
        public static string ApiBaseUrl { get; set; } = Environment.GetEnvironmentVariable("API_BASE_URL") ?? "http://127.0.0.1:5080";
    }
}
