/*
 * Drives the app through downloading, caching and deleting cases, then checks three things: the
 * screen text, the files written under the cache folder, and the case content that was loaded.
 * Each test builds its own TestApp inside a using block, so the app is disposed at the end. It
 * logs in and taps buttons by name, and assertions search the text snapshots that Run returns.
 * CaseFolder builds the cache path of one case. Content flattens an asset container into one
 * string, so two containers can be compared by value.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WelveRa.DataModel;
using WelveRa.DataModel.AssetContainers;
using WelveRa.DataModel.CaseElements;
using WelveRa.UI.CaseView;
using Xunit;

namespace WelveRa.Tests
{
    public class DownloadTests
    {
        /// <summary>
        /// The trailing slash lets the checks below append a relative file name by plain
        /// concatenation, e.g. folder + "LocationData.json".
        /// </summary>
        private static string CaseFolder(TestApp app, string category, string name)
        {
            return Path.Combine(app.Settings.DataPath, "Cache/Categories", category, "Cases", name) + "/";
        }

        /// <summary>
        /// Joins these parts with "|": both model byte arrays as Base64, the address, latitude and
        /// longitude, whether the equirectangular elements are null, and the info and navigation
        /// elements as JSON. Two containers that are distinct objects give the same string only
        /// when all of these parts match.
        /// </summary>
        private static string Content(ICaseAssetContainer c)
        {
            var e = c.GetCaseElements();
            var l = c.GetLocationData();
            return string.Join("|", Convert.ToBase64String(c.GetMainModelBytes()), Convert.ToBase64String(c.GetGeoModelBytes()),
                l.GetAddress(), l.GetLatitude(), l.GetLongitude(), e.EquirectangularElements == null,
                JsonUtility.ToJson(new InfoElementContainer(e.InfoElements)), JsonUtility.ToJson(new NavigationElementContainer(e.NavigationElements)));
        }

        [Fact]
        public void DownloadedCaseIsCachedAndOpensFromTheCacheWithTheSameContent()
        {
            using (var app = new TestApp())
            {
                app.LogIn();
                app.Run("tap CategoryButton#1", "CaseButton");
                var dialogue = app.Run("tap CaseButton");
                // The first tap on a case that is not yet cached asks whether to download it, and
                // the case does not open yet.
                Assert.Contains("button Download\nbutton NoDownload\n", dialogue);
                Assert.DoesNotContain("CaseName", dialogue);
                // Declining opens the case anyway, and the download dialogue is closed.
                var closed = app.Run("tap NoDownload");
                Assert.Contains("text CaseName: Mill", closed);
                Assert.DoesNotContain("Download", closed);

                app.Run("tap CaseButton");
                // The click is invoked directly and followed by one frame, so the "Downloading..."
                // state can be seen before the download completes.
                TestApp.Find<Button>("Download").onClick.Invoke();
                Host.RunFrame();
                Assert.Contains("text Downloading: Downloading...", app.Screen.Snapshot());
                var done = app.Run("", "Downloaded");
                Assert.Contains("button Delete\ntext Downloaded: Downloaded\ntext Cached: Cached\n", done);
                // The progress image is fully filled once the download has finished.
                Assert.True(TestApp.Find<Image>("Progress").fillAmount >= 1f);

                var folder = CaseFolder(app, "Buildings", "Mill");
                var model = Locations.GetPlatformDependentModelFileName();
                // The cache holds the manifest, the thumbnail, both platform-dependent model
                // files, the location data and the info and navigation element files.
                foreach (var file in new[] { "Manifest.json", "Thumbnail.jpg", model, Locations.GetPlatformDependentGeoModelFileName(),
                             "LocationData.json", "CaseElements/InfoElements.json", "CaseElements/NavigationElements.json" })
                    Assert.True(File.Exists(folder + file), file);
                var @case = (ICase) TestApp.Get(TestApp.Find<CaseButton>(), "_case");
                var downloaded = @case.GetAssetContainer();
                // The cached main model must equal the bucket's stub file byte for byte.
                Assert.Equal(File.ReadAllBytes(Path.Combine(Backend.Root, "stubs/bucket/Categories/Buildings/Cases/Mill", model)), downloaded.GetMainModelBytes());
                Assert.Contains("1 Mill Street", Content(downloaded));

                Assert.Contains("text Title: Mill", app.Run("tap CaseButton", "Title: Mill"));
                // Reopening the case from the cache gives a new container object, but its
                // flattened content equals the downloaded one.
                Assert.NotSame(downloaded, @case.GetAssetContainer());
                Assert.Equal(Content(downloaded), Content(@case.GetAssetContainer()));
            }
        }

        [Fact]
        public void OnlyOneDownloadRunsAtATime()
        {
            using (var app = new TestApp())
            {
                app.LogIn();
                app.Run("tap CategoryButton#6", "CaseButton");
                app.Run("tap CaseButton#1");
                // Two cases are tapped one after the other, so two download dialogues are open at
                // once.
                var downloads = app.Run("tap CaseButton#2");
                Assert.Contains("button Download#2", downloads);
                // ToList collects every Download button before any click, so both confirmations
                // are fired in the same frame.
                foreach (var button in app.Screen.Visible().Where(v => v.Key.StartsWith("Download#")).ToList())
                    ((Button) button.Value).onClick.Invoke();

                // Harbour downloads; Reservoir's confirmation was ignored and its dialogue stays.
                var screen = app.Run("", "Downloaded");
                // The Download and NoDownload pair still on screen is the one that belongs to
                // Reservoir.
                Assert.Contains("button Download\nbutton NoDownload\n", screen);
                var harbour = CaseFolder(app, "Water", "Harbour");
                var reservoir = CaseFolder(app, "Water", "Reservoir");
                foreach (var file in new[] { Locations.GetPlatformDependentModelFileName(), "CaseElements/InfoElements.json", "CaseElements/NavigationElements.json",
                             "CaseElements/EquirectangularElements.json", "CaseElements/EquirectangularImages/Pier.jpg" })
                    Assert.True(File.Exists(harbour + file), file);
                // The ignored confirmation wrote nothing to disk for Reservoir.
                Assert.False(Directory.Exists(reservoir));

                // Once it finished, the next confirmation downloads.
                Assert.Contains("text Downloaded#2", app.Run("tap Download", "Downloaded#2"));
                Assert.True(File.Exists(reservoir + Locations.GetPlatformDependentGeoModelFileName()));
                Assert.True(File.Exists(reservoir + "LocationData.json"));
            }
        }

        [Fact]
        public void DeleteAsksThenRemovesTheCachedCaseAndReloadsTheList()
        {
            using (var app = new TestApp())
            {
                // Both cases are placed in the cache before logging in, and Lake's files are a
                // copy of Harbour's.
                var harbour = CaseListTests.Cache(app, "Water", "Harbour");
                var lake = CaseListTests.Cache(app, "Water", "Lake", copyOf: "Harbour");
                app.LogIn();
                app.Run("tap CategoryButton#6", "CaseButton");
                var ask = app.Run("tap Delete#1");
                // Deleting uses a Confirm/Cancel popup, not the OK-only form.
                Assert.Contains("text PopupText: Do you want to delete / Harbour / from your device?\nbutton PopupConfirm\nbutton PopupCancel\n", ask);
                Assert.DoesNotContain("PopupOK", ask);
                // Cancelling closes the popup and keeps the cached folder.
                Assert.DoesNotContain("PopupText", app.Run("tap PopupCancel"));
                Assert.True(Directory.Exists(harbour));

                app.Run("tap Delete#1");
                // Confirming deletes the folder and goes back to the category list.
                Assert.Contains("text Title: Categories", app.Run("tap PopupConfirm"));
                Assert.False(Directory.Exists(harbour));
                var reloaded = app.Run("tap CategoryButton#6", "CaseButton");
                // After deletion Harbour is still listed, with its description and its AR text.
                Assert.Contains("text Description#1: Harbour front with a new pier and promenade.\ntext AR#1", reloaded);

                // A cached case the user may no longer open offers the same deletion.
                Assert.Contains("text PopupText: You no longer have access to / Lake / Do you want to delete it from your device?\nbutton PopupConfirm\nbutton PopupCancel\n",
                    app.Run("tap CaseButton#2"));
                app.Run("tap PopupConfirm");
                // Confirming in the no-access popup removes that case's folder as well.
                Assert.False(Directory.Exists(lake));
            }
        }
    }
}
