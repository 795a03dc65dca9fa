/*
 * Holds the device, screen and network values, with defaults pointing at loopback addresses and a
 * temp folder. FromEnvironment overrides some of them from environment variables, and Apply copies
 * all of them into static settings before the scenes are built.
 */
using System;
using System.IO;
using UnityEngine;
using WelveRa.Backend;
using WelveRa.Services;
using WelveRa.Services.Multiuser;

namespace Example
{
    /// <summary>
    /// The device and every address the app names; the defaults point at this machine.
    /// </summary>
    public sealed class AppSettings
    {
        public string S3Url = "http://127.0.0.1:4568";
        /// <summary>
        /// Null by default; Apply then uses S3Url for the connectivity check.
        /// </summary>
        public string ConnectivityUrl;
        public string AccessUrl = "http://127.0.0.1:5081/";
        public string BroadcastAddress = "127.0.0.1";
        public string SmtpHost = "127.0.0.1";
        public int SmtpPort = 2525;
        public string GuestPassword = "guest-password";
        /// <summary>
        /// A welvera folder inside the system temp directory; Apply creates it.
        /// </summary>
        public string DataPath = Path.Combine(Path.GetTempPath(), "welvera");
        public string StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public string DeviceModel = "Example Phone";
        public RuntimePlatform Platform = RuntimePlatform.Android;
        public int ScreenWidth = 1080;
        public int ScreenHeight = 1920;
        public float ScreenDpi = 400;

        /// <summary>
        /// Reads only eight fields. The platform, screen size and DPI, guest password and streaming
        /// assets path always keep their defaults.
        /// </summary>
        public static AppSettings FromEnvironment()
        {
            var s = new AppSettings();
            s.S3Url = Env("WELVERA_S3_URL", s.S3Url);
            s.ConnectivityUrl = Env("WELVERA_CONNECTIVITY_URL", s.ConnectivityUrl);
            s.AccessUrl = Env("WELVERA_ACCESS_URL", s.AccessUrl);
            s.BroadcastAddress = Env("WELVERA_BROADCAST", s.BroadcastAddress);
            s.SmtpHost = Env("WELVERA_SMTP_HOST", s.SmtpHost);
            // The default is round-tripped through a string. A value that is not an integer, such
            // as "25a", makes int.Parse throw FormatException.
            s.SmtpPort = int.Parse(Env("WELVERA_SMTP_PORT", s.SmtpPort.ToString()));
            s.DataPath = Env("WELVERA_DATA", s.DataPath);
            s.DeviceModel = Env("WELVERA_DEVICE", s.DeviceModel);
            return s;
        }

        private static string Env(string name, string fallback)
        {
            var value = Environment.GetEnvironmentVariable(name);
            // A variable that is unset or empty keeps the fallback, so an empty ConnectivityUrl
            // variable stays null.
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        public void Apply()
        {
            S3ClientBuilder.ServiceUrl = S3Url;
            // Only null falls through to S3Url.
            DownloadUtil.ConnectivityCheckUrl = ConnectivityUrl ?? S3Url;
            ServiceLocator.UserAccessService.ProjectWebAddress = AccessUrl;
            NetworkBroadcaster.BroadcastAddress = BroadcastAddress;
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(DataPath);
            Host.PersistentDataPath = DataPath;
            Host.StreamingAssetsPath = StreamingAssetsPath;
            Host.DeviceModel = DeviceModel;
            Host.Platform = Platform;
            Host.IsEditor = false;
            Host.ScreenWidth = ScreenWidth;
            Host.ScreenHeight = ScreenHeight;
            Host.ScreenDpi = ScreenDpi;
        }
    }
}
