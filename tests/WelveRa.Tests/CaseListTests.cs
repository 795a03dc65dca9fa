/*
 * Checks the case list of a category: cases from the disk cache are shown together with cases from
 * the stub backend, with Cached, Delete and mode indicators, and the list is rebuilt from memory
 * when the user returns to it. A cached case is replaced when the backend has a newer copy and is
 * kept, without a duplicate, when the backend copy is not newer. The Cache helper seeds the disk
 * cache from the bucket files before login, so the app finds the cases as if a download had left
 * them.
 */
using System.IO;
using UnityEngine.UI;
using WelveRa.UI.CaseView;
using Xunit;

namespace WelveRa.Tests
{
    public class CaseListTests
    {
        /// <summary>
        /// The LastModified value in the bucket manifests; Cache swaps it for the requested
        /// timestamp.
        /// </summary>
        private const string Version = "2024-05-01T12:00:00Z";

        /// <summary>Puts a case into the app's disk cache as an earlier download left it.</summary>
        internal static string Cache(TestApp app, string category, string name, string lastModified = Version, string copyOf = null)
        {
            // Writes the manifest and the thumbnail only, with no case elements. Renaming the
            // source case (copyOf) to name yields a cached case that the bucket does not have.
            // Example: Cache(app, "Water", "Lake", copyOf: "Harbour") writes Harbour's manifest
            // under Cases/Lake with every "Harbour" turned into "Lake". The folder path is
            // returned so that tests can delete it or check that it still exists.
            var dir = Path.Combine(app.Settings.DataPath, "Cache/Categories", category, "Cases", name);
            var source = Path.Combine(Backend.Root, "stubs/bucket/Categories", category, "Cases", copyOf ?? name);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "Manifest.json"),
                File.ReadAllText(Path.Combine(source, "Manifest.json")).Replace(copyOf ?? name, name).Replace(Version, lastModified));
            File.Copy(Path.Combine(source, "Thumbnail.jpg"), Path.Combine(dir, "Thumbnail.jpg"));
            return dir;
        }

        [Fact]
        public void CategoryListsItsCasesWithIndicatorsAndComesBackWithoutNewRequests()
        {
            using (var app = new TestApp())
            {
                Cache(app, "Water", "Harbour");
                // Lake exists only in the cache, and the expected text lists it as Access Denied
                // with Cached and Delete. Reservoir exists only on the backend, so it has no
                // Cached or Delete entries.
                var lake = Cache(app, "Water", "Lake", copyOf: "Harbour");
                app.LogIn();
                var cases = app.Run("tap CategoryButton#6", "CaseButton");
                // A key gets a #n suffix only where it occurs for more than one case, so GPS and
                // Private, shown only for Reservoir, have none.
                const string expected =
                    "button CaseButton#1 \"Harbour\"\ntext CaseName#1: Harbour\ntext Description#1: Harbour front with a new pier and promenade.\n" +
                    "button Delete#1\ntext Cached#1: Cached\ntext AR#1: AR\ntext VR#1: VR\ntext 360#1: 360\n" +
                    "button CaseButton#2 \"Lake (Access Denied)\"\ntext CaseName#2: Lake (Access Denied)\n" +
                    "text Description#2: You no longer have access to this project. Ask a project administrator to grant you access through ProjectWEB.\n" +
                    "button Delete#2\ntext Cached#2: Cached\ntext AR#2: AR\ntext VR#2: VR\ntext 360#2: 360\n" +
                    "button CaseButton#3 \"Reservoir\"\ntext CaseName#3: Reservoir\ntext Description#3: Rain water reservoir under a park.\n" +
                    "text AR#3: AR\ntext GPS: GPS\ntext Private: Private\n" +
                    "button Back\ntext Title: Water\n";
                // EndsWith is used because the output starts with lines that come before the list.
                Assert.EndsWith(expected, cases);
                Assert.Contains("Case Reservoir not accessible", cases);
                // Thumbnails from the cache (Harbour, Lake) and the backend (Reservoir).
                Assert.All(TestApp.Find<CaseView>().GetComponentsInChildren<CaseButton>(), b => Assert.NotNull(b.GetComponent<Image>().sprite));

                Assert.Contains("button CategoryButton#6 \"Water\"", app.Run("tap Back"));
                // The same category with the same token is rebuilt from the last list: no access
                // checks, no cache read.
                Directory.Delete(lake, true);
                var again = app.Run("tap CategoryButton#6", "CaseButton");
                Assert.EndsWith(expected, again);
                Assert.DoesNotContain("not accessible", again);
            }
        }

        [Fact]
        public void CachedCaseIsDroppedForANewerBackendCopyAndKeptOnceWhenNotOlder()
        {
            using (var app = new TestApp())
            {
                var harbour = Cache(app, "Water", "Harbour", "2024-01-01T00:00:00Z");
                var reservoir = Cache(app, "Water", "Reservoir", "2025-01-01T00:00:00Z");
                app.LogIn();
                var cases = app.Run("tap CategoryButton#6", "CaseButton");
                // Harbour's cached copy is older than the backend copy, so its folder is removed
                // and Harbour is listed without Cached or Delete.
                Assert.False(Directory.Exists(harbour));
                Assert.True(File.Exists(Path.Combine(reservoir, "Manifest.json")));
                Assert.Contains("button CaseButton#1 \"Harbour\"\ntext CaseName#1: Harbour\ntext Description#1: Harbour front with a new pier and promenade.\ntext AR#1: AR", cases);
                // Reservoir's cached copy is newer, so its folder stays and it is listed once,
                // with Delete and Cached; no third button appears.
                Assert.Contains("button CaseButton#2 \"Reservoir\"\ntext CaseName#2: Reservoir\ntext Description#2: Rain water reservoir under a park.\nbutton Delete\ntext Cached: Cached", cases);
                Assert.DoesNotContain("CaseButton#3", cases);
            }
        }
    }
}
