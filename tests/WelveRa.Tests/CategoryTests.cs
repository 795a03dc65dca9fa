/*
 * Checks the category screen: its two-column order, which buttons can be tapped, and which
 * categories are written to the disk cache. One test runs a login offline and then online, to show
 * that the cache is left alone offline and is kept, replaced, deleted or emptied online to match
 * the backend. Another test removes thumbnails, a manifest and an image from the bucket to show
 * that the lists and the case download still work. Tests that change the bucket call Reseed in
 * finally so later tests see the seeded contents again.
 */
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using WelveRa.Backend;
using WelveRa.DataModel;
using WelveRa.UI.CategoryView;
using Xunit;

namespace WelveRa.Tests
{
    public class CategoryTests
    {
        [Fact]
        public void CategoriesAreSortedInTwoColumnsCachedAndOnlyFilledOnesCanBeTapped()
        {
            using (var app = new TestApp())
            {
                var shown = app.LogIn();
                Assert.Equal(new[] { "Building", "Environment & Health", "Transport" }, Column("Left"));
                Assert.Equal(new[] { "Energy", "Architecture and\nUrban Development", "Water" }, Column("Right"));
                Assert.Contains("button CategoryButton#1 \"Building\"", shown);
                Assert.Contains("button CategoryButton#6 \"Water\"", shown);
                // Four of the six category buttons are expected to be disabled, which leaves two
                // that can be tapped.
                Assert.Equal(4, shown.Split('\n').Count(l => l.StartsWith("button CategoryButton") && l.Contains("(disabled)")));

                // Downloaded categories are cached, embedded ones are not.
                var cache = Path.Combine(app.Settings.DataPath, "Cache", "Categories");
                // The folder names come from the category paths, not the button labels; the
                // Buildings folder belongs to the button labelled Building.
                Assert.Equal(new[] { "Buildings", "Water" }, Directory.GetDirectories(cache).Select(Path.GetFileName).OrderBy(n => n));
                Assert.True(File.Exists(Path.Combine(cache, "Water", "Manifest.json")));
                Assert.True(File.Exists(Path.Combine(cache, "Water", "Thumbnail.jpg")));
            }
        }

        [Fact]
        public void CacheIsKeptReplacedDeletedOrEmptiedByTheBackendButLeftAloneOffline()
        {
            using (var app = new TestApp())
            {
                try
                {
                    // The first guest login fills the cache, so there are Buildings and Water
                    // folders to tamper with.
                    app.LogIn(guest: true);
                    var cache = Path.Combine(app.Settings.DataPath, "Cache", "Categories");
                    WriteManifest(cache, "Old", "2024-01-01T00:00:00Z", false);

                    // Nothing listens on a free local port, so the connectivity check fails and
                    // the next login runs offline.
                    DownloadUtil.ConnectivityCheckUrl = "http://127.0.0.1:" + Backend.FreePort() + "/";
                    app.Run("tap LoginIcon");
                    var shown = app.Run("tap Guest", "CategoryButton");
                    Assert.Contains("\"Old\"", shown);
                    Assert.Contains("\"Water\"", shown);
                    Assert.Contains("\"Transport\"", shown);
                    // Offline, a cached category that the backend lacks is still shown and its
                    // folder stays.
                    Assert.True(Directory.Exists(Path.Combine(cache, "Old")));

                    // Online: Buildings unchanged, Water older in the cache, Energy now empty on the backend.
                    DownloadUtil.ConnectivityCheckUrl = Backend.Instance.S3Url;
                    // A 3 × 3 thumbnail marks the cached copies. A width of 3 afterwards means the
                    // file was kept, and a width of 1 means it was replaced from the bucket.
                    var thumbnail = new Texture2D(3, 3, TextureFormat.RGBA32, false).EncodeToPNG();
                    File.WriteAllBytes(Path.Combine(cache, "Buildings", "Thumbnail.jpg"), thumbnail);
                    File.WriteAllBytes(Path.Combine(cache, "Water", "Thumbnail.jpg"), thumbnail);
                    WriteManifest(cache, "Water", "2024-01-01T00:00:00Z", false);
                    WriteManifest(cache, "Energy", "2024-01-01T00:00:00Z", false);
                    Directory.CreateDirectory(Path.Combine(cache, "Energy", "Cases", "Dam"));
                    // The new backend manifest has no IsEmpty field, so JsonUtility leaves it
                    // false.
                    Backend.Instance.Put("Categories/Energy/Manifest.json",
                        "{\"Name\":\"Energy\",\"Path\":\"Categories/Energy/\",\"LastModified\":\"2024-05-01T12:00:00Z\"}");
                    Backend.Instance.Put("Categories/Energy/Thumbnail.jpg", "-");
                    app.Run("tap LoginIcon");
                    // The second guest login runs online, so the backend decides which cached
                    // categories survive.
                    shown = app.Run("tap Guest", "CategoryButton");

                    Assert.DoesNotContain("\"Old\"", shown);
                    // Old is not on the backend, so online its folder is deleted.
                    Assert.False(Directory.Exists(Path.Combine(cache, "Old")));
                    Assert.Equal(3, Thumbnail("Buildings").width);
                    Assert.Equal(1, Thumbnail("Water").width);
                    // The older cached Water manifest has been overwritten with the backend's
                    // LastModified.
                    Assert.Contains("2024-05-01", File.ReadAllText(Path.Combine(cache, "Water", "Manifest.json")));
                    // Energy's cached Cases folder is removed to match the backend.
                    Assert.False(Directory.Exists(Path.Combine(cache, "Energy", "Cases")));
                }
                finally
                {
                    Backend.Instance.Reseed();
                }
            }
        }

        [Fact]
        public void MissingThumbnailsImagesAndManifestsLeaveTheListsAndTheDownloadWorking()
        {
            using (var app = new TestApp())
            {
                try
                {
                    // A category folder without a manifest; no thumbnail for Water and Harbour, no 360° image.
                    Backend.Instance.Put("Categories/Broken/Thumbnail.jpg", "-");
                    foreach (var key in new[] { "Categories/Water/Thumbnail.jpg", "Categories/Water/Cases/Harbour/Thumbnail.jpg",
                                 "Categories/Water/Cases/Harbour/CaseElements/EquirectangularImages/Pier.jpg" })
                        Backend.Instance.Put(key, null);
                    var shown = app.LogIn();
                    Assert.Contains("button CategoryButton#6 \"Water\"", shown);
                    Assert.DoesNotContain("\"Broken\"", shown);
                    Assert.Contains("button CaseButton#1 \"Harbour\"", app.Run("tap CategoryButton#6", "CaseButton"));

                    app.Run("tap CaseButton#1", "button Download");
                    // The download still finishes even though the 360° image is missing.
                    Assert.Contains("text Downloaded", app.Run("tap Download", "Downloaded"));
                    var folder = Path.Combine(app.Settings.DataPath, "Cache/Categories/Water/Cases/Harbour");
                    Assert.True(File.Exists(Path.Combine(folder, "CaseElements/EquirectangularElements.json")));
                    // The elements file is cached, while the missing thumbnail is not.
                    Assert.False(File.Exists(Path.Combine(folder, "Thumbnail.jpg")));
                    // The equirectangular element still gets its button even though its image is
                    // missing.
                    Assert.Contains("button Button_EquirectangularElement", app.Run("tap CaseButton#1", "Button_"));
                }
                finally
                {
                    Backend.Instance.Reseed();
                }
            }
        }

        /// <summary>
        /// Returns the first Text under each child of the container, in child order, so the array
        /// is the column from top to bottom.
        /// </summary>
        private static string[] Column(string container)
        {
            var column = TestApp.Find<RectTransform>(container);
            return Enumerable.Range(0, column.childCount).Select(i => column.GetChild(i).GetComponentInChildren<Text>().text).ToArray();
        }

        /// <summary>
        /// Reads each CategoryButton's private _category by reflection. Single throws unless
        /// exactly one category has the given name.
        /// </summary>
        private static Texture2D Thumbnail(string category)
        {
            return AppScenes.Roots.SelectMany(r => r.GetComponentsInChildren<CategoryButton>())
                .Select(b => (ICategory)TestApp.Get(b, "_category")).Single(c => c.Name == category).GetSprite().texture;
        }

        /// <summary>
        /// Creates the folder first, because File.WriteAllText does not create missing directories.
        /// </summary>
        private static void WriteManifest(string cache, string name, string lastModified, bool isEmpty)
        {
            Directory.CreateDirectory(Path.Combine(cache, name));
            File.WriteAllText(Path.Combine(cache, name, "Manifest.json"), JsonUtility.ToJson(new CategoryManifest
                { Name = name, Path = "Categories/" + name + "/", LastModified = lastModified, IsEmpty = isEmpty }));
        }
    }
}
