using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using JalneTix.Constants;
using JalneTix.ViewModels;
using Phone;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalneTix.Tests
{
    /// <summary>
    /// Runs the app in the phone host as a user would, against the server stand-in started
    /// in-process, with a fresh local database.
    /// </summary>
    public sealed class PhoneRun : IDisposable
    {
        public readonly Queue<string> Answers = new Queue<string>();
        readonly StringWriter output = new StringWriter();
        public readonly PhoneHost Host;

        public PhoneRun()
        {
            Environment.SetEnvironmentVariable("REALM_PATH", Path.Combine(Path.GetTempPath(), "jalnetix-test-" + Guid.NewGuid() + ".json"));
            Host = new PhoneHost(() => Answers.Count > 0 ? Answers.Dequeue() : null, output) { EchoInput = false };
            Host.Start();
        }

        /// <summary>Everything printed so far: screens, alerts, loading lines.</summary>
        public string Output => output.ToString();

        public string Screen => Host.Screen;

        public T Page<T>() => Assert.IsType<T>(Host.BindingContext);

        /// <summary>The number of the first control whose line holds the text.</summary>
        public int Number(string text)
        {
            var line = Screen.Split('\n').FirstOrDefault(l => Regex.IsMatch(l, @"^\s*\d+\. ") && l.Contains(text));
            Assert.True(line != null, "no '" + text + "' on the screen:\n" + Screen);
            return int.Parse(line.Trim().Split('.')[0]);
        }

        public string Tap(string text) => Host.Do(Number(text).ToString());

        public string Type(string text, string value) => Host.Do(Number(text) + " " + value);

        /// <summary>Alerts printed by the last commands, then forgotten.</summary>
        public List<string> Alerts()
        {
            var alerts = Output.Split('\n').Skip(seen).Where(l => l.Contains("[Alert]")).Select(l => l.Substring(l.IndexOf("[Alert]")).Trim()).ToList();
            seen = Output.Split('\n').Length - 1;
            return alerts;
        }
        int seen;

        /// <summary>Runs the steps while the app's server address points at a closed port.</summary>
        public void WithServerDown(Action steps)
        {
            var address = AppSettings.ApiBaseUrl;
            AppSettings.ApiBaseUrl = "http://127.0.0.1:1";
            try
            {
                steps();
            }
            finally
            {
                AppSettings.ApiBaseUrl = address;
            }
        }

        /// <summary>Runs the steps while the phone reports a position from a mock provider.</summary>
        public void WithMockPosition(Action steps)
        {
            Geolocation.LocationOverride = new Location(19.0, 72.0) { IsFromMockProvider = true };
            try
            {
                steps();
            }
            finally
            {
                Geolocation.LocationOverride = null;
            }
        }

        /// <summary>Signs in with a registered mobile through the sign-in and Confirm OTP pages.</summary>
        public void SignIn(string mobile)
        {
            Type("Registered Mobile Number", mobile);
            Tap("SIGN IN");
            var otp = Page<ConfirmOTPViewModel>().OTP;
            for (var i = 0; i < 4; i++)
                Host.Do((3 + i) + " " + otp[i]);
            Assert.IsType<HomePageViewModel>(Host.BindingContext);
            Alerts();
        }

        public void Dispose()
        {
            Host.Dispose();
        }
    }
}
