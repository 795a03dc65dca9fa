/*
 * Starts the servers once per test run and gives each test a fresh app to drive through screen
 * commands. Backend lazily starts the access-control server and an s3rver child process seeded by
 * a node script, and can restart s3rver on demand. TestApp clears static service state and Host,
 * makes a temp data folder, points the settings at the backend or at an unused port, registers the
 * scenes, and optionally loads scene 0 and settles a TextScreen. Run, LogIn and OpenCase build on
 * one another to reach deeper screens. Tests run serially because the shared statics and the
 * single Backend would clash otherwise.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Example;
using Servers;
using UnityEngine;
using WelveRa.Services;
using WelveRa.UI.CaseView;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelveRa.Tests
{
    /// <summary>
    /// The servers the app talks to, started once for the whole run: s3rver from stubs/node_modules
    /// seeded from stubs/bucket, and the access-control stand-in.
    /// </summary>
    public sealed class Backend
    {
        private static Backend _instance;
        /// <summary>
        /// Computed at type initialisation by walking up from the test binaries until a folder
        /// holding WelveRa.sln is found.
        /// </summary>
        public static readonly string Root = FindRoot();

        public string S3Url { get; private set; }
        public AccessControlServer Access { get; private set; }
        private Process _s3;

        public static Backend Instance
        {
            // The first access starts both servers; later accesses and later tests reuse them.
            get { return _instance ?? (_instance = Start()); }
        }

        private static Backend Start()
        {
            var backend = new Backend();
            backend.Access = new AccessControlServer(Path.Combine(Root, "stubs/Servers/users.json"));
            backend.StartS3();
            // Kills s3rver's process tree when the test process exits.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => backend.StopS3();
            return backend;
        }

        /// <summary>Starts a fresh, freshly seeded s3rver, for tests that change the bucket.</summary>
        public void Reseed()
        {
            StopS3();
            StartS3();
        }

        private void StartS3()
        {
            var port = FreePort();
            S3Url = "http://127.0.0.1:" + port;
            // A new empty storage folder on every start means a restart begins from the seed data
            // alone, dropping earlier Put calls.
            var data = Directory.CreateTempSubdirectory("s3").FullName;
            // The shell ends s3rver when this process goes away and its standard input closes.
            var start = new ProcessStartInfo("sh") { RedirectStandardInput = true, RedirectStandardOutput = true };
            // Under sh -c the s3rver path becomes $0 and the rest $@; read blocks until standard
            // input closes, then kill $! stops the background s3rver.
            foreach (var argument in new[] { "-c", "\"$0\" \"$@\" & read _; kill $!", Path.Combine(Root, "stubs/node_modules/.bin/s3rver"),
                "-d", data, "-a", "127.0.0.1", "-p", port.ToString(), "-s" })
                start.ArgumentList.Add(argument);
            _s3 = Process.Start(start);
            var deadline = DateTime.Now.AddSeconds(20);
            // The seed script doubles as a readiness probe: it is retried every 300 ms until it
            // exits 0, and the test fails after 20 seconds.
            while (Node($"stubs/seed-bucket.mjs {S3Url}") != 0)
            {
                Assert.True(DateTime.Now < deadline, "s3rver did not start");
                System.Threading.Thread.Sleep(300);
            }
        }

        private void StopS3()
        {
            // Kill(true) ends the whole tree, the shell and s3rver alike.
            if (_s3 != null && !_s3.HasExited) _s3.Kill(true);
        }

        /// <summary>Puts one object into the bucket, or deletes it when content is null.</summary>
        public void Put(string key, string content)
        {
            using (var client = new System.Net.Http.HttpClient())
            {
                // Each path segment is escaped on its own so slashes stay separators, e.g. "a b/c"
                // becomes "a%20b/c".
                var url = S3Url + "/dravazaapplive/" + string.Join("/", key.Split('/').Select(Uri.EscapeDataString));
                (content == null ? client.DeleteAsync(url) : client.PutAsync(url, new System.Net.Http.StringContent(content))).Result.EnsureSuccessStatusCode();
            }
        }

        private static int Node(string arguments)
        {
            var node = Process.Start(new ProcessStartInfo("node", arguments)
                { WorkingDirectory = Root, RedirectStandardOutput = true, RedirectStandardError = true });
            node.WaitForExit();
            return node.ExitCode;
        }

        public static int FreePort()
        {
            // Port 0 lets the OS pick a free loopback port; the listener is stopped so the caller
            // can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string FindRoot()
        {
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "WelveRa.sln"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }

    /// <summary>
    /// A fresh start of the app per test: clean engine and service state, a new data folder, the
    /// example's scenes and settings pointed at the backend.
    /// </summary>
    public class TestApp : IDisposable
    {
        public readonly AppSettings Settings;
        public TextScreen Screen;

        public TestApp(bool loadScenes = true, bool backend = true)
        {
            ResetStatics();
            Host.Reset();
            // A new temp folder per test keeps cached downloads and saved data from leaking
            // between tests.
            Settings = new AppSettings { DataPath = Directory.CreateTempSubdirectory("welvera").FullName };
            if (backend)
            {
                Settings.S3Url = Backend.Instance.S3Url;
                Settings.AccessUrl = Backend.Instance.Access.Address;
            }
            else
            {
                // Without a backend both URLs name a port nothing listens on, so network calls
                // fail.
                Settings.S3Url = "http://127.0.0.1:" + Backend.FreePort();
                Settings.AccessUrl = Settings.S3Url + "/";
            }
            Settings.SmtpPort = Backend.FreePort();
            AppScenes.Register(Settings);
            // With loadScenes false, Screen stays null and Run, LogIn and OpenCase cannot be used.
            if (!loadScenes) return;
            Host.LoadScene(0);
            Screen = new TextScreen { QuietMilliseconds = 200 };
            Screen.Settle();
        }

        /// <summary>
        /// Runs a screen command and returns the screen after it, settling on until that shows
        /// the given text.
        /// </summary>
        public string Run(string command, string until = null)
        {
            var output = Screen.Run(command);
            // Fails the test if any output line starts with "! "; the leading newline lets the
            // first line match too.
            Assert.DoesNotContain("\n! ", "\n" + output);
            var deadline = DateTime.Now.AddSeconds(20);
            // With until null the first output is returned; otherwise it resettles until the text
            // shows or 20 seconds pass, returning the last snapshot without failing.
            while (until != null && !output.Contains(until) && DateTime.Now < deadline)
            {
                Screen.Settle();
                output = Screen.Snapshot();
            }
            return output;
        }

        /// <summary>
        /// Accepts the disclaimer and logs in with the sample account (or as guest, or another),
        /// settling until the screen shows the given text.
        /// </summary>
        public string LogIn(bool guest = false, string email = "demo.user@demo.example", string password = "demo-password", string until = "CategoryButton")
        {
            // Both tick boxes must be set before Accept.
            Run("toggle TickBox1");
            Run("toggle TickBox2");
            Run("tap Accept");
            // Guest login skips the credential fields.
            if (guest) return Run("tap Guest", until);
            Run("type Email " + email);
            Run("type Password " + password);
            return Run("tap LogIn", until);
        }

        /// <summary>Logs in, downloads a case through the case view and opens it from the cache.</summary>
        public string OpenCase(string category = "CategoryButton#6", string caseButton = "CaseButton#1", bool logIn = true)
        {
            if (logIn)
            {
                LogIn();
                Run("tap " + category, "CaseButton");
            }
            // The first tap on an uncached case offers Download; after the download the same tap
            // opens the case, shown by "Button_".
            Run("tap " + caseButton, "button Download");
            Run("tap Download", "Downloaded");
            return Run("tap " + caseButton, "Button_");
        }

        public static T Find<T>(string name = null) where T : Component
        {
            // Searches every root including inactive objects; First throws when no component
            // matches.
            return AppScenes.Roots.SelectMany(r => r.GetComponentsInChildren<T>(true))
                .First(c => name == null || c.gameObject.name == name);
        }

        public static object Get(object target, string field)
        {
            return Field(target.GetType(), field).GetValue(target);
        }

        private static FieldInfo Field(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            // GetField on a derived type does not return private fields declared in a base class,
            // so the lookup recurses up BaseType.
            return type.GetField(name, flags) ?? Field(type.BaseType, name);
        }

        private static void ResetStatics()
        {
            // The network service is told to stop listening before the fields are nulled, since
            // afterwards nothing refers to it.
            var network = typeof(ServiceLocator).GetField("_networkService", BindingFlags.Static | BindingFlags.NonPublic);
            (network.GetValue(null) as Services.Multiuser.INetworkService)?.StopListening();
            // Every non-public static field of ServiceLocator is cleared, so the next access
            // builds fresh services.
            foreach (var field in typeof(ServiceLocator).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                field.SetValue(null, null);
            // Clears the static download flag so a download left running by one test does not
            // block the next.
            typeof(CaseButton).GetField("_downloadInProgress", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        }

        public void Dispose()
        {
            ResetStatics();
            Host.Reset();
        }
    }
}
