/*
 * Checks startup from scene 0: a loading text, then the disclaimer, login and the category list.
 * It also checks that the disclaimer reappears only when the app version differs from the one
 * stored at acceptance under "VersionNumber" in PlayerPrefs, and that key T logs whether the
 * connectivity URL answers.
 */
using System.IO;
using UnityEngine;
using Vuforia;
using WelveRa.Backend;
using WelveRa.Services;
using Xunit;

namespace WelveRa.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsLoadingThenDisclaimerThenLoginThenCategories()
        {
            using (var app = new TestApp(loadScenes: false))
            {
                Host.LoadScene(0);
                // Read straight after LoadScene, before frames run, so the loading text is still
                // present.
                Assert.Contains("Loading...", new Example.TextScreen().Snapshot());
                app.Screen = new Example.TextScreen { QuietMilliseconds = 200 };
                // An empty command only advances and reads the screen, here past loading to the
                // disclaimer.
                var shown = app.Run("");
                Assert.Contains("button Accept (disabled)", shown);
                Assert.DoesNotContain("Loading...", shown);
                // The MainLoader is gone once loading ends.
                Assert.Null(Object.FindObjectOfType<MainLoader>());
                // Main's start: auto-rotation, the AR camera stopped.
                Assert.Equal(ScreenOrientation.AutoRotation, UnityEngine.Screen.orientation);
                Assert.False(CameraDevice.Instance.IsActive());

                // The user's login first gets the guest account's token as the default one.
                var categories = app.LogIn();
                Assert.Contains("button CategoryButton#6 \"Water\"", categories);
                Assert.DoesNotContain("input Email", categories);
                Assert.DoesNotContain("LoginIcon", categories);
                var access = ServiceLocator.UserAccessService;
                Assert.Equal("demo.user@demo.example", access.Username);
                Assert.NotEmpty(access.Token.Token);
                Assert.NotEmpty(access.DefaultUserToken.Token);
                // After login the user's own token replaces the guest token, and the guest token
                // is kept as the default.
                Assert.NotEqual(access.DefaultUserToken.Token, access.Token.Token);

                // Quitting destroys Main, which stops listening without an error.
                app.Run("quit");
                Assert.DoesNotContain(Host.Logs, l => l.Contains("Exception"));
            }
        }

        [Fact]
        public void DisclaimerIsSkippedOnlyForTheAcceptedVersion()
        {
            string data;
            using (var app = new TestApp())
            {
                // One tick box alone leaves Accept disabled; the second tick box is needed too.
                Assert.Contains("button Accept (disabled)", app.Run("toggle TickBox1"));
                app.Run("toggle TickBox2");
                app.Run("tap Accept");
                Assert.Equal(Host.Version, PlayerPrefs.GetString("VersionNumber"));
                // The data path is kept so that the next app instances can be pointed at the
                // persistent data where the acceptance was recorded.
                data = app.Settings.DataPath;
            }
            // Each pair is an app version and whether the disclaimer is expected: the accepted
            // "1.0" goes straight to login, while "2.0" brings the disclaimer back.
            foreach (var (version, disclaimer) in new[] { ("1.0", false), ("2.0", true) })
            {
                using (var app = new TestApp(loadScenes: false))
                {
                    // The new instance's own empty data directory is removed so that only the
                    // earlier path is used.
                    Directory.Delete(app.Settings.DataPath);
                    Host.PersistentDataPath = data;
                    Host.Version = version;
                    Host.LoadScene(0);
                    var screen = new Example.TextScreen { QuietMilliseconds = 200 };
                    screen.Settle();
                    Assert.Equal(disclaimer, screen.Snapshot().Contains("TickBox1"));
                    Assert.Equal(!disclaimer, screen.Snapshot().Contains("input Email"));
                    // Host.Version is reset to "1.0" after each case.
                    Host.Version = "1.0";
                }
            }
        }

        [Fact]
        public void KeyTLogsWhetherTheConnectivityUrlAnswers()
        {
            using (var app = new TestApp())
            {
                Assert.Contains("log Log: True", app.Run("key T"));
                // FreePort supplies a port where nothing answers, so the same key now logs False.
                DownloadUtil.ConnectivityCheckUrl = "http://127.0.0.1:" + Backend.FreePort() + "/";
                Assert.Contains("log Log: False", app.Run("key T"));
            }
        }
    }
}
