/*
 * Drives the multiuser avatar feature through a full TestApp. Packets from a second broadcaster
 * create, pose, smooth and remove remote avatars. Walk-through mode spawns the local avatar and
 * broadcasts its pose. Leaving a case with the listener port already taken must not log an
 * exception. Device builds broadcasters that carry a chosen device model. RecordingNetwork is put
 * into ServiceLocator before the case opens, so it sees every send and listener call while
 * forwarding them to a real NetworkService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Vuforia;
using WelveRa.Services;
using WelveRa.Services.Multiuser;
using Xunit;
using Avatar = WelveRa.Services.Multiuser.Avatar;

namespace WelveRa.Tests
{
    public class MultiuserTests
    {
        /// <summary>
        /// Returns the Avatar components under the scene object named "Avatars", or an empty array
        /// when that object is absent; passing false skips inactive avatars, so only shown avatars
        /// count.
        /// </summary>
        private static Avatar[] ActiveAvatars()
        {
            var parent = GameObject.Find("Avatars");
            return parent == null ? new Avatar[0] : parent.GetComponentsInChildren<Avatar>(false);
        }

        /// <summary>
        /// Sets Host.DeviceModel only while the broadcaster is constructed and then restores it, so
        /// the broadcaster carries the given model while the rest of the test keeps the real one.
        /// </summary>
        private static NetworkBroadcaster Device(string model)
        {
            var own = Host.DeviceModel;
            Host.DeviceModel = model;
            var broadcaster = new NetworkBroadcaster();
            Host.DeviceModel = own;
            return broadcaster;
        }

        [Fact]
        public void AnotherDevicesPacketsShowMoveAndRemoveItsAvatar()
        {
            using (var app = new TestApp())
            {
                app.OpenCase();
                // A model name different from this device's own, so its packets count as coming
                // from another device.
                var other = Device("Other Phone");
                var start = new Vector3(1f, 0f, 2f);
                // Ignored: this device's own model name, and another case.
                Device(Host.DeviceModel).BroadcastMessage("Harbour", "Me", start, Quaternion.identity, false);
                other.BroadcastMessage("Mill", "Bob", start, Quaternion.identity, false);
                other.BroadcastMessage("Harbour", "Alice", start, Quaternion.Euler(30f, 90f, 0f), true);
                Assert.True(Host.RunUntil(() => ActiveAvatars().Length > 0));
                // A few more frames let the two ignored packets be handled as well, so
                // Assert.Single below would catch either one if it were wrongly accepted.
                Host.RunFrames(3);

                var alice = Assert.Single(ActiveAvatars());
                // The avatar's GameObject is named "Avatar_" plus the user name; the walk-through
                // test finds it by that name too.
                Assert.Equal("Avatar_Alice", alice.name);
                Assert.Contains("text NameTag: Alice", app.Screen.Snapshot());
                Assert.Equal(start, alice.transform.position);
                // Euler(30, 90, 0) is split: the yaw of 90 turns the avatar body, and the pitch of
                // 30 appears only on the Head child's local x.
                Assert.Equal(90f, alice.transform.eulerAngles.y, 1);
                Assert.Equal(30f, alice.transform.Find("Head").localEulerAngles.x, 1);
                // The last argument, true, is the pointer state, shown as an enabled LineRenderer.
                Assert.True(alice.GetComponentInChildren<LineRenderer>().enabled);

                // A new pose is approached over several frames, not jumped to; the pointer goes off.
                var end = new Vector3(5f, 0f, 2f);
                other.BroadcastMessage("Harbour", "Alice", end, Quaternion.identity, false);
                Assert.True(Host.RunUntil(() => alice.transform.position != start));
                // Starting from x 1 and heading for 5, a value between 1.01 and 4 shows a partial
                // step rather than a jump.
                Assert.InRange(alice.transform.position.x, 1.01f, 4f);
                Assert.False(alice.GetComponentInChildren<LineRenderer>().enabled);
                Host.RunFor(5f);
                // After five seconds the avatar has reached x 5 to one decimal place.
                Assert.Equal(5f, alice.transform.position.x, 1);

                // A disconnect is a packet whose case name is "Disconnect", with an empty user,
                // zero position and identity rotation.
                other.BroadcastMessage("Disconnect", "", Vector3.zero, Quaternion.identity, false);
                Assert.True(Host.RunUntil(() => ActiveAvatars().Length == 0));

                // Five seconds of silence (a real-clock rule) also removes it: the last packet is
                // made six seconds old for the clean-up pass that runs every two seconds.
                other.BroadcastMessage("Harbour", "Alice", end, Quaternion.identity, false);
                Assert.True(Host.RunUntil(() => ActiveAvatars().Length == 1));
                var listener = (NetworkListener)TestApp.Get(ServiceLocator.GetNetworkService(), "_networkListener");
                // LastUpdatedTimestamp is in TimeSpan ticks, so six seconds are subtracted as
                // ticks.
                listener.GetAvatarContainers()[0].LastUpdatedTimestamp -= TimeSpan.FromSeconds(6).Ticks;
                Assert.True(Host.RunUntil(() => ActiveAvatars().Length == 0, 3));
            }
        }

        [Fact]
        public void WalkThroughMovesTheLocalAvatarAndBroadcastsIt()
        {
            using (var app = new TestApp())
            {
                var network = new RecordingNetwork();
                // The field is static and private, so it is written by reflection with a null
                // target, before OpenCase, so that everything the case sets up uses the recorder.
                typeof(ServiceLocator).GetField("_networkService", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, network);
                app.OpenCase();
                var camera = Camera.main.transform;
                // The exploration camera pose is kept so that it can be compared after leaving
                // walk-through.
                var explorationPose = (camera.position, camera.rotation);

                var screen = app.Run("tap Button_NavigationElement");
                Assert.Contains("text Title: Walk-through", screen);
                Assert.Contains("text PosterHeader#1: Harbour", screen);
                Assert.Contains("text PosterHeader#2: Proposal", screen);
                // Walk-through switches Vuforia to HANDHELD_VR, read from VuforiaHost's private
                // field by TrackingTests.Vuforia.
                Assert.Equal(MixedRealityController.Mode.HANDHELD_VR, TrackingTests.Vuforia("Mode"));
                // Its own packets come back to this device and are dropped: only the local avatar.
                var avatar = Assert.Single(ActiveAvatars());
                Assert.Equal("Avatar_demo.user@demo.example", avatar.name);
                Assert.Equal(new Vector3(0f, 0f, -5f), avatar.transform.position);
                // The camera sits at the avatar's position.
                Assert.Equal(avatar.transform.position, camera.position);

                // Looking right and down turns body and head; a held touch walks forward (+x now).
                camera.rotation = Quaternion.Euler(20f, 90f, 0f);
                // One frame lets the avatar take up the new camera rotation before the hold
                // starts.
                Host.RunFrame();
                app.Run("hold 1");
                Assert.Equal(90f, avatar.transform.eulerAngles.y, 1);
                Assert.Equal(20f, avatar.transform.Find("Head").localEulerAngles.x, 1);
                // Walking forward with a yaw of 90 moves from x 0 to between 3 and 4, while z
                // stays at -5 to two places.
                Assert.InRange(avatar.transform.position.x, 3f, 4f);
                Assert.Equal(-5f, avatar.transform.position.z, 2);
                Assert.Equal(avatar.transform.position, camera.position);

                app.Run("toggle Pointer");
                Assert.True(avatar.GetComponentInChildren<LineRenderer>().enabled);
                ServiceLocator.GetNetworkService().ChangeLocalUserName("Bob");
                Assert.Equal("Avatar_Bob", avatar.name);
                // After the rename the local avatar still shows no name tag on screen, unlike the
                // remote avatar earlier.
                Assert.DoesNotContain("NameTag", app.Screen.Snapshot());
                network.Sent.Clear();
                Host.RunFor(2f);
                // Seven to nine sends in two seconds is about four per second, with one send
                // either way for frame timing.
                Assert.InRange(network.Sent.Count, 7, 9);
                var last = network.Sent.Last();
                // Case, user and pointer state are joined into one string so that one assertion
                // checks all three.
                Assert.Equal("Harbour Bob True", last.Case + " " + last.User + " " + last.Pointer);
                // The pose sent is read before the physics step applies the last move: one step behind.
                Assert.InRange(Vector3.Distance(avatar.transform.position, last.Position), 0f, 0.12f);
                Assert.Equal(camera.rotation, last.Rotation);

                screen = app.Run("tap Back");
                Assert.Contains("toggle AR", screen);
                // The last three calls, in order: leaving sends a disconnect, stops listening,
                // then starts listening again for the open case.
                Assert.Equal(new[] { "Disconnect", "Stop", "Start Harbour" }, network.Calls.Skip(network.Calls.Count - 3));
                Assert.Null(GameObject.Find("Avatar_Bob"));
                // The camera is no longer attached to a parent, and it is back at the stored
                // exploration pose.
                Assert.Null(camera.parent);
                Assert.Equal(explorationPose, (camera.position, camera.rotation));
            }
        }

        [Fact]
        public void LeavingACaseThrowsNothingWhenTheListenerPortWasBusy()
        {
            // Binding UDP port 8888 for the whole test keeps the app's listener from binding it.
            // Leaving the case must then log no exception and return to the case list, where no
            // "Button_" element remains.
            using (var held = new System.Net.Sockets.UdpClient(8888))
            using (var app = new TestApp())
            {
                app.OpenCase();
                var screen = app.Run("tap Back");
                Assert.DoesNotContain("log Exception", screen);
                Assert.Contains("CaseButton", screen);
                Assert.DoesNotContain("Button_", screen);
            }
        }

        /// <summary>
        /// Records each broadcast's arguments in Sent and each disconnect or listener call in
        /// Calls, then forwards every call unchanged to a real NetworkService. AddLocalAvatar and
        /// ChangeLocalUserName forward without recording.
        /// </summary>
        private sealed class RecordingNetwork : INetworkService
        {
            private readonly INetworkService _network = new NetworkService();
            public readonly List<string> Calls = new List<string>();
            public readonly List<(string Case, string User, Vector3 Position, Quaternion Rotation, bool Pointer)> Sent =
                new List<(string, string, Vector3, Quaternion, bool)>();

            public void BroadcastMessage(string caseName, string userName, Vector3 position, Quaternion rotation, bool pointerState)
            {
                Sent.Add((caseName, userName, position, rotation, pointerState));
                _network.BroadcastMessage(caseName, userName, position, rotation, pointerState);
            }

            public void BroadcastDisconnect()
            {
                Calls.Add("Disconnect");
                _network.BroadcastDisconnect();
            }

            public void StartListening(string caseName, GameObject avatarPrefab)
            {
                Calls.Add("Start " + caseName);
                _network.StartListening(caseName, avatarPrefab);
            }

            public void StopListening()
            {
                Calls.Add("Stop");
                _network.StopListening();
            }

            public void AddLocalAvatar(GameObject prefab, Vector3 position, Quaternion rotation, string userName, ref Action<bool> onPointerChanged)
            {
                // Forwarded by ref, so a callback the inner service assigns reaches the caller.
                _network.AddLocalAvatar(prefab, position, rotation, userName, ref onPointerChanged);
            }

            public void ChangeLocalUserName(string userName)
            {
                _network.ChangeLocalUserName(userName);
            }
        }
    }
}
