/*
 * Opens cases and checks the exploration screen: layers, element buttons, the camera pose, the
 * scaled model and the network listener and visualizer. Other tests cover buttons that follow
 * their elements on screen, access errors when opening a case, and the info panel. Internal state
 * is read through TestApp.Get by private field name, and the Marker, Listener and Visualizer
 * properties look these objects up again on every read. A case switch is checked through the
 * previous asset container's bundle field.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WelveRa.Interaction;
using WelveRa.Services;
using WelveRa.Services.MixedReality;
using WelveRa.UI.ExplorationView;
using WelveRa.UI.ExplorationView.ElementButtons;
using Xunit;

namespace WelveRa.Tests
{
    public class ExplorationTests
    {
        /// <summary>
        /// Each read runs a fresh scene search, so values fetched after a navigation reflect the
        /// current scene.
        /// </summary>
        private static UniversalMarkerObject Marker => Object.FindObjectOfType<UniversalMarkerObject>();

        private static object Listener => TestApp.Get(ServiceLocator.GetNetworkService(), "_networkListener");

        private static object Visualizer => TestApp.Get(ServiceLocator.GetNetworkService(), "_avatarVisualizer");

        [Fact]
        public void OpeningACaseShowsItsModelLayersAndElementButtons()
        {
            using (var app = new TestApp())
            {
                var shown = app.OpenCase();
                foreach (var line in new[] { "text Title: Harbour", "text Layer#1: Existing", "text Layer#2: Proposal", "toggle Layers [ ]",
                    "button Button_InfoElement#2", "button Button_EquirectangularElement\n", "button Button_NavigationElement\n", "toggle AR [ ]" })
                {
                    Assert.Contains(line, shown);
                }

                Assert.DoesNotContain("GeoPositionButton", shown);
                Assert.DoesNotContain("Loading", shown);

                Assert.True(Marker.RequestActiveModel(out var model));
                var scaler = model.GetComponent<ModelScaler>();
                Assert.False(scaler.enabled);
                // The opened model carries a disabled ModelScaler set to 0.01, plus a
                // LayerHandler.
                Assert.Equal(0.01f, scaler.Scale);
                Assert.NotNull(model.GetComponent<LayerHandler>());
                Assert.Same(model.transform.Find("Context"), TestApp.Get(Marker, "_context"));
                // The camera stands at the model's Cam under Cam_Pivot, looking at the pivot.
                var camera = Camera.main.transform;
                // The camera must lie within 0.001 units of (0, 6, -12).
                Assert.True(Vector3.Distance(new Vector3(0f, 6f, -12f), camera.position) < 1e-3f);
                // A dot product above 0.9999 means the camera's forward direction is within about
                // 0.8 degrees of pointing at the origin.
                Assert.True(Vector3.Dot(camera.forward, -camera.position.normalized) > 0.9999f);
                Assert.Equal("Harbour", TestApp.Get(Listener, "_caseName"));
                Assert.NotNull(Visualizer);

                // Back: the case list again, no longer listening; the same case opens again and listens again.
                Assert.Contains("text Title: Water", app.Run("tap Back"));
                // The visualizer field is cleared on leaving the case, and set again when the case
                // reopens.
                Assert.Null(Visualizer);
                Assert.Contains("text Title: Harbour", app.Run("tap CaseButton#1", "Button_"));
                Assert.True(Marker.RequestActiveModel(out _));
                Assert.NotNull(Visualizer);

                // Another case unloads the previous case's bundles; Reservoir is geo-capable.
                Marker.RequestCase(out var harbour);
                app.Run("tap Back");
                var reservoir = app.OpenCase(caseButton: "CaseButton#2", logIn: false);
                Assert.Contains("text Title: Reservoir", reservoir);
                Assert.Contains("button GeoPositionButton", reservoir);
                Assert.Null(TestApp.Get(harbour.GetAssetContainer(), "_mainModelBundle"));
                Assert.Equal("Reservoir", TestApp.Get(Listener, "_caseName"));
            }
        }

        [Fact]
        public void ElementButtonsFollowTheirElementsOnScreen()
        {
            using (var app = new TestApp())
            {
                app.OpenCase();
                var handler = TestApp.Find<ElementButtonHandler>();
                var buttons = handler.GetComponentsInChildren<ElementButtonBase>(true);
                void Check(bool zoomedIn)
                {
                    foreach (var button in buttons)
                    {
                        var screen = Camera.main.WorldToScreenPoint(button.GetWorldPosition());
                        // Buttons in front of the camera sit at their screen point, offset by half
                        // of a 1080 × 1920 screen (540, 960). Points with z ≤ 0 are behind the
                        // camera and are parked at (-10000, -10000).
                        var expected = screen.z > 0 ? new Vector3(screen.x - 540f, screen.y - 960f, 0f) : new Vector3(-10000f, -10000f, 0f);
                        Assert.True(Vector3.Distance(expected, button.transform.localPosition) < 0.5f, button.name);
                        // The distance is clamped to [2, 40] and mapped to 1 at 2 and 0 at 40. For
                        // example, a distance of 21 gives near = 0.5, so the expected scale is
                        // 0.25 + 0.75 × 0.5 = 0.625. Buttons at 40 or beyond stay at 0.25.
                        var near = Mathf.InverseLerp(40f, 2f, Mathf.Clamp(button.DistanceToCamera, 2f, 40f));
                        Assert.Equal(0.25f + 0.75f * near, button.transform.localScale.x, 3);
                    }

                    // Sorted by distance: the nearest is the last sibling, drawn on top.
                    var order = Enumerable.Range(0, handler.transform.childCount)
                        .Select(i => handler.transform.GetChild(i).GetComponent<ElementButtonBase>().DistanceToCamera).ToList();
                    // The child distances must already be in descending order, so the nearest
                    // button is drawn last.
                    Assert.Equal(order.OrderByDescending(d => d), order);
                    // Zoomed in, the navigation point at (0, 0, -5) is behind the camera.
                    Assert.Equal(zoomedIn, buttons.Any(b => b.transform.localPosition.x == -10000f));
                }

                Check(false);
                // The pinch zooms in far enough that at least one navigation point falls behind
                // the camera.
                app.Run("pinch 100 1000");
                Check(true);
            }
        }

        [Fact]
        public void DeniedCaseStaysListedOtherErrorsReturnToLogin()
        {
            using (var app = new TestApp())
            {
                app.OpenCase(caseButton: "CaseButton#2");
                app.Run("tap Back");
                var access = ServiceLocator.UserAccessService;
                // An unknown token makes the next case request fail with the login-expired error,
                // which leads back to the login screen.
                access.Token = new AccessToken { Token = "unknown" };
                var login = app.Run("tap CaseButton#2");
                Assert.Contains("text Message: Login expired. / Please log in again.", login);

                // Only the password is typed before logging in again.
                app.Run("type Password demo-password");
                app.Run("tap LogIn", "CategoryButton");
                app.Run("tap CategoryButton#6", "CaseButton");
                // The guest may not open Reservoir.
                access.Token = access.DefaultUserToken;
                var denied = app.Run("tap CaseButton#2");
                // The denied case stays listed under an "(Access Denied)" label, and the category
                // list remains on screen without a loading state.
                Assert.Contains("button CaseButton#2 \"Reservoir (Access Denied)\"", denied);
                Assert.Contains("text Title: Water", denied);
                Assert.DoesNotContain("Loading", denied);
                Assert.Contains("text PopupText: You no longer have access to / Reservoir / Do you want to delete it from your device?",
                    app.Run("tap CaseButton#2"));
            }
        }

        [Fact]
        public void InfoButtonOpensAnUpperCasedPanelThatClosesOnTap()
        {
            using (var app = new TestApp())
            {
                app.OpenCase();
                var button = (Button)app.Screen.Visible().First(v => v.Key == "Button_InfoElement#1").Value;
                var line = TestApp.Find<InfoElementLineHandler>();
                Assert.False(line.gameObject.activeSelf);
                button.onClick.Invoke();
                // The panel grows out of the button, with the line from the button to it.
                var panel = TestApp.Find<InfoElementDisplay>();
                // Straight after the click, the panel has zero scale at the button's position, and
                // the line runs from the button.
                Assert.Equal(Vector3.zero, panel.transform.localScale);
                Assert.Equal(button.transform.localPosition, panel.transform.localPosition);
                Assert.True(line.gameObject.activeSelf);
                Assert.Same(button.transform, TestApp.Get(line, "_from"));
                // After one run the panel is at full size and centred. The header and the body are
                // upper-cased, while the body's markup tags are kept.
                var shown = app.Run("");
                Assert.Equal(Vector3.one, panel.transform.localScale);
                Assert.Equal(Vector3.zero, panel.transform.localPosition);
                Assert.Contains("text InfoHeader: PROPOSAL", shown);
                Assert.Contains("text InfoBody: <B>NEW</B> PART OF THE PROJECT.", shown);

                // Another info button replaces the panel; tapping the panel closes it.
                shown = app.Run("tap Button_InfoElement#2");
                // Only one InfoDisplay button exists after the second info button, so the first
                // panel was replaced and not stacked.
                Assert.Single(shown.Split('\n'), l => l.StartsWith("button InfoDisplay"));
                Assert.Contains("text InfoHeader: HARBOUR", shown);
                shown = app.Run("tap InfoDisplay");
                Assert.DoesNotContain("InfoDisplay", shown);
                // Closing the panel also hides the connecting line.
                Assert.False(line.gameObject.activeSelf);
            }
        }
    }
}
