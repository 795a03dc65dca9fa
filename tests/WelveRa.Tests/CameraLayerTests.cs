/*
 * Drives the app through the simulated host and checks how touch and mouse input move the main
 * camera around the case model, and how the layer list and a layer's position animate. Each test
 * opens a case inside a using block so the TestApp is disposed even when an assertion fails. Host
 * input settings such as PointerOverUI and FrameTime are static and outlive a test, so each test
 * that changes one sets it back before leaving.
 */
using System.Linq;
using BelvoTo.Creator;
using UnityEngine;
using UnityEngine.UI;
using WelveRa.DataModel;
using WelveRa.Interaction;
using WelveRa.Services;
using WelveRa.Services.MixedReality;
using Xunit;

namespace WelveRa.Tests
{
    public class CameraLayerTests
    {
        private static Transform Camera => UnityEngine.Camera.main.transform;

        /// <summary>
        /// Compares by distance with a 0.001 tolerance and puts both vectors into the failure
        /// message.
        /// </summary>
        private static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual);
        }

        [Fact]
        public void OneFingerOrbitsWithinTheVerticalLimits()
        {
            using (var app = new TestApp())
            {
                app.OpenCase();
                var start = Camera.position;
                // Sideways: 45 degrees around the marker, height and distance kept.
                app.Run("drag 100 960 1000 960");
                // A 900-pixel horizontal drag is expected to turn the start position 45 degrees
                // about world up, so height and distance stay the same.
                Near(Quaternion.AngleAxis(45f, Vector3.up) * start, Camera.position);
                // Steps of 9.5 degrees: from 26.57 up to 74.07, the step past 75 is dropped; then down to 7.57.
                app.Run("drag 540 1900 540 0");
                Assert.Equal(74.07f, Camera.eulerAngles.x, 2);
                app.Run("drag 540 0 540 1900");
                Assert.Equal(7.57f, Camera.eulerAngles.x, 2);
                // Orbiting changes only the angles, so the distance from the origin must match the
                // start to three decimals.
                Assert.Equal(start.magnitude, Camera.position.magnitude, 3);

                // A press over UI moves nothing.
                var before = Camera.position;
                Host.PointerOverUI = true;
                app.Run("drag 100 960 1000 1500");
                app.Run("pinch 100 1000");
                // Reset before the assertion so that a failure cannot leave the flag set for later
                // tests.
                Host.PointerOverUI = false;
                Near(before, Camera.position);
            }
        }

        [Fact]
        public void PinchZoomStaysWithinTheCaseZoomRange()
        {
            using (var app = new TestApp())
            {
                app.OpenCase();
                // Zoom moves the camera along this line, so both expected positions are this
                // direction scaled.
                var direction = Camera.position.normalized;
                // Harbour's range is 2 to 40: the target stops at twice Max, the camera at Max.
                app.Run("pinch 800 100");
                Near(direction * 40f, Camera.position);
                // The expected scales equal the target distance divided by Max: 80 / 40 = 2 here,
                // and 2.6 / 40 = 0.065 after zooming in.
                Assert.Equal(2f, ExplorationCamera.GetZoomScale(), 3);
                // The target stops at 1.3 times Min.
                app.Run("pinch 100 1000");
                Near(direction * 2.6f, Camera.position);
                Assert.Equal(2.6f / 40f, ExplorationCamera.GetZoomScale(), 3);
            }
        }

        [Fact]
        public void TwoFingersPanOnlyWhenEnabledAndKeepTheModelOnScreen()
        {
            using (var app = new TestApp())
            {
                app.OpenCase();
                var start = Camera.position;
                PanRight(5);
                // Drag-move is off by default, so the two-finger pan must leave the camera where
                // it was.
                Near(start, Camera.position);

                ServiceLocator.GetModelInteraction().SetDragMoveEnabled(true);
                PanRight(5);
                Assert.True(Camera.position.x < start.x - 0.1f);
                // The same finger movement pans as far at 60 frames a second as at 30.
                var before = Camera.position;
                // At the default 30 fps this gives 4 moved frames of 30 px, which is 120 px in
                // 4/30 s.
                PanRight(4);
                var at30 = Camera.position - before;
                Host.FrameTime = 1f / 60f;
                try
                {
                    // At 60 fps this gives 8 moved frames of 15 px, which is again 120 px in 8/60
                    // s, so the second pan's delta must equal the first.
                    PanRight(8, 15f);
                }
                finally
                {
                    // Restored in finally so that a failing pan does not leave later tests at 60
                    // fps.
                    Host.FrameTime = 1f / 30f;
                }
                Near(at30, Camera.position - before - at30);
                // 200 × 30 px goes far past the screen, so the world origin must end up clamped
                // near 90 % of the screen width, within 30 px.
                PanRight(200);
                var centre = UnityEngine.Camera.main.WorldToScreenPoint(Vector3.zero);
                Assert.InRange(centre.x, 0.9f * Screen.width - 30f, 0.9f * Screen.width + 30f);
            }
        }

        /// <summary>
        /// Both fingers start 300 px apart and move by the same step, so their distance never
        /// changes and the gesture is a pan, not a pinch. The first frame runs the Began touches
        /// and each later frame runs Moved touches, so a pan of `frames` gives exactly `frames`
        /// moved frames. The last Moved touches are replaced by the empty release before they are
        /// ever run.
        /// </summary>
        private static void PanRight(int frames, float pixels = 30f)
        {
            var step = new Vector2(pixels, 0f);
            Vector2 a = new Vector2(400f, 960f), b = new Vector2(700f, 960f);
            Host.SetTouches(Host.MakeTouch(0, a, Vector2.zero, TouchPhase.Began), Host.MakeTouch(1, b, Vector2.zero, TouchPhase.Began));
            for (var i = 0; i <= frames; i++)
            {
                Host.RunFrame();
                a += step;
                b += step;
                Host.SetTouches(Host.MakeTouch(0, a, step, TouchPhase.Moved), Host.MakeTouch(1, b, step, TouchPhase.Moved));
            }

            Host.SetTouches();
            Host.RunFrame();
        }

        [Fact]
        public void MouseRotatesPansAndZoomsInTheEditor()
        {
            using (var app = new TestApp(loadScenes: false))
            {
                // Set before the scene loads, so the scene starts up with editor input.
                Host.IsEditor = true;
                Host.LoadScene(0);
                app.Screen = new Example.TextScreen { QuietMilliseconds = 200 };
                app.Screen.Settle();
                app.OpenCase();
                var start = Camera.position;
                Mouse(true, false, "Mouse X", 2f);
                // An axis value of 2 with the left button held is expected to turn the camera 8
                // degrees about world up.
                Near(Quaternion.AngleAxis(8f, Vector3.up) * start, Camera.position);

                var rotated = Camera.position;
                ServiceLocator.GetModelInteraction().SetDragMoveEnabled(true);
                Mouse(true, true, "Mouse X", 2f);
                Assert.True(Vector3.Distance(rotated, Camera.position) > 0.1f);

                // One scroll unit is expected to zoom the target out to twice Max, the same scale
                // that the pinch test reaches.
                Mouse(false, false, "Mouse ScrollWheel", 1f);
                Assert.Equal(2f, ExplorationCamera.GetZoomScale(), 3);

                // ResetCamera: the start direction and rotation, at the zoom set.
                ServiceLocator.GetModelInteraction().ResetCamera();
                // ResetCamera keeps the zoom: the camera is 40 units out, which is Max, along the
                // (0, 10, -20) start direction, and it faces the origin.
                Near(new Vector3(0f, 10f, -20f).normalized * 40f, Camera.position);
                Assert.True(Vector3.Dot(Camera.forward, -Camera.position.normalized) > 0.9999f);
            }
        }

        /// <summary>
        /// Buttons and axis are set for exactly one frame and then cleared, so each call acts as a
        /// single frame of input.
        /// </summary>
        private static void Mouse(bool left, bool right, string axis, float value)
        {
            Host.SetMouse(left, right);
            Host.SetAxis(axis, value);
            Host.RunFrame();
            Host.SetAxis(axis, 0f);
            Host.SetMouse(false, false);
        }

        [Fact]
        public void LayerRisesAndFallsAndTheListExpands()
        {
            using (var app = new TestApp())
            {
                app.OpenCase();
                var list = TestApp.Find<LayoutElement>("LayerList");
                TestApp.Find<Toggle>("Layers").isOn = true;
                // 0.4 s after the toggle the list is expected at 150, which is half of its final
                // 300.
                Host.RunFor(0.4f);
                Assert.Equal(150f, list.minHeight, 0);
                app.Run("");
                Assert.Equal(300f, list.minHeight);
                app.Run("toggle Layers");
                Assert.Equal(0f, list.minHeight);

                Object.FindObjectOfType<UniversalMarkerObject>().RequestActiveModel(out var model);
                // Proposal rests off the origin, at (4, 1, 0): it rises 25 above that and comes back.
                var layer = model.transform.Find("Layer_Proposal");
                var toggle = (Toggle)app.Screen.Visible().First(v => v.Key == "LayerToggle#2").Value;
                toggle.isOn = true;
                // 0.1 s is a fifth of the rise. At a linear rate the layer would already be at y =
                // 6, so an upper bound of 4 proves the easing, and a lower bound of 1.5 proves
                // that the layer has started to move.
                Host.RunFor(0.1f);
                // Eased in: slower than the linear 5 units at a fifth of the half second.
                Assert.InRange(layer.localPosition.y, 1.5f, 4f);
                app.Run("");
                Near(new Vector3(4f, 26f, 0f), layer.localPosition);
                app.Run("toggle LayerToggle#2");
                Near(new Vector3(4f, 1f, 0f), layer.localPosition);

                // A layer whose transform is not in the model is skipped.
                var missing = new Layer("Gone", "Missing");
                var handler = model.GetComponent<LayerHandler>();
                // Record.Exception returns null when the call throws nothing, so each assert only
                // checks that the missing transform does not cause an exception.
                Assert.Null(Record.Exception(() => handler.SetLayers(new ILayer[] { missing })));
                Assert.Null(Record.Exception(() => handler.SetLayerActive(true, missing)));
            }
        }
    }
}
