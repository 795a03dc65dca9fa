/*
 * Covers AR mode in an open case. Toggling AR starts the camera and object tracker, hides the
 * exploration UI and shows a tracking hint. Only the open case's marker or the universal marker is
 * tracked, and a tracked marker scales the marker object and model up. Toggling AR off flies the
 * camera back to its exploration pose. Vuforia reads VuforiaHost's private static fields by
 * reflection, and Model asks the UniversalMarkerObject for its active model.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using WelveRa.Services.MixedReality;
using Xunit;

namespace WelveRa.Tests
{
    public class TrackingTests
    {
        /// <summary>
        /// Returns the boxed field value; callers cast it (for example to bool for Recognizing).
        /// </summary>
        internal static object Vuforia(string field)
        {
            return typeof(VuforiaHost).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        }

        private static GameObject Model()
        {
            Object.FindObjectOfType<UniversalMarkerObject>().RequestActiveModel(out var model);
            return model;
        }

        [Fact]
        public void ArToggleTracksTheMarkerOfTheOpenCase()
        {
            using (var app = new TestApp())
            {
                app.OpenCase();
                var camera = Camera.main.transform;
                var screen = app.Run("toggle AR");
                Assert.DoesNotContain("Button_NavigationElement", screen);
                Assert.Contains("text TrackingHint: Point the camera at the marker.", screen);
                Assert.Contains("button SendARMarker", screen);
                Assert.Equal(MixedRealityController.Mode.HANDHELD_AR, Vuforia("Mode"));
                Assert.True(CameraDevice.Instance.IsActive());
                Assert.True(TrackerManager.Instance.GetTracker<ObjectTracker>().IsActive);
                Assert.True((bool)Vuforia("Recognizing"));
                var marker = Object.FindObjectOfType<UniversalMarkerObject>().transform;
                // Before tracking, the marker and model are scaled to zero, the model's Context
                // child is hidden and the canvas group is transparent, so nothing shows.
                Assert.Equal(Vector3.zero, marker.localScale);
                Assert.Equal(Vector3.zero, Model().transform.localScale);
                Assert.False(Model().transform.Find("Context").gameObject.activeSelf);
                Assert.Equal(0f, TestApp.Find<CanvasGroup>().alpha);
                var pose = (camera.position, camera.rotation);
                // In AR a drag leaves the camera pose unchanged.
                app.Run("drag 300 900 700 900");
                Assert.Equal(pose, (camera.position, camera.rotation));

                // The open case's marker path matches, so recognition stops.
                Assert.Contains("log Log: [Tracking Handler] Marker matches case", app.Run("marker Categories/Water/Cases/Harbour/"));
                Assert.False((bool)Vuforia("Recognizing"));

                // Found: the hint goes, the marker grows on y over 0.8 s and the model (scale 1/100) with it,
                // a frame behind.
                VuforiaHost.SetTrackableStatus(TrackableBehaviour.Status.TRACKED);
                Host.RunFor(0.4f);
                // At 0.4 s of the 0.8 s growth, the marker's y scale is about half, hence 0.4 to
                // 0.6.
                Assert.InRange(marker.localScale.y, 0.4f, 0.6f);
                Assert.Equal(0.01f * marker.localScale.y, Model().transform.localScale.y, 0.0005f);
                Host.RunFor(0.5f);
                Assert.Equal(Vector3.one, marker.localScale);
                Assert.Equal(Vector3.one * 0.01f, Model().transform.localScale);
                Assert.DoesNotContain("TrackingHint", app.Screen.Snapshot());

                // Losing the track brings the hint back at once and sets both scales to zero
                // again.
                Assert.Contains("text TrackingHint", app.Run("track lost"));
                Assert.Equal(Vector3.zero, marker.localScale);
                Assert.Equal(Vector3.zero, Model().transform.localScale);
            }
        }

        [Fact]
        public void OnlyTheOpenCasesOrTheUniversalMarkerIsTracked()
        {
            using (var app = new TestApp())
            {
                app.OpenCase();
                app.Run("toggle AR");
                // Another case's marker is ignored: recognition continues, no target is set, and
                // even a found status leaves the model at zero scale.
                app.Run("marker Categories/Water/Cases/Reservoir/");
                Assert.True((bool)Vuforia("Recognizing"));
                Assert.Null(Vuforia("TrackedTarget"));
                Assert.Contains("text TrackingHint", app.Run("track found"));
                Assert.Equal(Vector3.zero, Model().transform.localScale);

                // The universal marker is accepted like the case's own marker.
                app.Run("marker DRAVAZA_UNIVERSAL_MARKER");
                Assert.False((bool)Vuforia("Recognizing"));
                Assert.NotNull(Vuforia("TrackedTarget"));
            }
        }

        [Fact]
        public void ArToggleOffFliesTheCameraBackToTheExplorationView()
        {
            using (var app = new TestApp())
            {
                app.OpenCase();
                var camera = Camera.main.transform;
                var pose = (camera.position, camera.rotation);
                app.Run("toggle AR");
                app.Run("marker Categories/Water/Cases/Harbour/");
                app.Run("track found");
                // Tracking moves the AR camera.
                camera.position = new Vector3(0f, 2f, -4f);
                camera.rotation = Quaternion.Euler(30f, 0f, 0f);

                // The toggle is switched off directly rather than through a command.
                TestApp.Find<Toggle>("AR").isOn = false;
                Host.RunFor(0.4f);
                // After 0.4 s the camera has left its tracked height of 2, with y between 2.5 and
                // 5.5, and the flight continues.
                Assert.InRange(camera.position.y, 2.5f, 5.5f);
                Assert.False(CameraDevice.Instance.IsActive());
                Assert.False(TrackerManager.Instance.GetTracker<ObjectTracker>().IsActive);
                // Leaving AR disables the model's ModelScaler, restores a scale of one and shows
                // Context again.
                Assert.False(Model().GetComponent<ModelScaler>().enabled);
                Assert.Equal(Vector3.one, Model().transform.localScale);
                Assert.True(Model().transform.Find("Context").gameObject.activeSelf);

                // An empty command lets the flight finish.
                var screen = app.Run("");
                Assert.Equal(pose, (camera.position, camera.rotation));
                Assert.Contains("button Button_NavigationElement", screen);
                Assert.DoesNotContain("TrackingHint", screen);
                Assert.DoesNotContain("SendARMarker", screen);
                Assert.Equal(1f, TestApp.Find<CanvasGroup>().alpha);
                // Input is back once the flight ends: a drag turns the camera again.
                app.Run("drag 300 900 700 900");
                Assert.NotEqual(pose.rotation, camera.rotation);
            }
        }
    }
}
