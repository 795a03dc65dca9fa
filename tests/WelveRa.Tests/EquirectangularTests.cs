/*
 * Checks the 360-degree image view that an equirectangular element button opens, together with the
 * Vuforia device mode, the viewer state and the vSync setting that go with it. Each test opens a
 * case, taps the element buttons and reads Device.Instance and the mixed reality service from
 * ServiceLocator. The tests also check that going back restores AR, and that the Cardboard buttons
 * toggle only the viewer.
 */
using UnityEngine;
using Vuforia;
using WelveRa.Services;
using WelveRa.Services.MixedReality;
using Xunit;

namespace WelveRa.Tests
{
    public class EquirectangularTests
    {
        [Fact]
        public void ImageButtonShowsTheImageOnASphereFollowingTheCameraAndBackRestoresAR()
        {
            using (var app = new TestApp())
            {
                app.OpenCase();
                // The sphere's texture is compared with the first equirectangular element of the
                // case that the marker currently holds.
                var shown = app.Run("tap Button_EquirectangularElement");
                var sphere = Object.FindObjectOfType<EquirectangularViewSphere>();
                var camera = Camera.main.transform;
                Assert.Equal(camera.position, sphere.transform.position);
                ServiceLocator.GetMixedRealityService().GetUniversalMarkerObject().RequestCase(out var harbour);
                var image = harbour.GetAssetContainer().GetCaseElements().EquirectangularElements[0].GetEquirectangularImage();
                Assert.NotNull(image);
                Assert.Same(image, sphere.GetComponent<Renderer>().material.mainTexture);
                // The 360 view runs in VR mode with the Generic Cardboard viewer selected but not
                // active, and vSync at 1.
                Assert.Equal((Device.Mode.MODE_VR, false), (Device.Instance.GetMode(), Device.Instance.IsViewerActive()));
                Assert.Equal("Generic Cardboard", Device.Instance.GetSelectedViewer().GetName());
                Assert.Equal(1, QualitySettings.vSyncCount);
                Assert.DoesNotContain("text Title", shown);
                Assert.DoesNotContain("Loading", shown);
                camera.position += Vector3.up;
                // The sphere keeps its position on the camera: after the camera moves up by one
                // unit, two frames are enough for the sphere to follow.
                Host.RunFrames(2);
                Assert.Equal(camera.position, sphere.transform.position);

                shown = app.Run("tap Back360");
                // Back hides the sphere rather than destroying it, returns to AR with tracking off
                // and sets vSync to 2.
                Assert.False(sphere.gameObject.activeSelf);
                Assert.Equal((Device.Mode.MODE_AR, false), (Device.Instance.GetMode(), Device.Instance.IsViewerActive()));
                Assert.False(ServiceLocator.GetMixedRealityService().IsTracking());
                Assert.Equal(2, QualitySettings.vSyncCount);
                Assert.Contains("text Title: Harbour", shown);

                app.Run("tap Button_EquirectangularElement");
                // Opening the image again reuses the same sphere object.
                Assert.Same(sphere, Object.FindObjectOfType<EquirectangularViewSphere>());
            }
        }

        [Fact]
        public void CardboardButtonSwapsHandheldAndViewerAndIsHiddenOnTablets()
        {
            using (var app = new TestApp())
            {
                app.OpenCase();
                var service = ServiceLocator.GetMixedRealityService();
                // AR keeps its tracking flag across the swap.
                app.Run("toggle AR");
                app.Run("tap CardboardAR");
                // In AR the Cardboard button flips only the viewer flag. The mode stays AR, and
                // tracking stays on as set by the AR toggle.
                Assert.Equal((Device.Mode.MODE_AR, true, true), (Device.Instance.GetMode(), Device.Instance.IsViewerActive(), service.IsTracking()));
                app.Run("tap CardboardAR");
                Assert.Equal((Device.Mode.MODE_AR, false, true), (Device.Instance.GetMode(), Device.Instance.IsViewerActive(), service.IsTracking()));
                // Toggling AR again turns tracking back off before the 360 part of the test.
                app.Run("toggle AR");

                app.Run("tap Button_EquirectangularElement");
                app.Run("tap Cardboard360");
                // In the 360 view the same swap turns the viewer on and off while the mode stays
                // VR.
                Assert.Equal((Device.Mode.MODE_VR, true), (Device.Instance.GetMode(), Device.Instance.IsViewerActive()));
                Assert.Equal("Generic Cardboard", Device.Instance.GetSelectedViewer().GetName());
                app.Run("tap Cardboard360");
                Assert.Equal((Device.Mode.MODE_VR, false), (Device.Instance.GetMode(), Device.Instance.IsViewerActive()));

                // A 1080 x 1920 screen at 150 dpi has a 14.7 inch diagonal: the walk-through's button starts hidden.
                Host.ScreenDpi = 150;
                app.Run("tap Back360");
                Assert.DoesNotContain("CardboardWalk", app.Run("tap Button_NavigationElement"));
            }
        }
    }
}
