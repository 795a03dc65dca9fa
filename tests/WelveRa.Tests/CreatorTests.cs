/*
 * Builds a case scene with ContentCreator dummy components under a turned and moved root, exports
 * its manifest and case elements, puts them into the stub bucket, and checks that downloading and
 * opening the case in the app yields the same JSON. Json turns a manifest and its elements into
 * six strings in a fixed order, so whole stages can be compared with one Assert.Equal. Dummy
 * places a child at a world position, and Set writes private fields by reflection. Two further
 * tests check ScaleAnimator's pulse and stop, and the order of DebugMixedRealityService's log
 * lines.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ContentCreator;
using UnityEngine;
using WelveRa.Animation;
using WelveRa.DataModel;
using WelveRa.DataModel.CaseElements;
using WelveRa.Services.MixedReality;
using WelveRa.UI.CaseView;
using WelveRa.UI.ExplorationView;
using Xunit;

namespace WelveRa.Tests
{
    public class CreatorTests
    {
        [Fact]
        public void CreatorExportLoadsBackThroughTheAppUnchanged()
        {
            using (var app = new TestApp())
            {
                // The editor's case scene; the turned, moved root makes world poses differ from local ones.
                var root = new GameObject("CaseRoot").transform;
                root.position = new Vector3(10f, 0f, 5f);
                root.rotation = Quaternion.Euler(0f, 90f, 0f);
                // Dummy sets the world position, so this element's local position under the root
                // differs from (2, 2, 0).
                var info = Dummy<InfoElementDummy>(root, "Info", new Vector3(2f, 2f, 0f));
                info.Header = "Pier";
                info.RichTextBody = "<b>New</b> pier";
                Dummy<NavigationElementDummy>(root, "Walk", new Vector3(0f, 0f, -5f));
                Dummy<EquirectangularElementDummy>(root, "Pano", new Vector3(1f, 1.6f, -3f)).EquirectangularImage =
                    new Texture2D(2, 1, TextureFormat.RGBA32, false) { name = "Pier" };
                Set(Dummy<LayerDummy>(root, "Layer_Existing", Vector3.zero), "_title", "Today");
                Set(Dummy<LayerDummy>(root, "Layer_Proposal", Vector3.zero), "_title", "Plan");
                Dummy<ContextDummy>(root, "Context", Vector3.zero);
                var model = Dummy<ModelDummy>(root, "Model", Vector3.zero);
                model.MinZoom = 3f;
                model.MaxZoom = 30f;
                var marker = Dummy<MarkerScaler>(root, "Marker", Vector3.zero);
                marker.Scale = 2f;
                // One frame lets MarkerScaler apply Scale to its transform before the check below.
                Host.RunFrame();
                Assert.Equal(new[] { 2f, 1f, 2.8286f }, new[] { marker.transform.localScale.x, marker.transform.localScale.y,
                    (float) System.Math.Round(marker.transform.localScale.z, 4) });

                const string path = "Categories/Water/Cases/Harbour/";
                // The bucket's Harbour manifest is the base; only Layers, Context and ZoomRange
                // are replaced with the exported ones.
                var manifest = JsonUtility.FromJson<CaseManifest>(File.ReadAllText(Path.Combine(Backend.Root, "stubs/bucket", path, "Manifest.json")));
                manifest.Layers = root.GetComponentsInChildren<LayerDummy>().Select(d => d.ToLayer()).ToArray();
                manifest.Context = root.GetComponentInChildren<ContextDummy>().ToContext();
                manifest.ZoomRange = model.GetZoomRange();
                var elements = new CaseElementContainer
                {
                    InfoElements = root.GetComponentsInChildren<InfoElementDummy>().Select(d => d.ToInfoElement()).ToArray(),
                    NavigationElements = root.GetComponentsInChildren<NavigationElementDummy>().Select(d => d.ToNavigationElement()).ToArray(),
                    EquirectangularElements = root.GetComponentsInChildren<EquirectangularElementDummy>().Select(d => d.ToEquirectangularElement()).ToArray()
                };
                Assert.Equal("Pier.jpg", elements.EquirectangularElements[0].FileName);
                // Under the 90-degree root, the child keeps world rotation identity, because
                // SetParent keeps world pose by default. Identity here, together with the world
                // position below, shows that the export records world poses.
                Assert.Equal(Quaternion.identity, elements.InfoElements[0].Rotation);
                Assert.True((elements.InfoElements[0].Position - new Vector3(2f, 2f, 0f)).magnitude < 1e-4f);

                // The creator removes its components afterwards; the objects stay.
                foreach (var component in root.GetComponentsInChildren<CreatorComponent>()) component.DestroySelf();
                Assert.Empty(root.GetComponentsInChildren<CreatorComponent>());
                // The eight children are Info, Walk, Pano, the two layers, Context, Model and
                // Marker.
                Assert.Equal(8, root.childCount);
                Object.Destroy(root.gameObject);

                // Computed before the upload, so these strings are the reference for the download
                // and for the opened case.
                var exported = Json(manifest, elements);
                try
                {
                    Backend.Instance.Put(path + "Manifest.json", JsonUtility.ToJson(manifest));
                    Backend.Instance.Put(path + "CaseElements/InfoElements.json", exported[3]);
                    Backend.Instance.Put(path + "CaseElements/NavigationElements.json", exported[4]);
                    Backend.Instance.Put(path + "CaseElements/EquirectangularElements.json", exported[5]);
                    app.LogIn();
                    app.Run("tap CategoryButton#6", "CaseButton");
                    app.Run("tap CaseButton#1");
                    app.Run("tap Download", "Downloaded");
                    // The download reads the bucket (and writes the cache); opening reads the cache.
                    var downloaded = Example.AppScenes.Roots.SelectMany(r => r.GetComponentsInChildren<CaseButton>(true))
                        .Select(b => (ICase) TestApp.Get(b, "_case")).First(c => c.Name == "Harbour");
                    var fromBucket = downloaded.GetAssetContainer();
                    // The JSON read from the download must match the export string for string.
                    Assert.Equal(exported, Json(downloaded.GetManifest(), fromBucket.GetCaseElements()));
                    var shown = app.Run("tap CaseButton#1", "Button_");
                    Assert.Contains("text Layer#2: Plan", shown);
                    Assert.Contains("text InfoBody: <B>NEW</B> PIER", app.Run("tap Button_InfoElement"));
                    var opened = (ICase) TestApp.Get(TestApp.Find<ExplorationView>(), "_activeCase");
                    Assert.NotSame(fromBucket, opened.GetAssetContainer());
                    Assert.Equal(exported, Json(opened.GetManifest(), opened.GetAssetContainer().GetCaseElements()));
                    // The image comes from the cached Pier.jpg, whose name the exporter built from
                    // the texture name.
                    Assert.NotNull(opened.GetAssetContainer().GetCaseElements().EquirectangularElements[0].GetEquirectangularImage());
                }
                finally
                {
                    // Restores the bucket files that this test overwrote.
                    Backend.Instance.Reseed();
                }
            }
        }

        [Fact]
        public void ScaleAnimatorPulsesWithItsCurveUntilStopped()
        {
            using (new TestApp(loadScenes: false, backend: false))
            {
                var animator = new GameObject("Pulse").AddComponent<ScaleAnimator>();
                // At the default 1/30 s frame time, 0.4 s is 12 frames a leg.
                Set(animator, "_duration", 0.4f);
                Set(animator, "_animationCurve", AnimationCurve.EaseInOut(0, 0, 1, 1));
                var scale = animator.transform;
                animator.StartAnimation();
                var seen = new List<float>();
                for (int frame = 0; frame < 30; frame++)
                {
                    Host.RunFrame();
                    seen.Add(scale.localScale.x);
                }

                // 12 frames a leg: up to 1.3, back to 1, up again; a quarter in, the ease curve gives 1.047, not 1.075.
                Assert.Equal(new[] { 1.0469f, 1.3f, 1f, 1.15f }, new[] { seen[2], seen[11], seen[23], seen[29] }.Select(x => (float) System.Math.Round(x, 4)));
                Assert.InRange(seen.Min(), 1f, 1.3f);
                Assert.InRange(seen.Max(), 1f, 1.3f);
                Assert.Equal(Vector3.one * seen[29], scale.localScale);

                animator.StopAnimation();
                Host.RunFrames(20);
                // Stopping freezes the current scale; it does not snap back to 1.
                Assert.Equal(Vector3.one * seen[29], scale.localScale);
            }
        }

        [Fact]
        public void DebugMixedRealityServiceLogsEachCallThenTheStateItLeft()
        {
            using (new TestApp(loadScenes: false, backend: false))
            {
                var service = new DebugMixedRealityService(new MixedRealityService());
                // The constructor already logs one OnModeChanged with the tracker inactive.
                Assert.Contains("DebugMixedRealityService.OnModeChanged(). objectTracker.IsActive: False", Host.Logs);
                // Cleared so that the call under test is the first entry.
                Host.Logs.Clear();

                service.SetARHandheld(true);
                Assert.Equal("DebugMixedRealityService.SetARHandheld(True)", Host.Logs[0]);
                // SetARHandheld(true) starts the stub ObjectTracker, so IsActive now reads True.
                Assert.Contains("DebugMixedRealityService.OnModeChanged(). objectTracker.IsActive: True", Host.Logs);
                Assert.True(service.IsTracking());

                Host.Logs.Clear();
                service.SetVRViewer();
                Assert.Equal(new[] { "DebugMixedRealityService.SetVRViewer()", "DebugMixedRealityService.OnModeChanged(). Mode: MODE_VR",
                    "DebugMixedRealityService.OnModeChanged(). IsViewerActive: True" }, Host.Logs.Take(3));
            }
        }

        private static string[] Json(CaseManifest manifest, CaseElementContainer elements)
        {
            // The first three entries compare the manifest parts. The last three are exactly the
            // bodies of the InfoElements, NavigationElements and EquirectangularElements files
            // that the test uploads.
            return new[]
            {
                JsonUtility.ToJson(manifest.ZoomRange),
                JsonUtility.ToJson(manifest.Context),
                string.Join(",", manifest.Layers.Select(JsonUtility.ToJson)),
                JsonUtility.ToJson(new InfoElementContainer(elements.InfoElements)),
                JsonUtility.ToJson(new NavigationElementContainer(elements.NavigationElements)),
                JsonUtility.ToJson(new EquirectangularElementContainer(elements.EquirectangularElements))
            };
        }

        private static T Dummy<T>(Transform root, string name, Vector3 position) where T : Component
        {
            var dummy = new GameObject(name);
            dummy.transform.SetParent(root);
            // Parent first and then the world position, so the position given is world space
            // whatever the root's pose.
            dummy.transform.position = position;
            return dummy.AddComponent<T>();
        }

        private static void Set(object target, string field, object value)
        {
            // A field name that does not exist makes GetField return null, so SetValue then
            // throws.
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
